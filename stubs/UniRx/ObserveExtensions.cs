// Stand-in for UniRx's ObserveEveryValueChanged: a value polled once per frame by the hidden driver.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class ObserveExtensions
    {
        // Emits the current value at once, then each change; completes once a UnityEngine.Object source is destroyed.
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(
            this TSource source, Func<TSource, TProperty> propertySelector) where TSource : class
        {
            if (source == null) return Rx.Empty<TProperty>();
            bool isUnityObject = source is UnityEngine.Object;
            var unityObject = source as UnityEngine.Object;
            return Rx.Create<TProperty>(observer =>
            {
                if (isUnityObject && unityObject == null)
                {
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                var current = propertySelector(source);
                observer.OnNext(current);
                return UniRxDriver.EveryFrame(() =>
                {
                    if (isUnityObject && unityObject == null)
                    {
                        observer.OnCompleted();
                        return true;
                    }
                    var next = propertySelector(source);
                    if (EqualityComparer<TProperty>.Default.Equals(current, next)) return false;
                    current = next;
                    observer.OnNext(next);
                    return false;
                });
            });
        }
    }
}
