/*
 * Keeps one lazily built catalogue of game events, filled by the act setup classes, and returns
 * either a random eligible event for the player's act or an event looked up by name. Event ids tie
 * into player flags that keep one-off events from repeating.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;

namespace Assets.Scripts.Events
{
    public class EventFactory
    {
        private static EventFactory _instance;

        public static EventFactory Instance => _instance ?? (_instance = new EventFactory());

        private readonly Dictionary<Act, List<GameEvent>> _events = new Dictionary<Act, List<GameEvent>>();
        private readonly Dictionary<string, GameEvent> _specificEvents = new Dictionary<string, GameEvent>(); 
        private Act _currentAct;
        private int _sequenceNumber;

        private EventFactory()
        {
            InitializeEvents();
        }

        public GameEvent GetRandomEvent(PlayerStats stats)
        {
            var currentAct = stats.CurrentAct;
            // An event qualifies only if its played flag is unset and its own trigger check
            // passes; an act with no registered list throws here.
            var availableEvents = _events[currentAct].Where(e => (!stats.GetFlag("EventPlayed:" + e.Id)) && e.CanTrigger(stats)).ToArray();
            if (availableEvents.Length > 0)
            {
                var chosenEvent = availableEvents.RandomElement();
                // Recurring events never set the flag, so they can be chosen again.
                if (!chosenEvent.Recurring)
                {
                    stats.SetFlag("EventPlayed:" + chosenEvent.Id, true);
                }
                return chosenEvent;
            }
            return null;
        }

        public GameEvent GetSpecificEvent(string name)
        {
            return _specificEvents[name];
        }

        // ReSharper disable once InconsistentNaming
        public void AddEvent(GameEvent e)
        {
            // Ids combine the act set by the last StartActSetup with a per-act counter, so the
            // third event added for an act gets sequence 2.
            e.Id = _currentAct + ":" + _sequenceNumber;
            _sequenceNumber++;
            _events[_currentAct].Add(e);
        }

        // ReSharper disable once InconsistentNaming
        public void StartActSetup(Act act)
        {
            _sequenceNumber = 0;
            _currentAct = act;
            // Calling this twice for one act throws, since Dictionary.Add rejects duplicate keys.
            _events.Add(_currentAct, new List<GameEvent>());
        }

        public void AddSpecificEvent(GameEvent e, string name)
        {
            _specificEvents.Add(name, e);
        }

        private void InitializeEvents()
        {
            new Act1Events().Run(this);
            new Act2Events().Run(this);
            new Act3Events().Run(this);
            new SpecialEvents().Run(this);
        }
    }
}
