using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Helpers.Util
{
    /// <summary>
    /// Null-safe invoke and dispose helpers: most events have no listener.
    /// </summary>
    public static class Util
    {
        public static void SafeInvoke(this Action action)
        {
            if (action != null) action();
        }

        public static void SafeInvoke<T>(this Action<T> action, T arg)
        {
            if (action != null) action(arg);
        }

        public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            if (action != null) action(arg1, arg2);
        }

        public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
        {
            if (action != null) action(arg1, arg2, arg3);
        }

        public static void SafeDispose(this IDisposable disposable)
        {
            if (disposable == null) return;

            // A disposed CompositeDisposable disposes everything added later at once, so a
            // composite that is reused is cleared instead.
            var composite = disposable as CompositeDisposable;
            if (composite != null) composite.Clear();
            else disposable.Dispose();
        }

        public static void DisposeAndClear(this ICollection<IDisposable> disposables)
        {
            foreach (var disposable in disposables) disposable.SafeDispose();
            disposables.Clear();
        }

        /// <summary>
        /// Plays the particle system and stops its emission after the given time.
        /// </summary>
        public static void PlayFor(this ParticleSystem particleSystem, float seconds)
        {
            particleSystem.Play();
            Observable.Timer(TimeSpan.FromSeconds(seconds))
                .Subscribe(_ => { if (particleSystem != null) particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting); })
                .AddTo(particleSystem.gameObject);
        }
    }
}
