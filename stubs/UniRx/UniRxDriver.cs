// Stand-in for UniRx's MainThreadDispatcher: a hidden MonoBehaviour that runs UniRx's per-frame work on the frame loop.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UniRx
{
    internal sealed class UniRxDriver : MonoBehaviour
    {
        private static UniRxDriver _instance;
        private readonly List<Func<bool>> _tickers = new List<Func<bool>>();

        // Lives as long as the driver, so an engine reset also drops every old receiver.
        internal readonly MessageBroker Broker = new MessageBroker();

        internal static UniRxDriver Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("[UniRx]");
                    Object.DontDestroyOnLoad(go);
                    _instance = go.AddComponent<UniRxDriver>();
                }
                return _instance;
            }
        }

        // Calls tick at each of the driver's Updates until it returns true or the result is disposed.
        internal static IDisposable EveryFrame(Func<bool> tick)
        {
            var cancel = new BooleanDisposable();
            Instance._tickers.Add(() => cancel.IsDisposed || tick());
            return cancel;
        }

        private void Update()
        {
            int count = _tickers.Count;
            for (int i = 0; i < count; i++)
            {
                bool done;
                try { done = _tickers[i](); }
                catch (Exception e) { done = true; EngineLoop.LogException(e); }
                if (done) _tickers[i] = null;
            }
            _tickers.RemoveAll(t => t == null);
        }
    }
}
