/*
 * Holds the fixed running order of the game as a list of deferred calls on GameCore, built once in
 * the constructor: named events, random events, act changes and tags. Each Advance moves one step
 * and runs that entry, so the core calls it once per finished step. Each closure captures its own
 * name, act or tag argument when the list is built.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;

namespace Assets.Scripts.Events
{
    public class RoadMap
    {
        private delegate void RoadMapEvent(GameCore core);

        private readonly List<RoadMapEvent> _events = new List<RoadMapEvent>();
        /// <summary>
        /// Starting at -1 means the first Advance runs entry 0, the Intro event.
        /// </summary>
        private int _curEvent = -1;

        public RoadMap()
        {
            Build();
        }

        private void Build()
        {
            SpecificEvent("Intro");
            StartAct(Act.Act_1);
            RandomEvents(3);
            SendTag("cityApproaching");
            SpecificEvent("City1");
            SpecificEvent("OldWoman1");
            RandomEvents(3);
            SpecificEvent("Healer1");
            RandomEvents(1);
            SpecificEvent("Boss1");
            StartAct(Act.Act_2);
            RandomEvents(4);
            SpecificEvent("OldWoman2");
            SendTag("cityApproaching");
            OneOfTheseEvents(new[] { "City2", "City3" });
            RandomEvents(3);
            SpecificEvent("GraveDigger");
            OneOfTheseEvents(new[] { "NecromancerWithDead", "NecromancerWithoutDead" });
            StartAct(Act.Act_3);
            RandomEvents(1);
            SpecificEvent("Cultists1");
            RandomEvents(1);
            SendTag("cityApproaching");
            SpecificEvent("City4");
            RandomEvents(1);
            SpecificEvent("Cultists2");
            RandomEvents(1);
            SpecificEvent("Cultists3");
            RandomEvents(1);
            SpecificEvent("Dracula");
            SpecificEvent("Necromancer2WithoutDead");
            SpecificEvent("Necromancer2WithDead");
            StartAct(Act.Epilogue);
            SpecificEvent("Finale");
            SpecificEvent("TrueFinale");
        }

        private void SendTag(string tag)
        {
            _events.Add(c => c.OnTagSent(tag));
        }
        
        private void StartAct(Act act)
        {
            _events.Add(c => c.StartAct(act));
        }

        private void RandomEvents(int n)
        {
            for (var i = 0; i < n; i++)
                _events.Add(c => c.StartRandomEvent());
        }

        private void SpecificEvent(string name)
        {
            _events.Add(c => c.StartSpecificEvent(name));
        }

        private void OneOfTheseEvents(string[] eventNames)
        {
            _events.Add(c => c.StartOneOfEvents(eventNames));
        }

        /// <summary>
        /// Build queues 44 entries, so the 44th call starts TrueFinale. The 45th call, and any
        /// later one, calls GameComplete, since the index keeps growing.
        /// </summary>
        public void Advance(GameCore core)
        {
            _curEvent++;
            if (_curEvent < _events.Count)
                _events[_curEvent](core);
            else
                core.GameComplete();
        }
    }
}
