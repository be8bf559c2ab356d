// Stand-in for UniRx's MessageBroker: in-process publish/receive by message type.
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace UniRx
{
    public class MessageBroker
    {
        // Belongs to the hidden driver, so an engine reset starts with no receivers.
        public static MessageBroker Default => UniRxDriver.Instance.Broker;

        private readonly Dictionary<Type, object> _subjects = new Dictionary<Type, object>();

        public void Publish<T>(T message)
        {
            if (_subjects.TryGetValue(typeof(T), out var subject)) ((Subject<T>)subject).OnNext(message);
        }

        public IObservable<T> Receive<T>()
        {
            if (!_subjects.TryGetValue(typeof(T), out var subject))
            {
                subject = new Subject<T>();
                _subjects.Add(typeof(T), subject);
            }
            return ((Subject<T>)subject).AsObservable();
        }
    }
}
