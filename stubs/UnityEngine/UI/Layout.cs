// Stand-in for UnityEngine.UI.LayoutRebuilder: no automatic layout runs here, so rebuilding does nothing.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
