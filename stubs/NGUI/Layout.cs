// Stand-in for NGUI's layout parts (UIGrid, UITable, UIScrollView, UICenterOnChild, NGUITools):
// they place children and call their handlers; nothing is drawn.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>While enabled, lays its children out in hierarchy order, maxPerLine to a row.</summary>
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;

    private void Update()
    {
        var perLine = maxPerLine > 0 ? maxPerLine : int.MaxValue;
        var i = 0;
        foreach (Transform child in transform)
        {
            child.localPosition = new Vector3(i % perLine * cellWidth, -(i / perLine) * cellHeight);
            i++;
        }
    }
}

/// <summary>When repositionNow is set, orders its children by name and stacks them.</summary>
public class UITable : MonoBehaviour
{
    public bool repositionNow;
    public float rowHeight = 60f;

    private void Update()
    {
        if (!repositionNow)
            return;
        repositionNow = false;
        transform.children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        for (var i = 0; i < transform.children.Count; i++)
            transform.children[i].localPosition = new Vector3(0f, -i * rowHeight);
    }
}

public class UIScrollView : MonoBehaviour
{
}

/// <summary>Calls onFinished once it has centred on its object.</summary>
public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;
    public Action onFinished;

    private void Update()
    {
        var finished = onFinished;
        onFinished = null;
        finished?.Invoke();
    }
}

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var child = Object.Instantiate(prefab);
        child.transform.parent = parent.transform;
        child.transform.localPosition = Vector3.zero;
        child.transform.localScale = Vector3.one;
        return child;
    }

    public static void DestroyChildren(Transform t)
    {
        foreach (Transform child in t)
            Object.Destroy(child.gameObject);
    }
}
