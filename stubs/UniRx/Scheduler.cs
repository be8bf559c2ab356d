// Stand-in for UniRx's Scheduler.MainThread / MainThreadIgnoreTimeScale: System.Reactive schedulers run by the frame loop.
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;

namespace UniRx
{
    public static class Scheduler
    {
        public static IScheduler MainThread { get; } = new MainThreadScheduler(false);
        public static IScheduler MainThreadIgnoreTimeScale { get; } = new MainThreadScheduler(true);
    }

    // Work without a due time runs at the driver's next Update; timed work counts the game time
    // (scaled, or unscaled when ignoring time scale) of the frames after the one it was scheduled in.
    internal sealed class MainThreadScheduler : IScheduler, ISchedulerPeriodic, IServiceProvider
    {
        private readonly bool _unscaled;

        internal MainThreadScheduler(bool unscaled) { _unscaled = unscaled; }

        private float Delta => _unscaled ? Time.unscaledDeltaTime : Time.deltaTime;

        public DateTimeOffset Now =>
            DateTimeOffset.UnixEpoch.AddSeconds(_unscaled ? Time.unscaledTime : Time.time);

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            var inner = new SingleAssignmentDisposable();
            var tick = UniRxDriver.EveryFrame(() =>
            {
                inner.Disposable = action(this, state);
                return true;
            });
            return StableCompositeDisposable.Create(tick, inner);
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var inner = new SingleAssignmentDisposable();
            int frame = Time.frameCount;
            double elapsed = 0;
            var tick = UniRxDriver.EveryFrame(() =>
            {
                if (Time.frameCount == frame) return false;
                elapsed += Delta;
                if (elapsed < dueTime.TotalSeconds) return false;
                inner.Disposable = action(this, state);
                return true;
            });
            return StableCompositeDisposable.Create(tick, inner);
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) =>
            Schedule(state, dueTime - Now, action);

        public IDisposable SchedulePeriodic<TState>(TState state, TimeSpan period, Func<TState, TState> action)
        {
            int frame = Time.frameCount;
            double elapsed = 0;
            return UniRxDriver.EveryFrame(() =>
            {
                if (Time.frameCount == frame) return false;
                elapsed += Delta;
                if (elapsed >= period.TotalSeconds)
                {
                    elapsed = 0;
                    state = action(state);
                }
                return false;
            });
        }

        public object GetService(Type serviceType) => serviceType == typeof(ISchedulerPeriodic) ? this : null;
    }
}
