// Stand-in for UnityEngine.Caching: there is no download cache here, so clearing it always succeeds.
namespace UnityEngine
{
    public static class Caching
    {
        public static bool ClearCache() => true;
    }
}
