using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using Timer = System.Timers.Timer;

namespace garviNo.Cornerstone.Messaging
{
    /// <summary>
    /// Routes each posted message to every handler registered for its exact runtime type; handlers
    /// for base types or interfaces are not called.
    /// </summary>
    public class MessageRouter : IMessageRouter
    {
        private static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(MessageRouter));

        /// <summary>
        /// Keyed by the message's exact type; this dictionary is not locked, so adding or removing
        /// handlers while another thread posts can race.
        /// </summary>
        private readonly Dictionary<Type, List<Delegate>> messageHandlers = new Dictionary<Type, List<Delegate>>();
        /// <summary>
        /// Holds at most one pending message per type for scheduled delivery; a later message
        /// replaces the earlier one before the timer fires.
        /// </summary>
        private readonly Dictionary<Type, IMessage> _messageQueueDictionary = new Dictionary<Type, IMessage>();

        /// <summary>
        /// Optional wrapper through which every handler invocation is executed.
        /// </summary>
        public Action<Action> MessageHandler { get; set; }

        /// <summary>
        /// Add a message handler
        /// </summary>
        /// <typeparam name="T">The type of message to handle.</typeparam>
        /// <param name="handler">The message handler to call.  If this is an inline handler make sure you include "this" so only one reference is made.</param>
        public void AddHandler<T>(Action<T> handler)
        {
            Type type = typeof(T);

            if (!messageHandlers.ContainsKey(type))
            {
                messageHandlers[type] = new List<Delegate>();
            }

            // The same delegate may be added twice and will then be invoked twice per message.
            messageHandlers[type].Add(handler);
        }

        public void RemoveHandler<T>(Action<T> handler)
        {
            Type type = typeof(T);
            if (messageHandlers.ContainsKey(type))
            {
                // Delegates compare by target and method, so an equal inline lambda only matches
                // if it captured the same instance.
                if (messageHandlers[type].Contains(handler))
                {
                    log.Debug("Removing message handler for type " + type);
                    messageHandlers[type].Remove(handler);
                }
            }
        }

        public void HandleAsyncMessage(IMessage message)
        {
            Action<object> handleMessage = delegate(object obj)
            {
                HandleMessage(message);
            };

            // Each call starts a new thread, so async messages of the same type have no ordering
            // guarantee.
            Thread t = new Thread(delegate()
            {
                handleMessage.Invoke(message);
            })
            {
                // Background so a pending handler does not keep the process alive at shutdown.
                IsBackground = true,
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentCulture
            };

            t.Start();
        }

        /// <summary>
        /// Message was sent to the router by some method, a service handler or a gui uielement.  This will handle notifying the listeners.
        /// </summary>
        /// <param name="message"></param>
        public void HandleMessage(IMessage message)
        {
            HandleMessage(message, null);
        }

        public void HandleMessage(IMessage message, object excludeHandler)
        {
            try
            {
                if (messageHandlers.ContainsKey(message.GetType()))
                {
                    // make a copy of the list in case a handler removes its self
                    var handlers = new List<Delegate>(messageHandlers[message.GetType()]);

                    foreach (var handler in handlers)
                    {
                        // Compares against the handler's target object, so passing a subscriber
                        // skips all of its handlers for this type.
                        if (handler.Target != excludeHandler)
                        {
                            try
                            {
                                if (MessageHandler != null)
                                {
                                    MessageHandler(delegate()
                                    {
                                        // Invoked by reflection, so a handler exception arrives
                                        // wrapped in a TargetInvocationException.
                                        handler.Method.Invoke(handler.Target, new object[] {message});
                                    });
                                }
                                else
                                {
                                    handler.Method.Invoke(handler.Target, new object[] {message});
                                }
                            }
                            catch (Exception e)
                            {
                                // One failing handler is logged and the remaining handlers still
                                // run.
                                log.Error("Error from handler " + handler + " for message " + message, e);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A null message throws on GetType above and is reported here instead of
                // propagating.
                if (message == null)
                {
                    log.Error("Null message received!");
                }
                else if (messageHandlers == null)
                {
                    log.Error("Message received but no handlers are setup!");
                }
                else
                {
                    log.Error("Error while handling message " + message, e);
                }
            }
        }

        /// <summary>
        /// This method will put the message in a queue for time interval in milliseconds.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="timerInterval"></param>
        public void HandleScheduledMessage(IMessage message, int timerInterval)
        {
            myTimer timer;
            lock (_messageQueueDictionary)
            {
                //if this is the first message of this type, we need to create a timer for this message
                if (!_messageQueueDictionary.ContainsKey(message.GetType()))
                {
                    _messageQueueDictionary.Add(message.GetType(), message);
                    timer = new myTimer
                    {
                        messageType = message.GetType()
                    };
                    timer.Elapsed += DoAction;
                    // The interval is in milliseconds and must be positive, or Timer throws.
                    timer.Interval = timerInterval;
                    timer.Start();
                }
                else //the key already exists or the timer is currently running, just update the queued message
                {
                    _messageQueueDictionary[message.GetType()] = message;
                }
            }
        }


        private void DoAction(object o, ElapsedEventArgs e)
        {
            myTimer timer = (myTimer) o;
            // Stopped immediately so the timer fires once per scheduling round; the timer object
            // is not disposed.
            timer.Stop();
            Type type = timer.messageType;
           
            lock (_messageQueueDictionary)
            {
                // Handlers run while the queue lock is held, so a handler that schedules a message
                // from another thread waits until it returns.
                HandleMessage(_messageQueueDictionary[type]);
                // Removing the entry lets the next scheduled message of this type start a new
                // timer.
                _messageQueueDictionary.Remove(type);
            }
        }

        /// <summary>
        /// Carries the message type so the elapsed callback knows which queued entry to deliver.
        /// </summary>
        public class myTimer : Timer
        {
            public Type messageType;
        }
    }
}
