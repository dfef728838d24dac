// Stand-in for the small "Easer" easing helper the game uses (EaserEase, Easer): real easing curves.
// The default value of EaserEase (0) is linear. Inside t = 0..1 the chosen curve applies; outside it the
// motion goes on linearly (t < 0 or t > 1 is not clamped), so a caller that loops until the end value is
// passed always gets there.
using System;
using UnityEngine;

public enum EaserEase {
    Linear = 0,
    QuadIn,
    QuadOut,
    QuadInOut,
    CubicIn,
    CubicOut,
    CubicInOut,
    SineIn,
    SineOut,
    SineInOut
}

public static class Easer {
    /// <summary>Nothing to prepare; kept because the game calls it once per scene.</summary>
    public static void Initialize() {
    }

    public static float Ease(EaserEase e, float from, float to, float t) {
        return from + (to - from) * Progress(e, t);
    }

    public static Vector2 EaseVector2(EaserEase e, Vector2 from, Vector2 to, float t) {
        float p = Progress(e, t);
        return new Vector2(from.x + (to.x - from.x) * p, from.y + (to.y - from.y) * p);
    }

    public static Color EaseColor(EaserEase e, Color from, Color to, float t) {
        float p = Progress(e, t);
        return new Color(from.r + (to.r - from.r) * p,
                         from.g + (to.g - from.g) * p,
                         from.b + (to.b - from.b) * p,
                         from.a + (to.a - from.a) * p);
    }

    /// <summary>Fraction of the way from "from" to "to" at time t (0 gives 0, 1 gives 1).</summary>
    private static float Progress(EaserEase e, float t) {
        if (t <= 0f || t >= 1f)
            return t;

        switch (e) {
            case EaserEase.QuadIn:
                return t * t;
            case EaserEase.QuadOut:
                return t * (2f - t);
            case EaserEase.QuadInOut:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case EaserEase.CubicIn:
                return t * t * t;
            case EaserEase.CubicOut: {
                float u = 1f - t;
                return 1f - u * u * u;
            }
            case EaserEase.CubicInOut: {
                if (t < 0.5f)
                    return 4f * t * t * t;
                float u = 1f - t;
                return 1f - 4f * u * u * u;
            }
            case EaserEase.SineIn:
                return 1f - (float)Math.Cos(t * Math.PI / 2.0);
            case EaserEase.SineOut:
                return (float)Math.Sin(t * Math.PI / 2.0);
            case EaserEase.SineInOut:
                return (float)((1.0 - Math.Cos(t * Math.PI)) / 2.0);
            default:
                return t;
        }
    }
}
