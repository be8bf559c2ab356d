// Stand-in for Zenject's ProjectContext and SceneContext: the project container and each scene's container below it.
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    // Created on first use as a hidden DontDestroyOnLoad object; when the engine is reset the
    // object is destroyed (== null) and the next use starts a fresh project container.
    public class ProjectContext : MonoBehaviour
    {
        private static ProjectContext _instance;
        private DiContainer _container;

        public static ProjectContext Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("[ProjectContext]");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<ProjectContext>();
                    _instance._container = new DiContainer();
                }
                return _instance;
            }
        }

        public DiContainer Container
        {
            get { return _container; }
        }
    }

    // Runs before every other Awake of its scene: builds the scene container, runs the installers,
    // creates NonLazy bindings, then injects every MonoBehaviour of the scene (inactive ones too).
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public DiContainer Container { get; private set; }

        private void Awake()
        {
            var project = ProjectContext.Instance.Container;
            Container = new DiContainer(project);
            foreach (var installer in Installers)
            {
                installer.InstallInto(Container);
            }
            project.ResolveRoots();
            Container.ResolveRoots();
            foreach (var root in gameObject.scene.GetRootGameObjects())
            {
                foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    Container.InjectOnce(behaviour);
                }
            }
        }
    }
}
