/*
 * When enabled, sets the RectTransform's height to the band above the screen's safe area, scaled
 * to a 1920-unit reference height, and rebuilds the parent layout at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Helpers.Display
{
    [RequireComponent(typeof(RectTransform))]
    public class NotchAdaptor : MonoBehaviour
    {
        private RectTransform RectTransform
        {
            get { return (RectTransform) transform; }
        }

        private void OnEnable()
        {
            const float referenceHeight = 1920f;

            var sizeDelta = RectTransform.sizeDelta;
            sizeDelta.y = GetNotchHeight(referenceHeight);
            RectTransform.sizeDelta = sizeDelta;

            LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform) transform.parent);
        }

        public static float GetNotchHeight(float referenceHeight)
        {
            var safe = Screen.safeArea;
            // Example: height 2436 with safe yMax 2304 gives 132 pixels, times 1920/2436, about
            // 104.
            return (Screen.height - safe.yMax) * (referenceHeight / Screen.height);
        }
    }
}
