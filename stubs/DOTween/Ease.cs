// Stand-in for DOTween's Ease and EaseManager (DG.Tweening): the easing curves the game uses.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Only these ten curves exist here, numbered from Linear at zero, while DOTween's Ease begins
    /// with Unset and has many more members, so a stored number gives a different curve here than
    /// in DOTween.
    /// </summary>
    public enum Ease { Linear, InOutSine, OutQuad, OutQuint, InOutQuint, OutExpo, OutCirc, InElastic, OutElastic, OutBounce }

    internal static class EaseManager
    {
        private const float TwoPi = (float)(Math.PI * 2);

        internal static float Evaluate(Tween t, float time) =>
            Evaluate(t.easeType, time, t.duration, t.easeOvershootOrAmplitude, t.easePeriod);

        internal static float Evaluate(Ease ease, float time, float duration, float amplitude, float period)
        {
            if (duration <= 0f) return 1f;
            float x = time / duration;
            switch (ease)
            {
                case Ease.Linear:
                    return x;
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * x) - 1f);
                case Ease.OutQuad:
                    return -x * (x - 2f);
                case Ease.OutQuint:
                    x -= 1f;
                    return x * x * x * x * x + 1f;
                case Ease.InOutQuint:
                    x *= 2f;
                    if (x < 1f) return 0.5f * x * x * x * x * x;
                    x -= 2f;
                    return 0.5f * (x * x * x * x * x + 2f);
                case Ease.OutExpo:
                    return time >= duration ? 1f : 1f - (float)Math.Pow(2, -10f * x);
                case Ease.OutCirc:
                    x -= 1f;
                    return (float)Math.Sqrt(Math.Max(0f, 1f - x * x));
                case Ease.InElastic:
                case Ease.OutElastic:
                {
                    if (x <= 0f) return 0f;
                    if (x >= 1f) return 1f;
                    if (period == 0f) period = duration * 0.3f;
                    float s;
                    if (amplitude < 1f)
                    {
                        amplitude = 1f;
                        s = period / 4f;
                    }
                    else s = period / TwoPi * (float)Math.Asin(1f / amplitude);
                    if (ease == Ease.OutElastic)
                        return amplitude * (float)Math.Pow(2, -10f * x) * (float)Math.Sin((x * duration - s) * TwoPi / period) + 1f;
                    x -= 1f;
                    return -(amplitude * (float)Math.Pow(2, 10f * x) * (float)Math.Sin((x * duration - s) * TwoPi / period));
                }
                case Ease.OutBounce:
                    if (x < 1f / 2.75f) return 7.5625f * x * x;
                    if (x < 2f / 2.75f) { x -= 1.5f / 2.75f; return 7.5625f * x * x + 0.75f; }
                    if (x < 2.5f / 2.75f) { x -= 2.25f / 2.75f; return 7.5625f * x * x + 0.9375f; }
                    x -= 2.625f / 2.75f;
                    return 7.5625f * x * x + 0.984375f;
                default:
                    return x;
            }
        }
    }
}
