// Stand-in für MVVM Light 5 (GalaSoft.MvvmLight.Messaging): ein synchroner Messenger nach Nachrichtentyp.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalaSoft.MvvmLight.Messaging
{
    public interface IMessenger
    {
        void Register<TMessage>(object recipient, Action<TMessage> action);
        void Send<TMessage>(TMessage message);
        void Unregister(object recipient);
    }

    /// <summary>Stellt jede Nachricht sofort (synchron) allen zu, die ihren Typ angemeldet haben.</summary>
    public class Messenger : IMessenger
    {
        private static Messenger _default;
        private readonly List<KeyValuePair<object, Delegate>> _recipients = new List<KeyValuePair<object, Delegate>>();

        public static Messenger Default => _default ?? (_default = new Messenger());

        public void Register<TMessage>(object recipient, Action<TMessage> action)
        {
            lock (_recipients)
            {
                _recipients.Add(new KeyValuePair<object, Delegate>(recipient, action));
            }
        }

        public void Send<TMessage>(TMessage message)
        {
            List<Action<TMessage>> actions;
            lock (_recipients)
            {
                actions = _recipients.Select(r => r.Value).OfType<Action<TMessage>>().ToList();
            }
            foreach (var action in actions)
            {
                action(message);
            }
        }

        public void Unregister(object recipient)
        {
            lock (_recipients)
            {
                _recipients.RemoveAll(r => ReferenceEquals(r.Key, recipient));
            }
        }
    }

    /// <summary>Geht bei RaisePropertyChanged(..., broadcast: true) an die Empfänger des Typs.</summary>
    public class PropertyChangedMessage<T>
    {
        public PropertyChangedMessage(object sender, T oldValue, T newValue, string propertyName)
        {
            Sender = sender;
            OldValue = oldValue;
            NewValue = newValue;
            PropertyName = propertyName;
        }

        public object Sender { get; }
        public T OldValue { get; }
        public T NewValue { get; }
        public string PropertyName { get; }
    }
}
