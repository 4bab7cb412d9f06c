/*
 * Tracks one observed value and relays its change notifications to ObservedValueChanged
 * subscribers. Setting ObservedValue to a different instance unsubscribes from the old one and
 * subscribes to the new one through the supplied delegates. It keeps the token the subscribe
 * delegate returns for the later unsubscribe. When the value reports a change, isDataChange
 * decides between decomposing the current value into buffers with DecomposeOption and sending the
 * shared metadata-change arguments.
 */
using System;
using System.Collections.Generic;
using NationalInstruments.DataInfrastructure.Descriptors;
using NationalInstruments.DataInfrastructure.Primitives;
using NationalInstruments.Restricted;

namespace NationalInstruments.DataInfrastructure.Internal
{
    internal sealed class ValueObserver<TData> : IValueObserver<TData> where TData : class
    {
        private readonly IOpMultiSample<TData> _descriptor;
        private readonly Trait _decomposeOption;
        private readonly Func<TData, EventHandler, object> _subscribe;
        private readonly Action<TData, object> _unsubscribe;
        private readonly Func<EventArgs, bool> _isDataChange;

        private object _subscription;
        private TData _observedValue;
        private EventHandler<ObservedValueChangedEventArgs> _handler;

        public ValueObserver(
            IOpMultiSample<TData> descriptor,
            Trait decomposeOption,
            Func<TData, EventHandler, object> subscribe,
            Action<TData, object> unsubscribe,
            Func<EventArgs, bool> isDataChange)
        {
            _descriptor = descriptor;
            _decomposeOption = decomposeOption;
            _subscribe = subscribe;
            _unsubscribe = unsubscribe;
            _isDataChange = isDataChange;
        }

        public TData ObservedValue
        {
            get { return _observedValue; }
            set
            {
                // Reference comparison means assigning the same instance again neither
                // resubscribes nor raises anything. _observedValue still holds the old value while
                // the delegates in HandleValueChange run.
                if (!ReferenceEquals(_observedValue, value))
                {
                    HandleValueChange(_observedValue, value);
                    _observedValue = value;
                }
            }
        }

        public Trait DecomposeOption
        {
            get { return _decomposeOption; }
        }

        public event EventHandler<ObservedValueChangedEventArgs> ObservedValueChanged
        {
            add
            {
                EventHandler<ObservedValueChangedEventArgs> current = _handler;
                EventHandler<ObservedValueChangedEventArgs> original;
                // Lock-free add: combine with a snapshot and publish only if no other thread
                // changed _handler meanwhile; otherwise retry with the value CompareExchange
                // returned.
                do
                {
                    original = current;
                    var combined = (EventHandler<ObservedValueChangedEventArgs>)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _handler, combined, original);
                }
                while (current != original);
            }
            remove
            {
                EventHandler<ObservedValueChangedEventArgs> current = _handler;
                EventHandler<ObservedValueChangedEventArgs> original;
                do
                {
                    original = current;
                    var remaining = (EventHandler<ObservedValueChangedEventArgs>)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _handler, remaining, original);
                }
                while (current != original);
            }
        }

        public override string ToString()
        {
            return GetType().GetDisplayName();
        }

        private void HandleValueChange(TData oldValue, TData newValue)
        {
            if (_subscription != null)
            {
                // Clearing the token before resubscribing means a null new value leaves no
                // subscription, and a later change skips the unsubscribe.
                _unsubscribe(oldValue, _subscription);
                _subscription = null;
            }
            if (newValue != null)
            {
                _subscription = _subscribe(newValue, ObservedValueChanged_);
            }
        }

        private void ObservedValueChanged_(object sender, EventArgs e)
        {
            // Reading the field once gives a stable snapshot even if handlers are added or removed
            // concurrently. With no subscribers, the value is not decomposed at all.
            var handler = _handler;
            if (handler != null)
            {
                IList<IBuffer> buffers;
                ObservedValueChangedEventArgs args;
                if (_isDataChange(e))
                {
                    // Decomposes the currently observed value, not the event sender.
                    buffers = _descriptor.Decompose(_observedValue, _decomposeOption);
                    args = new ObservedValueChangedEventArgs(buffers);
                }
                else
                {
                    args = ObservedValueChangedEventArgs.MetadataChange;
                }
                handler(this, args);
            }
        }
    }
}
