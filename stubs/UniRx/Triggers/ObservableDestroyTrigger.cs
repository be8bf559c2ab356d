// Stand-in for UniRx.Triggers.ObservableDestroyTrigger: disposes what AddTo(gameObject) gave it when the object is destroyed.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        internal bool Awoken { get; private set; }

        private void Awake() { Awoken = true; }

        private void OnDestroy() { _disposables.Dispose(); }

        internal void ForceRaiseOnDestroy() { _disposables.Dispose(); }

        public void AddDisposableOnDestroy(IDisposable disposable) { _disposables.Add(disposable); }
    }
}
