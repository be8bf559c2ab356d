// Stand-in for UnityEngine.SceneManagement: scenes that the player registers in build order and builds
// in code, as the scene files would hold them; Single loads unload what is not DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneManager.SceneData data;
        internal Scene(SceneManager.SceneData data) { this.data = data; }
        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
        public bool isLoaded => data != null && data.loaded;
        public int handle => data?.handle ?? 0;
        public GameObject[] GetRootGameObjects() => data.roots.Where(g => !g.destroyed).ToArray();
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal class SceneData
        {
            private static int _handles;
            public string name; public int buildIndex; public bool loaded;
            public readonly int handle = ++_handles;
            public readonly List<GameObject> roots = new List<GameObject>();
        }

        private static readonly List<(string name, Action build)> _buildList = new List<(string, Action)>();
        private static readonly List<SceneData> _loaded = new List<SceneData>();
        private static readonly List<(AsyncOperation op, Action run)> _pending = new List<(AsyncOperation, Action)>();
        private static SceneData _active = NewUntitled();
        private static SceneData _building;

        internal static SceneData DontDestroyScene { get; private set; } = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
        internal static SceneData AssetScene { get; } = new SceneData { name = "Assets", buildIndex = -1 };
        internal static SceneData SceneForNewObjects => _building ?? _active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Stand-in only: adds a scene to the build list; build creates its objects.</summary>
        public static void RegisterScene(string name, Action build) => _buildList.Add((name, build));

        public static Scene GetActiveScene() => new Scene(_active);

        public static void LoadScene(int index, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(index, mode);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadSceneAsync(_buildList.FindIndex(s => s.name == name), mode, name);
        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadSceneAsync(index, mode, index.ToString());

        private static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode, string label)
        {
            if (index < 0 || index >= _buildList.Count)
            {
                Debug.LogError($"Scene '{label}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            _pending.Add((op, () => Load(index, mode)));
            return op;
        }

        /// <summary>
        /// The last loaded scene can be unloaded here, and the active scene then falls back to a
        /// new untitled one; Unity refuses to unload the last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded) return null;
            var op = new AsyncOperation();
            _pending.Add((op, () => Unload(scene.data)));
            return op;
        }

        internal static void ProcessPending()
        {
            var ops = _pending.ToList();
            _pending.Clear();
            foreach (var (op, run) in ops) { run(); op.Complete(); }
        }

        private static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in _loaded.ToList()) Unload(s);
            var data = new SceneData { name = _buildList[index].name, buildIndex = index, loaded = true };
            _loaded.Add(data);
            if (mode == LoadSceneMode.Single || _active == null || !_active.loaded) _active = data;
            EngineLoop.Deferred(() =>
            {
                var previous = _building;
                _building = data;
                try { _buildList[index].build(); }
                finally { _building = previous; }
            });
            sceneLoaded?.Invoke(new Scene(data), mode);
        }

        private static void Unload(SceneData data)
        {
            if (!data.loaded) return;
            EngineLoop.DestroyScene(data);
            data.loaded = false;
            _loaded.Remove(data);
            if (_active == data) _active = _loaded.LastOrDefault() ?? NewUntitled();
        }

        private static SceneData NewUntitled() => new SceneData { name = "", buildIndex = -1, loaded = true };

        internal static IEnumerable<SceneData> LoadedScenes() => _loaded.Concat(new[] { DontDestroyScene, _active }).Distinct().Where(s => s.loaded);

        internal static void ResetAll()
        {
            _buildList.Clear(); _loaded.Clear(); _pending.Clear();
            _active = NewUntitled();
            _building = null;
            DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
            AssetScene.roots.Clear();
        }
    }
}
