using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shared helpers: tasks started on a behaviour, bool preferences stored as ints, and value lerps.
/// </summary>
public static class Helpers
{
    private static readonly List<KeyValuePair<MonoBehaviour, Coroutine>> TrackedTasks =
        new List<KeyValuePair<MonoBehaviour, Coroutine>>();

    /// <summary>
    /// Starts the routine on the owner; a tracked task is stopped by TaskClear.
    /// </summary>
    public static void Task(IEnumerator routine, MonoBehaviour owner, bool track = false)
    {
        var task = owner.StartCoroutine(routine);
        if (track)
            TrackedTasks.Add(new KeyValuePair<MonoBehaviour, Coroutine>(owner, task));
    }

    public static void TaskClear()
    {
        foreach (var task in TrackedTasks)
            task.Key.StopCoroutine(task.Value);

        TrackedTasks.Clear();
    }

    /// <summary>
    /// Stored as 1 or 0, so PlayerPrefs.HasKey sees the key.
    /// </summary>
    public static bool GetBool(string key)
    {
        return PlayerPrefs.GetInt(key) == 1;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    /// <summary>
    /// Calls the setter each frame with the eased value, ends on exactly <paramref name="to" />, then
    /// calls onDone when given.
    /// </summary>
    public static IEnumerator LerpFloat(float from, float to, Action<float> setter, float duration,
        EasingType easingType, Action onDone)
    {
        for (var t = 0f; t < 1f; t += Time.deltaTime / duration)
        {
            setter(Mathf.Lerp(from, to, Easing.EaseIn(t, easingType)));
            yield return null;
        }

        setter(to);
        if (onDone != null)
            onDone();
    }

    public static bool IsIn(this Vector2 position, Vector2[] positions)
    {
        return positions.Contains(position);
    }
}
