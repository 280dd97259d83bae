/*
 * Drives the game between travel, story events and battles, showing one screen at a time. While
 * nothing is held and no event or battle runs, Update drains the hold timer first and then the
 * event countdown; at zero the road map advances, which starts events or battles through the
 * public Start methods. Screen changes are wrapped in WaitForFade, which fades out, runs the
 * change while dark and fades back in. A battle ends when the engine reports a side empty, and
 * play then resumes the suspended event or returns to travel.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Battle;
using Assets.Scripts.Core;
using Assets.Scripts.Events;
using Assets.Scripts.Player;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Placeholder;
using UnityEngine;

/// <summary>
/// This is the global core of he entire game as an actual actual Unity Game Object
/// </summary>
public class GameCore : MonoBehaviour, ICore
{
    public delegate void OptionPicked(int n);
    private delegate void ActionToDo();

    [SerializeField]
    private GameObject _travelScreen;
    [SerializeField]
    private GameObject _battleScreen;
    [SerializeField]
    private GameObject _eventScreen;

    private TravelController _travelController;
    private RoadMap _roadMap;
    private PlayerStats _playerStats;
    private BattleEngine _battle;
    private GameEvent _curEvent;

    /// <summary>
    /// Seconds until the road map advances; 99999 parks it and 0 fires it on the next frame.
    /// </summary>
    private float _timeToEvent;

    /// <summary>
    /// While true, the event countdown and the hold timer are frozen.
    /// </summary>
    private bool _hold;
    /// <summary>
    /// Extra seconds that must pass before the countdown resumes; calls to HoldTimerFor add up.
    /// </summary>
    private float _holdTimer;

    [HideInInspector]
    public IEventUI EventUI;

    [HideInInspector]
    public IBattleUI BattleUI;

    private bool _firstEvent = true;
    private bool _gameOver;

    public static GameCore Instance { get; private set; }

    public GameEvent CurrentEvent { get { return _curEvent; } }

    protected void Awake()
    {
        Instance = this;
        _playerStats = new PlayerStats();
        _roadMap = new RoadMap();
        _timeToEvent = 0f;

        _travelController = _travelScreen.GetComponent<TravelController>();
    }

    protected void Start()
    {
        _battleScreen.SetActive(false);

        MusicController.Instance.SetAct(Act.Act_1);
    }

    protected void Update()
    {
        if (IsWaitingForGameEvent())
        {
            if (_holdTimer > 0f)
                _holdTimer = Mathf.Max(0f, _holdTimer - Time.deltaTime);
            else
            {
                // IsFastForward is always false here, so the countdown runs in real time.
                _timeToEvent -= Time.deltaTime * (IsFastForward ? 10 : 1);

                if (_timeToEvent <= 0f)
                    AdvanceStory();
            }
        }

        UpdateBattle();
    }

    private bool IsFastForward { get { return false; } }

    private bool IsWaitingForGameEvent()
    {
        return !_hold && _curEvent == null && _battle == null;
    }

    public bool IsGameOver()
    {
        if (_playerStats == null) Debug.LogError("No player stats");
        if (_playerStats.LivingCharacters == null) Debug.LogError("No living characters");
        // True once no living characters remain.
        return _playerStats.LivingCharacters.Length == 0;
    }

    private void AdvanceStory()
    {
        if (IsGameOver())
        {
            GameOver();
            return;
        }

        // The next advance comes 6.5 to 10 seconds later.
        _timeToEvent = UnityEngine.Random.Range(6.5f, 10f);
        _roadMap.Advance(this);
    }

    private void SetScreen(GameObject screen)
    {
        // Both UIs are cleared on every switch, even when returning to the same screen.
        EventUI.Clear();
        BattleUI.Clear();

        var screens = new [] { _battleScreen, _travelScreen, _eventScreen };
        // Every screen except the chosen one is switched off.
        foreach (var s in screens)
            if (s != null) //ugh stupid Unity
                s.SetActive(s == screen);
    }

    private void UpdateBattle()
    {
        if (_battle != null)
        {
            // Checked before ticking, so the frame after the last death ends the battle instead of
            // updating it.
            if (_battle.IsBattleOver())
                EndBattle();
            else
                _battle.Update(Time.deltaTime);
        }
    }

    public void StartBattle(params Mob[] enemies)
    {
        //force the timer off for a moment
        //so we get a chance to load everything
        HoldTimerFor(1f);
        // Cancels any pending fade action so an earlier transition can't switch screens after the
        // battle starts.
        StopAllCoroutines();


        WaitForFade(() =>
        {
            SetScreen(_battleScreen);

            // Allies come from the player's party; the engine converts the enemies to the enemy
            // side.
            _battle = new BattleEngine(_playerStats.PlayerCharacters, enemies);
            BattleUI.StartBattle(_battle, (int) _playerStats.CurrentAct);
            // The final-battle track plays when any enemy is named Dracula or Necromancer.
            MusicController.Instance.StartBattle(enemies.Any(e => e.Name == "Dracula" || e.Name == "Necromancer"));
        }, fadeLen: 1f, fadePad: 0.5f);
    }

    private void EndBattle()
    {
        _battle = null;
        // Holds the event countdown during the fade, since with no battle and no event it would
        // otherwise start running.
        _hold = true;

        WaitForFade(() =>
        {
            _hold = false;

            MusicController.Instance.EndBattle();


            if (IsGameOver())
            {
                GameOver();
            }
            else if (_curEvent != null)
            {
                // A battle started from an event goes back to that event, which resumes.
                SetScreen(_eventScreen);
                _curEvent.ResumeEvent();
            }
            else
            {
                // With no event pending, play returns to travel.
                SetScreen(_travelScreen);
                _travelController.Travel(0.5f);
            }
        }, fadeLen: 1f, fadePad: 0.5f);
    }

    private void StartEvent(GameEvent e)
    {
        // An event that can't trigger zeroes the countdown, so a new pick happens on the next
        // frame.
        if (!e.CanTrigger(_playerStats))
        {
            _timeToEvent = 0f;
            return;
        }

        _curEvent = e;
        
        if (_curEvent != null)
        {
            _travelController.Stop(0f);

            // The first event opens with no fade, since both lengths are 0 and WaitForFade runs
            // the action at once, and fades in over 2 seconds instead.
            WaitForFade(() =>
            {
                if (_firstEvent)
                    FadeController.Instance.FadeIn(2f, true);


                SetScreen(_eventScreen);

                EventUI.SetupAvatars(_playerStats.PlayerCharacters);
                _curEvent.StartEvent(this, EventUI);
            }, fadeLen: _firstEvent ? 0f : 1f, fadePad: _firstEvent ? 0f : 0.5f);
        }
    }

    public void SuspendEvent()
    {
        EventUI.Clear();
    }

    public void EndEvent()
    {
        // Cleared before the fade, so the event countdown may resume at once.
        _curEvent = null;

        WaitForFade(() =>
        {
            EventUI.Clear();

            SetScreen(_travelScreen);

            if (!IsGameOver())
                _travelController.Travel(1f);

            // After the first event a longer 6-second fade-in plays and travel is started again
            // with 0.
            if (_firstEvent)
            {
                //wait a bit to play music
                FadeController.Instance.FadeIn(6f, true);
                _travelController.Travel(0.0f);
                _firstEvent = false;
            }
        }, fadeLen: 1f, fadePad: 0.5f);
    }

    private void WaitForFade(ActionToDo a, float fadeLen = 1f, float fadePad = 0.5f)
    {
        // With both lengths zero the action runs synchronously within this call.
        if (fadeLen > 0f || fadePad > 0f)
            StartCoroutine(DoWaitForFade(a, fadeLen, fadePad));
        else
            a();
    }

    /// <summary>
    /// With lengths 1 and 0.5: fade out over 1 s, wait 1.5 s in total, then start a 1 s fade-in and
    /// run the action, so the change happens while the screen is still dark.
    /// </summary>
    private IEnumerator DoWaitForFade(ActionToDo a, float fadeLen = 1f, float fadePad = 0.5f)
    {
        var mult = IsFastForward ? 0.1f : 1f;

        FadeController.Instance.FadeOut(fadeLen * mult);
        yield return new WaitForSeconds((fadeLen + fadePad) * mult);
        FadeController.Instance.FadeIn(fadeLen * mult, true);


        a();
    }

    public PlayerStats PlayerStats { get { return _playerStats; } }

    public void StartAct(Act act)
    {
        Debug.Log("Setting act: " + act);

        ActionToDo changeFn = () =>
        {
            MusicController.Instance.SetAct(act);
            _travelController.SetAct(act);
            // Indexed by the act's integer value, so there must be a title for every act that
            // reaches here.
            var titles = new[] { "At the Footsteps of Midnight", "Beyond Desolation, Beyond Salvation", "The Ancient Crown of Blood", "Dawn" };
            // Act names lose their underscores: Act_1 is shown as "Act 1".
            EventUI.ShowActTitle(new[] { act.ToString().Replace('_', ' '), titles[(int)act] });
            _playerStats.CurrentAct = act;
        };

        // The Prologue switches at once with a 4-second hold; later acts fade with length 2 and
        // pad 0.5, 4.5 seconds in all, under a 6-second hold.
        if (act == Act.Prologue)
        {
            HoldTimerFor(4f);
            changeFn();
        }
        else
        {
            HoldTimerFor(6f);
            WaitForFade(changeFn, fadeLen: 2f, fadePad: 0.5f);
        }
    }

    private void HoldTimerFor(float t)
    {
        _holdTimer += t;
    }

    public void StartRandomEvent()
    {
        StartEvent(EventFactory.Instance.GetRandomEvent(_playerStats));
    }

    public void StartSpecificEvent(string name)
    {
        StartEvent(EventFactory.Instance.GetSpecificEvent(name));
    }

    public void StartOneOfEvents(string[] eventNames)
    {
        // Each name is resolved, and only events whose CanTrigger passes are candidates for the
        // random pick.
        var events = eventNames.Select(e => EventFactory.Instance.GetSpecificEvent(e)).ToList();
        var chosen = events.Where(e => e.CanTrigger(_playerStats)).ToList().RandomElement();

        StartEvent(chosen);
    }

    public void OnTagSent(string tag)
    {
        switch (tag)
        {
            case "cityApproaching":
                // Parks the countdown until the inn spawned by the travel controller calls
                // ForceNextEvent; other tags are ignored.
                HoldNextEvent();
                _travelController.SpawnInn(ForceNextEvent);
                break;
        }
    }

    public void HoldNextEvent()
    {
        _timeToEvent = 99999f;
    }

    public void ForceNextEvent()
    {
        _timeToEvent = 0;
    }

    private void GameOver()
    {
        // Runs once; later calls are ignored.
        if (!_gameOver)
        {
            _gameOver = true;
            StartSpecificEvent("GameOver");
        }
    }

    public void GameComplete()
    {
        // Stops the event countdown; of the code here only EndBattle's fade action clears the hold
        // again.
        _hold = true;
    }

    public void GoToMainMenu()
    {
        // Loads build scene 0 after the fade.
        WaitForFade(() => Application.LoadLevel(0));
    }

    public void GoToCredits()
    {
        // Loads build scene 2 after the fade.
        WaitForFade(() => Application.LoadLevel(2));
    }
}
