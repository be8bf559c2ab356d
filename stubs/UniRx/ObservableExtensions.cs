// Stand-in for UniRx's Subscribe extensions, for files that import UniRx but not System.
using System;

namespace UniRx
{
    public static class ObservableExtensions
    {
        // The trailing optional parameter makes System.ObservableExtensions' overload the better match
        // wherever both namespaces are imported, so those call sites are not ambiguous.
        public static IDisposable Subscribe<T>(this IObservable<T> source, bool yieldToSystem = false) =>
            System.ObservableExtensions.Subscribe(source);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, bool yieldToSystem = false) =>
            System.ObservableExtensions.Subscribe(source, onNext);
    }
}
