// Stand-in for DOTween's shortcut extensions (DG.Tweening): DO* tweens on Transform, RectTransform, Camera, Material, renderers and UI.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static TweenerCore<float> Float(object target, DOGetter<float> get, DOSetter<float> set, float end, float duration) =>
            new TweenerCore<float>(get, set, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b, target);

        private static TweenerCore<Vector2> Vec2(object target, DOGetter<Vector2> get, DOSetter<Vector2> set, Vector2 end, float duration) =>
            new TweenerCore<Vector2>(get, set, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b, target);

        private static TweenerCore<Vector3> Vec3(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration) =>
            new TweenerCore<Vector3>(get, set, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b, target);

        private static TweenerCore<Color> Col(object target, DOGetter<Color> get, DOSetter<Color> set, Color end, float duration) =>
            new TweenerCore<Color>(get, set, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b, target);

        // Tweens only the alpha, so colour changes made meanwhile are kept.
        private static TweenerCore<float> Alpha(object target, DOGetter<Color> get, DOSetter<Color> set, float end, float duration) =>
            Float(target, () => get().a, a => { var c = get(); c.a = a; set(c); }, end, duration);

        private static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            else if (d < -180f) d += 360f;
            return d;
        }

        // Transform

        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration) =>
            Vec3(target, () => target.position, v => target.position = v, endValue, duration);

        public static TweenerCore<float> DOMoveX(this Transform target, float endValue, float duration) =>
            Float(target, () => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration);

        public static TweenerCore<float> DOMoveY(this Transform target, float endValue, float duration) =>
            Float(target, () => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration);

        public static TweenerCore<Vector3> DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            Vec3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

        public static TweenerCore<float> DOLocalMoveY(this Transform target, float endValue, float duration) =>
            Float(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);

        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vec3(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static TweenerCore<float> DOScaleX(this Transform target, float endValue, float duration) =>
            Float(target, () => target.localScale.x, x => { var s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration);

        // Fast rotate mode: each Euler angle takes the shortest way to its end.
        public static TweenerCore<Vector3> DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3>(() => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration,
                (a, b, t) => a + new Vector3(DeltaAngle(a.x, b.x), DeltaAngle(a.y, b.y), DeltaAngle(a.z, b.z)) * t,
                (a, b) => a + b, target);

        public static TweenerCore<Quaternion> DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            new TweenerCore<Quaternion>(() => target.localRotation, q => target.localRotation = q, endValue, duration,
                Quaternion.Slerp, (a, b) => a * b, target);

        // Random offsets in the XY plane that shrink (fadeOut) and end back at the start position.
        public static TweenerCore<Vector3> DOShakePosition(this Transform target, float duration, float strength = 1f,
            int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            // DOTween's DOShakePosition takes a snapping bool before fadeOut, so a fifth
            // positional argument that means snapping there sets fadeOut in this stub.
            int count = Math.Max(2, (int)(vibrato * duration));
            var points = new Vector3[count];
            var times = new float[count];
            float sum = 0f, angle = UnityEngine.Random.Range(0f, 360f), magnitude = strength;
            for (int i = 0; i < count; i++)
            {
                times[i] = fadeOut ? (i + 1f) / count : 1f;
                sum += times[i];
                if (i == count - 1) break;
                if (i > 0) angle = angle - 180f + UnityEngine.Random.Range(-randomness, randomness);
                float rad = angle * Mathf.Deg2Rad;
                points[i] = new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), 0f) * magnitude;
                if (fadeOut) magnitude -= strength / count;
            }
            Func<Vector3, Vector3, float, Vector3> evaluate = (start, unused, e) =>
            {
                float time = e * sum;
                var from = Vector3.zero;
                for (int i = 0; i < count; i++)
                {
                    if (time <= times[i] || i == count - 1)
                        return start + from + (points[i] - from) * Mathf.Clamp01(times[i] > 0f ? time / times[i] : 1f);
                    time -= times[i];
                    from = points[i];
                }
                return start;
            };
            var tween = new TweenerCore<Vector3>(() => target.localPosition, v => target.localPosition = v, Vector3.zero, duration,
                evaluate, (a, b) => a + b, target);
            return tween.SetEase(Ease.Linear);
        }

        // RectTransform

        public static TweenerCore<Vector2> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            Vec2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);

        public static TweenerCore<float> DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            Float(target, () => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration);

        public static TweenerCore<Vector2> DOAnchorMax(this RectTransform target, Vector2 endValue, float duration) =>
            Vec2(target, () => target.anchorMax, v => target.anchorMax = v, endValue, duration);

        public static TweenerCore<Vector2> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) =>
            Vec2(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration);

        // Camera, Material, SpriteRenderer

        public static TweenerCore<Color> DOColor(this Camera target, Color endValue, float duration) =>
            Col(target, () => target.backgroundColor, c => target.backgroundColor = c, endValue, duration);

        public static TweenerCore<Color> DOColor(this Material target, Color endValue, float duration) =>
            Col(target, () => target.color, c => target.color = c, endValue, duration);

        public static TweenerCore<float> DOFade(this Material target, float endValue, float duration) =>
            Alpha(target, () => target.color, c => target.color = c, endValue, duration);

        public static TweenerCore<Color> DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            Col(target, () => target.color, c => target.color = c, endValue, duration);

        public static TweenerCore<float> DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Alpha(target, () => target.color, c => target.color = c, endValue, duration);

        // UI (Graphic covers Image, TextMeshPro texts and SkeletonGraphic)

        public static TweenerCore<Color> DOColor(this Graphic target, Color endValue, float duration) =>
            Col(target, () => target.color, c => target.color = c, endValue, duration);

        public static TweenerCore<float> DOFade(this Graphic target, float endValue, float duration) =>
            Alpha(target, () => target.color, c => target.color = c, endValue, duration);

        public static TweenerCore<float> DOFillAmount(this Image target, float endValue, float duration) =>
            Float(target, () => target.fillAmount, f => target.fillAmount = f, Mathf.Clamp01(endValue), duration);

        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration) =>
            Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
    }
}
