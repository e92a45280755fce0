/*
 * Easing curves that map a progress value t, normally from 0 to 1, to an eased fraction. EaseIn
 * holds the curve for each EasingType, and the other three methods build on it by mirroring and
 * splitting the range.
 */
using UnityEngine;

public enum EasingType {
    Step,
    Linear,
    Sine,
    Quadratic,
    Cubic,
    Quartic,
    Quintic,
}

public class Easing {

    public static float EaseOut(float t, EasingType e) {
        // Mirrors EaseIn about the centre. For Quadratic at t = 0.25: EaseIn(0.75) = 0.5625, so
        // the result is 0.4375.
        return 1 - EaseIn(1 - t, e);
    }
    public static float EaseInOut(float t, EasingType e) {
        // The first half eases in over doubled t, and the second half eases out, each scaled into
        // half the output. For Quadratic at t = 0.25 this gives EaseIn(0.5) / 2 = 0.125.
        if (t > 0.5f) return Easing.EaseOut(2 * t - 1, e) / 2 + 0.5f;
        else return Easing.EaseIn(2 * t, e) / 2;
    }
    public static float EaseOutIn(float t, EasingType e) {
        if (t > 0.5f) return Easing.EaseIn(2 * t - 1, e) / 2 + 0.5f;
        else return Easing.EaseOut(2 * t, e) / 2;
    }

    public static float EaseIn(float t, EasingType e) {
        // An EasingType not matched by any case returns 1. The value of t is never clamped.
        float easing = 1;
        switch (e) {
            case EasingType.Step:
                easing = t < 0.5f ? 0 : 1;
                break;
            case EasingType.Linear:
                easing = t;
                break;
            case EasingType.Sine:
                easing = 1 - Mathf.Sin(Mathf.PI / 2 * (1 - t));
                break;
            case EasingType.Quadratic:
                easing = t * t;
                break;
            case EasingType.Cubic:
                easing = t * t * t;
                break;
            case EasingType.Quartic:
                easing = t * t * t * t;
                break;
            case EasingType.Quintic:
                easing = t * t * t * t * t;
                break;
        }
        return easing;
    }

}
