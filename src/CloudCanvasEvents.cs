/*
 * Keeps lists of handlers keyed by event id and calls them with an EventContext built from the
 * fired values. RegisterEventHandler appends under a lock and creates the list on the first
 * handler of an id. Event copies that id's list under the same lock and calls the copies outside
 * it. A handler may therefore register others without changing the loop in progress; those run
 * from the next fire on.
 */
using System.Collections.Generic;

namespace CloudCanvas
{
    /// <summary>
    /// Values handed to every handler of an event: its id, a number and a text.
    /// </summary>
    public class EventContext
    {
        public CloudCanvasEvents.EventId EventId { get; private set; }
        public int ContextValue { get; private set; }
        public string ContextString { get; private set; }

        public EventContext(CloudCanvasEvents.EventId eventId, int contextValue, string contextString)
        {
            EventId = eventId;
            ContextValue = contextValue;
            ContextString = contextString;
        }
    }

    /// <summary>
    /// Handlers registered per event id; Event calls each handler of that id, on the firing thread.
    /// </summary>
    public class CloudCanvasEvents
    {
        public enum EventId
        {
            EVENT_INITIALIZED,
            IDENTITY_RECEIVED
        }

        /// <summary>
        /// Both methods lock the dictionary itself, so registering and copying never overlap.
        /// </summary>
        private readonly Dictionary<EventId, List<EventHandler>> _handlers = new Dictionary<EventId, List<EventHandler>>();

        public bool RegisterEventHandler(EventId eventId, EventHandler handler)
        {
            // A null handler is refused with false and nothing is stored.
            if (handler == null)
            {
                return false;
            }
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(eventId, out var handlers))
                {
                    handlers = new List<EventHandler>();
                    _handlers[eventId] = handlers;
                }
                // Registering the same handler twice makes it run twice per fire; no method here
                // removes a handler.
                handlers.Add(handler);
            }
            return true;
        }

        public void Event(EventId eventId, int contextValue, string contextString)
        {
            EventHandler[] handlers;
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(eventId, out var registered))
                {
                    // An id with no handlers returns before any context is built.
                    return;
                }
                handlers = registered.ToArray();
            }
            // One context object is shared by all handlers of this fire.
            var context = new EventContext(eventId, contextValue, contextString);
            foreach (var handler in handlers)
            {
                // A handler that throws stops the remaining ones, and its exception reaches the
                // caller of Event.
                handler(context);
            }
        }
    }
}
