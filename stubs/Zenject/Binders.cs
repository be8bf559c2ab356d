// Stand-in for Zenject's fluent binders: scope (AsSingle/AsCached), WhenInjectedInto, NonLazy, factory from prefab.
using System;
using UnityEngine;

namespace Zenject
{
    public class ScopeConditionNonLazyBinder
    {
        private readonly Binding _binding;

        internal ScopeConditionNonLazyBinder(Binding binding)
        {
            _binding = binding;
        }

        /// <summary>
        /// AsSingle caches per binding here, as AsCached does, while in Zenject it shares one
        /// instance among every binding of the same concrete type in the container.
        /// </summary>
        public ScopeConditionNonLazyBinder AsSingle()
        {
            _binding.Cached = true;
            return this;
        }

        public ScopeConditionNonLazyBinder AsCached()
        {
            _binding.Cached = true;
            return this;
        }

        // The binding is used only for objects of type T (or derived from it); for those it wins
        // over unconditional bindings of the same contract.
        public ScopeConditionNonLazyBinder WhenInjectedInto<T>()
        {
            _binding.WhenInjectedInto = typeof(T);
            return this;
        }

        public ScopeConditionNonLazyBinder NonLazy()
        {
            _binding.NonLazy = true;
            return this;
        }
    }

    public class FactoryFromBinder<TValue>
    {
        private readonly DiContainer _container;
        private readonly Binding _binding;
        private GameObject _prefab;

        internal FactoryFromBinder(DiContainer container, Binding binding)
        {
            _container = container;
            _binding = binding;
        }

        public FactoryFromBinder<TValue> FromComponentInNewPrefab(GameObject prefab)
        {
            _prefab = prefab;
            return this;
        }

        public void UnderTransform(Func<InjectContext, Transform> transformGetter)
        {
            var prefab = _prefab;
            var container = _container;
            _binding.OnCreated = factory => ((PlaceholderFactory<TValue>)factory).Creator = () =>
            {
                var parent = transformGetter(new InjectContext(container, typeof(TValue)));
                return CreateFromPrefab(container, prefab, parent);
            };
        }

        // Clones the prefab inactive, injects every component of the clone (children too), then
        // activates it so that Awake/OnEnable run after injection.
        private static TValue CreateFromPrefab(DiContainer container, GameObject prefab, Transform parent)
        {
            bool wasActive = prefab.activeSelf;
            prefab.SetActive(false);
            GameObject clone;
            try
            {
                clone = UnityEngine.Object.Instantiate(prefab, parent);
            }
            finally
            {
                prefab.SetActive(wasActive);
            }

            TValue result = default(TValue);
            bool found = false;
            foreach (var behaviour in clone.GetComponentsInChildren<MonoBehaviour>(true))
            {
                container.InjectOnce(behaviour);
                if (!found && behaviour is TValue value)
                {
                    result = value;
                    found = true;
                }
            }
            if (!found)
            {
                throw new ZenjectException("Prefab " + prefab.name + " has no component of type " + typeof(TValue));
            }
            if (wasActive)
            {
                clone.SetActive(true);
            }
            return result;
        }
    }
}
