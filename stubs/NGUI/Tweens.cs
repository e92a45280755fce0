// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenScale, TweenPosition, TweenRotation):
// they move their value over simulated time while enabled; nothing is drawn.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong
    }

    public float duration = 1f;
    public float delay;
    public Style style;
    private float _factor;
    private float _sign = 1f;
    private bool _started;
    private float _startTime;

    public AnimationOrTween.Direction direction =>
        _sign < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward;

    public void PlayForward() => Play(1f);

    public void PlayReverse() => Play(-1f);

    private void Play(float sign)
    {
        _sign = sign;
        enabled = true;
    }

    /// <summary>Goes back to the start of the current direction; the delay applies again.</summary>
    public void ResetToBeginning()
    {
        _started = false;
        _factor = _sign < 0f ? 1f : 0f;
        Sample(_factor);
    }

    private void Update()
    {
        if (!_started)
        {
            _started = true;
            _startTime = Time.time + delay;
        }

        if (Time.time < _startTime)
            return;

        // Progress is always linear here and no finished callbacks fire, unlike NGUI, whose tweens
        // shape progress with their animation curve or method and notify onFinished.
        _factor += _sign * Time.deltaTime / duration;
        if (_factor > 1f || _factor < 0f)
        {
            if (style == Style.Loop)
                _factor -= _sign;
            else if (style == Style.PingPong)
                _sign = -_sign;
            else
                enabled = false;
            _factor = Mathf.Clamp01(_factor);
        }

        Sample(_factor);
    }

    protected abstract void Sample(float factor);
}

/// <summary>Tweens the alpha of the widget on its object.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value
    {
        get => GetComponent<UIWidget>().alpha;
        set => GetComponent<UIWidget>().alpha = value;
    }

    protected override void Sample(float factor) => value = Mathf.Lerp(from, to, factor);
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Sample(float factor) => transform.localScale = Vector3.Lerp(from, to, factor);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float factor) => transform.localPosition = Vector3.Lerp(from, to, factor);
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float factor) => transform.localEulerAngles = Vector3.Lerp(from, to, factor);
}
