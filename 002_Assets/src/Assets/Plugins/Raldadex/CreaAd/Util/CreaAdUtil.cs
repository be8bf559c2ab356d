using UnityEngine;

namespace Assets.Plugins.Raldadex.CreaAd.Util
{
    public static class CreaAdUtil
    {
        private const float TabletDiagonalInches = 6.5f;

        /// <summary>
        /// True when the screen diagonal, from its size in pixels and dpi, is at least 6.5 inches.
        /// </summary>
        public static bool IsTablet()
        {
            var widthInches = Screen.width / Screen.dpi;
            var heightInches = Screen.height / Screen.dpi;
            return Mathf.Sqrt(widthInches * widthInches + heightInches * heightInches) >= TabletDiagonalInches;
        }
    }
}
