/*
 * Runs one branching event as a walk over a tree of nodes. StartEvent resets to the root, and each
 * activated node first runs its Effect, then sends its text and option labels to the UI. A picked
 * option either moves to its NextNode or closes the event. Closing tells the core the event ended
 * and then runs the current node's PostEffect. If the node has an AfterResume, the core is told to
 * suspend instead, and a later ResumeEvent activates that node.
 */
using Assets.Scripts.Core;
using Assets.Scripts.UI;
using System.Linq;

namespace Assets.Scripts.Events
{
    public class GameEvent
    {
        public delegate string GetText(PlayerStats stats);

        public delegate bool Condition(PlayerStats stats);

        public delegate void NodeEffect(ICore core);

        private IEventUI _ui;
        private ICore _gameCore;
        private readonly Node _initialNode;
        private Node _node;

        public string Id { get; set; }
        
        public bool Recurring { get; set; }

        public Condition TriggerCondition { get; set; }

        public GameEvent(Node node)
        {
            _initialNode = node;
        }

        public void StartEvent(ICore gameCore, IEventUI ui)
        {
            _ui = ui;
            _gameCore = gameCore;
            // Resetting to the root means starting the same GameEvent again begins from its first
            // node.
            _node = _initialNode;
            ActivateCurrentNode();
        }

        public void ResumeEvent()
        {
            // Activates _node again, which EndEvent set to AfterResume, so that node's Effect runs
            // before it is shown.
            ActivateCurrentNode();
        }

        private void ActivateCurrentNode()
        {
            ProcessNodeEffects(_node);
            ShowNode(_node);
        }

        private void ProcessNodeEffects(Node node)
        {
            if (node.Effect != null) node.Effect(_gameCore);
        }

        private void ShowNode(Node node)
        {
            var stats = _gameCore.PlayerStats;

            _ui.ShowText(node.Description(stats));

            if (node.Options != null)
            {
                var options = node.Options;
                // The index n from the UI is looked up in the same options array. Options whose
                // Condition fails keep their place in the list, so label positions and array
                // indices stay aligned.
                if (options.Length > 0)
                    _ui.ShowOptions(options.Select(o => (o.Condition(stats) ? string.Empty : "N/A: ") + o.Label(stats)).ToArray(),
                        n => OnEventOption(options[n]));
                else
                    ShowDefaultOption();
            }
            else
            {
                ShowDefaultOption();
            }
        }

        private void ShowDefaultOption()
        {
            _ui.ShowOptions(new[] { "Done" }, n => EndEvent());
        }

        private void OnEventOption(Option option)
        {
            // An option marked "N/A: " can't be taken, so the event stays on its node.
            if (!option.Condition(_gameCore.PlayerStats))
                return;

            if (option.NextNode != null)
            {
                _node = option.NextNode;
                ActivateCurrentNode();
            }
            else
            {
                EndEvent();
            }
        }

        private void EndEvent()
        {
            // Example: a node with a PostEffect that starts a battle and no AfterResume calls
            // core.EndEvent first and then starts the battle, so the battle begins after the event
            // is closed.
            var suspendEvent = _node != null && _node.AfterResume != null;

            if (!suspendEvent)
                _gameCore.EndEvent();

            if (_node != null && _node.PostEffect != null)
                _node.PostEffect(_gameCore);

            if (!suspendEvent) return;

            _node = _node.AfterResume;
            _gameCore.SuspendEvent();
        }

        public class Option
        {
            public Option(string label) : this(_ => label)
            { }

            public Option(GetText label)
            {
                Label = label;

                Condition = _ => true;
            }

            public GetText Label { get; private set; }
            public Node NextNode { get; set; }
            public Condition Condition { get; set; }
        }

        public class Node
        {
            public GetText Description;
            public Option[] Options;
            public NodeEffect Effect;
            public NodeEffect PostEffect;
            public Node AfterResume;
            
            public Node(string description, params Option[] options) : this(_ => description, options)
            { }

            public Node(GetText description, params Option[] options)
            {
                Description = description;
                // An empty options list is stored as null, and ShowNode answers that with a single
                // Done option that ends the event.
                Options = options.Length > 0 ? options : null;
            }

        }

        public bool CanTrigger(PlayerStats playerStats)
        {
            // Without a condition the event can always trigger.
            return TriggerCondition == null || TriggerCondition(playerStats);
        }
    }
}
