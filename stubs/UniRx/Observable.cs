// Stand-in for UniRx's Observable factories and operators: frame-loop sources; operator logic handed on to System.Reactive.
using System;
using System.Collections;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public enum FrameCountType
    {
        Update
    }

    public static class Observable
    {
        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, Scheduler.MainThread);

        public static IObservable<long> Timer(TimeSpan dueTime, IScheduler scheduler) => Rx.Timer(dueTime, scheduler);

        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, Scheduler.MainThread);

        // Emits 0 at the driver's Update of the frame dueTimeFrameCount frames after the subscription.
        public static IObservable<long> TimerFrame(int dueTimeFrameCount) =>
            AfterFrames(dueTimeFrameCount, 0L);

        public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update) =>
            AfterFrames(1, Unit.Default);

        private static IObservable<T> AfterFrames<T>(int frames, T value) =>
            Rx.Create<T>(observer =>
            {
                int due = Time.frameCount + frames;
                return UniRxDriver.EveryFrame(() =>
                {
                    if (Time.frameCount < due) return false;
                    observer.OnNext(value);
                    observer.OnCompleted();
                    return true;
                });
            });

        // Each subscription runs the coroutine on the hidden driver; emits once when it ends.
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine) =>
            Rx.Create<Unit>(observer =>
            {
                var cancel = new BooleanDisposable();
                UniRxDriver.Instance.StartCoroutine(RunCoroutine(coroutine(), observer, cancel));
                return cancel;
            });

        private static IEnumerator RunCoroutine(IEnumerator routine, IObserver<Unit> observer, BooleanDisposable cancel)
        {
            while (!cancel.IsDisposed)
            {
                bool more;
                try { more = routine.MoveNext(); }
                catch (Exception e) { observer.OnError(e); yield break; }
                if (!more)
                {
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                    yield break;
                }
                yield return routine.Current;
            }
        }

        public static IObservable<Unit> Start(Action action, IScheduler scheduler) => Rx.Start(action, scheduler);

        public static IObservable<T> Repeat<T>(this IObservable<T> source) => Rx.Repeat(source);

        public static IObservable<T> SubscribeOn<T>(this IObservable<T> source, IScheduler scheduler) =>
            Rx.SubscribeOn(source, scheduler);
    }
}
