/*
 * Base for per-act event sets. Run stores the factory, opens setup for the builder's act, then
 * calls the subclass's AddEvents. Its helpers wrap each node tree in a GameEvent and register it,
 * so they depend on Run having set the factory first. They return the event so callers can set
 * TriggerCondition.
 */
using Assets.Scripts.Core;

namespace Assets.Scripts.Events
{
    public abstract class EventBuilder
    {
        private readonly Act _act;
        private EventFactory _factory;
        
        protected EventBuilder(Act act)
        {
            _act = act;
        }

        public void Run(EventFactory factory)
        {
            _factory = factory;
            factory.StartActSetup(_act);
            AddEvents();
        }

        protected abstract void AddEvents();

        protected GameEvent AddEvent(GameEvent.Node node)
        {
            var evt = new GameEvent(node);
            _factory.AddEvent(evt);
            return evt;
        }

        protected GameEvent AddRecurringEvent(GameEvent.Node node)
        {
            var evt = new GameEvent(node)
            {
                Recurring = true
            };
            _factory.AddEvent(evt);
            return evt;
        }

        protected GameEvent AddSpecificEvent(string name, GameEvent.Node node)
        {
            var evt = new GameEvent(node);
            _factory.AddSpecificEvent(evt, name);
            return evt;
        }
    }
}
