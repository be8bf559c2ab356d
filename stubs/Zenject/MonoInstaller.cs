// Stand-in for Zenject's MonoInstaller: a scene component whose InstallBindings fills the scene container.
using UnityEngine;

namespace Zenject
{
    public class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        public virtual void InstallBindings()
        {
        }

        internal void InstallInto(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }
    }
}
