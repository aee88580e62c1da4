/*
 * Keeps a process-wide registry of typed handlers keyed by a message key, for dispatching incoming
 * messages. Register wraps a handler in a GenericSignalRCallback<T> and stores it under a new Guid
 * with its message key. ExecuteCallbacks then finds all entries with a matching key, skips those
 * whose CanExecute filter rejects the validation parameter, and runs each one with the payload
 * stored as its Parameter. Unregistering works by Guid, or by message key with the same filter.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ZenlaNia.Garvetro
{
    public abstract class GenericSignalRCallback
    {
        #region Properties
        /// <summary>
        /// Optional filter; when it is set, the factory runs or removes this callback only if the
        /// filter returns true for the validation parameter.
        /// </summary>
        public Func<object, bool> CanExecute { get; set; }
        #endregion

        #region Methods
        public abstract void Execute();

        public abstract Guid Register(string messageKey);

        public bool Unregister(Guid callbackId)
        {
            return GenericSignalRCallbackFactory.Unregister(callbackId);
        }

        public abstract void SetParameter(object parameter);
        #endregion
    }

    public class GenericSignalRCallback<T> : GenericSignalRCallback
    {
        #region Properties
        public Action<T> CallbackHandler { get; private set; }
        public T Parameter { get; private set; }
        #endregion

        #region Constructors
        public GenericSignalRCallback(Action<T> callbackHandler)
        {
            CallbackHandler = callbackHandler;
        }
        #endregion

        #region Methods
        public override void Execute()
        {
            CallbackHandler?.Invoke(Parameter);
        }

        /// <summary>
        /// Registers a new wrapper around the same handler under a new id; this instance's
        /// CanExecute and Parameter do not carry over to it.
        /// </summary>
        public override Guid Register(string messageKey)
        {
            return GenericSignalRCallbackFactory.Register(messageKey, CallbackHandler);
        }

        public override void SetParameter(object parameter)
        {
            // The payload must be castable to T; otherwise the cast throws when the callback is
            // executed.
            Parameter = (T)parameter;
        }
        #endregion
    }

    internal static class GenericSignalRCallbackFactory
    {
        #region Objects
        /// <summary>
        /// Maps callback id to a pair of message key and callback; it is shared by all threads and
        /// all message keys.
        /// </summary>
        private static ConcurrentDictionary<Guid, KeyValuePair<string, GenericSignalRCallback>> _callbacks = new ConcurrentDictionary<Guid, KeyValuePair<string, GenericSignalRCallback>>();
        #endregion

        #region Methods
        internal static void ClearCallbacks()
        {
            _callbacks.Clear();
        }

        internal static int ExecuteCallbacks<T>(string messageKey, T parameter, object validationParameter = null)
        {
            var executeCount = 0;

            // Deferred query over the concurrent dictionary, so it sees the entries that exist
            // while it is being enumerated.
            var callbacks = _callbacks.Where(i => i.Value.Key == messageKey);

            if (callbacks != null && callbacks.Any())
            {
                foreach (var callback in callbacks)
                {
                    var callbackValue = callback.Value.Value;

                    if (callbackValue.CanExecute != null)
                    {
                        if (!callbackValue.CanExecute(validationParameter))
                        {
                            continue;
                        }
                    }

                    // Setting the parameter and executing it form one step; the lock keeps
                    // concurrent dispatches to the same callback from overwriting Parameter
                    // between the two calls.
                    lock (callbackValue)
                    {
                        callbackValue.SetParameter(parameter);
                        callbackValue.Execute();
                    }
                    executeCount++;
                }
            }

            // Counts only the callbacks that actually ran; filtered ones are not included.
            return executeCount;
        }

        internal static Guid Register<T>(string messageKey, Action<T> callbackHandler, Func<object, bool> validationFunction = null)
        {
            var id = Guid.NewGuid();
            var callback = new GenericSignalRCallback<T>(callbackHandler);
            callback.CanExecute = validationFunction;

            // A new Guid makes a key clash practically impossible, so the exception below is
            // reached only if TryAdd refuses.
            if (_callbacks.TryAdd(id, new KeyValuePair<string, GenericSignalRCallback>(messageKey, callback)))
            {
                return id;
            }

            throw new ApplicationException("Unable to add callback with messagekey " + messageKey);
        }

        internal static bool Unregister(Guid callbackId)
        {
            var removed = new KeyValuePair<string, GenericSignalRCallback>();
            return _callbacks.TryRemove(callbackId, out removed);
        }

        internal static int Unregister(string messageKey, object validationParameter = null)
        {
            var unregisterCount = 0;

            // Iterates over a snapshot, so removing entries does not interfere with the loop.
            foreach (var item in _callbacks.ToList())
            {
                if (item.Value.Key == messageKey)
                {
                    if (item.Value.Value.CanExecute != null)
                    {
                        // Callbacks whose filter rejects validationParameter stay registered, the
                        // same way they are skipped when executing.
                        if (!item.Value.Value.CanExecute(validationParameter))
                        {
                            continue;
                        }
                    }

                    Unregister(item.Key);
                    unregisterCount++;
                }
            }

            return unregisterCount;
        }
        #endregion
    }
}
