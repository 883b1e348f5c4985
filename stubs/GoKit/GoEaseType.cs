// Stand-in for the GoKit tween library's ease types, with the usual (Penner) formulas.
using System;

/// <summary>
/// GoEasing.Ease applies each listed type's own formula, and Linear or any value it does not handle
/// returns t unchanged; QuadInOut, for example, gives 2·0.25² = 0.125 at t = 0.25 and -1 + (4 -
/// 1.5)·0.75 = 0.875 at t = 0.75.
/// </summary>
public enum GoEaseType
{
    Linear,
    SineInOut,
    QuadIn,
    QuadOut,
    QuadInOut,
    CubicInOut,
    QuartInOut,
    ExpoOut,
    ElasticOut,
    BackIn,
    BackOut,
    BounceOut
}

// Eases a fraction t of the duration (0..1) to a fraction of the way from start to end.
internal static class GoEasing
{
    private const float Back = 1.70158f;

    public static float Ease(GoEaseType type, float t)
    {
        switch (type)
        {
            case GoEaseType.SineInOut:
                return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
            case GoEaseType.QuadIn:
                return t * t;
            case GoEaseType.QuadOut:
                return -t * (t - 2f);
            case GoEaseType.QuadInOut:
                return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case GoEaseType.CubicInOut:
                return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
            case GoEaseType.QuartInOut:
                return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f);
            case GoEaseType.ExpoOut:
                return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            case GoEaseType.ElasticOut:
                if (t <= 0f || t >= 1f)
                {
                    return t <= 0f ? 0f : 1f;
                }
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * 2 * Math.PI / 0.3)) + 1f;
            case GoEaseType.BackIn:
                return t * t * ((Back + 1f) * t - Back);
            case GoEaseType.BackOut:
                t -= 1f;
                return t * t * ((Back + 1f) * t + Back) + 1f;
            case GoEaseType.BounceOut:
                if (t < 1f / 2.75f)
                {
                    return 7.5625f * t * t;
                }
                if (t < 2f / 2.75f)
                {
                    t -= 1.5f / 2.75f;
                    return 7.5625f * t * t + 0.75f;
                }
                if (t < 2.5f / 2.75f)
                {
                    t -= 2.25f / 2.75f;
                    return 7.5625f * t * t + 0.9375f;
                }
                t -= 2.625f / 2.75f;
                return 7.5625f * t * t + 0.984375f;
            default:
                return t;
        }
    }
}
