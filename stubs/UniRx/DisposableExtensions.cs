// Stand-in for UniRx's AddTo: ties a disposable to a collection or to a GameObject's destruction.
using System;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        // Disposed when the GameObject is destroyed (at once if it already is).
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null)
            {
                trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
                // Unity sends no OnDestroy to a component that never woke (object never active): watch for that.
                if (!trigger.Awoken)
                {
                    UniRxDriver.EveryFrame(() =>
                    {
                        if (trigger.Awoken) return true;
                        if (gameObject != null) return false;
                        trigger.ForceRaiseOnDestroy();
                        return true;
                    });
                }
            }
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }
    }
}
