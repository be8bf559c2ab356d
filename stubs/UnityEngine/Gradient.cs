// Stand-in for UnityEngine.Gradient: colour and alpha keys blended linearly, as Unity's Blend mode evaluates them.
using System.Linq;

namespace UnityEngine
{
    public struct GradientColorKey
    {
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }

        public Color color;
        public float time;
    }

    public struct GradientAlphaKey
    {
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }

        public float alpha;
        public float time;
    }

    /// <summary>
    /// There is no mode setting here: keys always blend, while Unity also offers a fixed, stepped
    /// mode.
    /// </summary>
    [System.Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            var c = Blend(colorKeys.Select(k => (k.time, k.color)).ToArray(), time);
            var a = Blend(alphaKeys.Select(k => (k.time, new Color(0, 0, 0, k.alpha))).ToArray(), time);
            return new Color(c.r, c.g, c.b, a.a);
        }

        private static Color Blend((float time, Color value)[] keys, float time)
        {
            var sorted = keys.OrderBy(k => k.time).ToArray();
            if (sorted.Length == 0) return Color.white;
            if (time <= sorted[0].time) return sorted[0].value;
            for (var i = 1; i < sorted.Length; i++)
                if (time <= sorted[i].time)
                    return Color.Lerp(sorted[i - 1].value, sorted[i].value, (time - sorted[i - 1].time) / (sorted[i].time - sorted[i - 1].time));
            return sorted[sorted.Length - 1].value;
        }
    }
}
