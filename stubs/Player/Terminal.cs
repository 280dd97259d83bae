// Stand-in for the Unity player: loads scene 0, runs the frames in game time (a fixed step, not the
// clock) and shows the screen as text in a terminal: the texts as they change, the buttons to
// click, the music that starts, and in battle what each mob's sprite does. Commands typed on
// standard input click buttons, point at avatars and drag heroes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Battle;
using Assets.Scripts.Core;
using Assets.Scripts.UI.Placeholder;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    public class Terminal
    {
        public const float Step = 1f / 30;
        private const string Help = "Commands: N clicks button N; hover N, leave N point at avatar N; wait S runs S seconds; " +
                                    "in battle: drag N SLOT, and an empty line runs to the end of the battle.";

        private readonly TextWriter _out;
        private Dictionary<Text, string> _texts = new Dictionary<Text, string>();
        private Dictionary<SkeletonAnimation, Spine.TrackEntry> _tracks = new Dictionary<SkeletonAnimation, Spine.TrackEntry>();
        private readonly List<BattleSprite> _sprites = new List<BattleSprite>();
        private readonly HashSet<BattleSprite> _removed = new HashSet<BattleSprite>();
        private int _loads;
        private AudioClip _music;

        public static void Main()
        {
            var terminal = new Terminal(Console.Out);
            terminal.Start();
            for (var line = terminal.Prompt(Console.In); line != null; line = terminal.Prompt(Console.In))
                terminal.Command(line);
        }

        public Terminal(TextWriter output)
        {
            _out = output;
        }

        public bool InBattle { get; private set; }

        public void Start()
        {
            Scenes.Register();
            Application.LoadLevel(Scenes.Menu);
            RunUntilClickable();
        }

        /// <summary>Shows what can be done now and reads the next command.</summary>
        public string Prompt(TextReader input)
        {
            if (InBattle)
                foreach (var sprite in _sprites.Where(s => s != null && Mathf.Abs(s.transform.position.x) < 50))
                    _out.WriteLine("  {0,-14} slot {1,2}  health {2}  cooldown {3}", Name(sprite), Slot(sprite), Gauge(sprite, 290f), Gauge(sprite, 380f));
            var buttons = Clickable();
            for (var i = 0; i < buttons.Length; i++)
                _out.WriteLine("  [{0}] {1}", i + 1, buttons[i].GetComponent<Text>().text);
            var avatars = Object.FindObjectsOfType<EventAvatar>();
            if (avatars.Length > 0)
                _out.WriteLine("  Avatars: " + string.Join(" ", avatars.Select((a, i) => (i + 1) + (a.GetComponent<Image>().color.r < 1f ? " (grey)" : string.Empty))));
            _out.Write("> ");
            return input.ReadLine();
        }

        public void Command(string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int n, slot;
            float seconds;
            if (words.Length == 0 && InBattle)
            {
                while (InBattle)
                    Frame();
                RunUntilClickable();
            }
            else if (words.Length == 1 && int.TryParse(words[0], out n))
                Click(n);
            else if (words.Length == 2 && (words[0] == "hover" || words[0] == "leave") && int.TryParse(words[1], out n))
                Point(n, words[0] == "hover" ? "OnMouseEnter" : "OnMouseExit");
            else if (words.Length == 3 && words[0] == "drag" && InBattle && int.TryParse(words[1], out n) && int.TryParse(words[2], out slot))
                Drag(n, slot);
            else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], out seconds))
            {
                Run(seconds);
                if (!InBattle)
                    RunUntilClickable();
            }
            else
                _out.WriteLine("Unknown command. " + Help);
        }

        /// <summary>A button can be clicked when it is on screen and no fade covers it.</summary>
        public Button[] Clickable()
        {
            return Scenes.Fade != null && Scenes.Fade.color.a <= 0f ? Object.FindObjectsOfType<Button>() : new Button[0];
        }

        /// <summary>Runs at least one frame, then on until a battle starts or a button can be clicked.</summary>
        public void RunUntilClickable()
        {
            for (var t = 0f; t < 600f; t += Step)
            {
                var wasInBattle = InBattle;
                var loads = Scenes.Loads;
                Frame();
                if (loads != Scenes.Loads)
                    continue;
                if (InBattle && !wasInBattle)
                {
                    Frame();
                    return;
                }
                if (!InBattle && Clickable().Length > 0)
                    return;
            }
        }

        public void Run(float seconds)
        {
            for (var t = 0f; t < seconds; t += Step)
                Frame();
        }

        private void Click(int n)
        {
            var buttons = Clickable();
            if (n < 1 || n > buttons.Length)
            {
                _out.WriteLine("There is no button " + n + ".");
                return;
            }
            buttons[n - 1].onClick.Invoke();
            RunUntilClickable();
        }

        private void Point(int n, string message)
        {
            var avatars = Object.FindObjectsOfType<EventAvatar>();
            if (n < 1 || n > avatars.Length)
            {
                _out.WriteLine("There is no avatar " + n + ".");
                return;
            }
            avatars[n - 1].gameObject.SendMessage(message);
            Frame();
        }

        /// <summary>As BattleSprite reads the mouse: press on the sprite, move to the slot, release.</summary>
        private void Drag(int n, int slot)
        {
            if (n < 1 || n > _sprites.Count || _sprites[n - 1] == null)
            {
                _out.WriteLine("There is no sprite " + n + ".");
                return;
            }
            var sprite = _sprites[n - 1];
            var from = BattleSprite.WorldToBattleX(sprite.transform.position.x, Allegiance.PLAYER);
            // BattleSprite counts whole slots from where the hero stands, so the pointer goes half a
            // slot beyond the target.
            var x = BattleSprite.BattleToWorldX(slot + 0.5f * Math.Sign(slot - from), Allegiance.PLAYER);
            sprite.gameObject.SendMessage("OnMouseDown");
            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, sprite.transform.position.y, 0));
            Input.SetMouseButton(0, true);
            Frame();
            Input.SetMouseButton(0, false);
            Frame();
        }

        private void Frame()
        {
            Runtime.Step(Step);
            Report();
        }

        private void Report()
        {
            if (Scenes.Loads != _loads)
            {
                _loads = Scenes.Loads;
                _out.WriteLine();
                _out.WriteLine("=== " + Scenes.Names[Scenes.Loaded] + " ===");
            }
            foreach (var source in Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && s.clip != _music))
            {
                _music = source.clip;
                _out.WriteLine("(music: " + _music.name + ")");
            }

            var battleOn = Scenes.BattleScreen != null && Scenes.BattleScreen.activeInHierarchy && Object.FindObjectsOfType<BattleSprite>().Length > 0;
            if (battleOn && !InBattle)
                _out.WriteLine(Environment.NewLine + "--- Battle ---");
            if (!battleOn && InBattle)
                _out.WriteLine("--- The battle is over ---");
            InBattle = battleOn;
            if (!battleOn)
            {
                _sprites.Clear();
                _removed.Clear();
            }
            ReportBattle();

            var texts = Object.FindObjectsOfType<Text>().Where(t => t.GetComponent<Button>() == null).ToDictionary(t => t, t => t.text);
            foreach (var text in texts.Where(t => t.Value.Length > 0 && (!_texts.ContainsKey(t.Key) || _texts[t.Key] != t.Value)))
                _out.WriteLine(Environment.NewLine + text.Value);
            _texts = texts;
        }

        /// <summary>Each sprite's new animation, the hits, "no range", and each sprite removed.</summary>
        private void ReportBattle()
        {
            foreach (var sprite in Object.FindObjectsOfType<BattleSprite>().Where(s => !_sprites.Contains(s)))
                _sprites.Add(sprite);
            var tracks = Object.FindObjectsOfType<SkeletonAnimation>().ToDictionary(a => a, a => a.state.GetCurrent(1));
            foreach (var pair in tracks)
            {
                var isNew = !_tracks.ContainsKey(pair.Key);
                var sprite = pair.Key.GetComponent<BattleSprite>();
                if (pair.Key.name == "Hit" && isNew)
                    _out.WriteLine("  " + Name(Nearest(pair.Key.transform.position.x)) + ": hit");
                if (pair.Value == null || (!isNew && _tracks[pair.Key] == pair.Value))
                    continue;
                if (sprite != null && pair.Value.Name != "Idle")
                    _out.WriteLine("  " + Name(sprite) + ": " + pair.Value.Name);
                else if (pair.Key.name == "No range")
                    _out.WriteLine("  " + Name(pair.Key.transform.parent.GetComponent<BattleSprite>()) + (pair.Value.Name == "Hide" ? ": in range" : ": no range"));
            }
            foreach (var gone in _sprites.Where(s => s == null && !_removed.Contains(s)).ToList())
            {
                _removed.Add(gone);
                _out.WriteLine("  " + Name(gone) + ": removed");
            }
            _tracks = tracks;
        }

        private string Name(BattleSprite sprite)
        {
            return sprite.name + " (" + (_sprites.IndexOf(sprite) + 1) + ")";
        }

        /// <summary>The sprite that a hit landed on, which may have died of it.</summary>
        private BattleSprite Nearest(float x)
        {
            return _sprites.Where(s => !_removed.Contains(s)).OrderBy(s => Mathf.Abs(s.transform.position.x - x)).First();
        }

        private static int Slot(BattleSprite sprite)
        {
            var x = sprite.transform.position.x;
            return Mathf.RoundToInt(BattleSprite.WorldToBattleX(x, x < 0.8f ? Allegiance.PLAYER : Allegiance.ENEMY));
        }

        /// <summary>The bar that BattleSprite keeps at this offset above the sprite.</summary>
        private static string Gauge(BattleSprite sprite, float offset)
        {
            var at = BattleSprite.GetScreenPosition(sprite.transform, GlobalCanvas.Instance) + new Vector3(0f, offset, 0f);
            var bar = Object.FindObjectsOfType<Bar>().FirstOrDefault(b => (b.transform.localPosition - at).magnitude < 1f);
            var fill = bar == null ? 0 : Mathf.RoundToInt(bar.transform.GetChild(0).localScale.x * 10);
            return new string('#', fill).PadRight(10, '.');
        }
    }
}
