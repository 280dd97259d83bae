/*
 * Scene-level tests that play the game through Terminal, a text front end that prints screens,
 * music and events to a StringWriter and takes commands such as numbered clicks, drags, hovers and
 * waits. xUnit makes a fresh instance for each test, so each test starts a new Terminal on its own
 * captured output. Helpers read and clear that output, press buttons, advance game time and find
 * scene objects by name. Most tests first bring the game to a named event with buffed heroes, then
 * check what the screens, music, backdrop, spawner and battle sprites show.
 */
using System.IO;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Events;
using Assets.Scripts.Player;
using Assets.Scripts.UI.Placeholder;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The jobs played through the player stand-in's scenes and the frame loop.</summary>
public class SceneTests
{
    /// <summary>
    /// Collects everything the terminal prints; Shown empties it so each assertion sees only new
    /// output.
    /// </summary>
    private readonly StringWriter _out = new StringWriter();
    private readonly Terminal _terminal;

    public SceneTests()
    {
        // Start brings up the first scene, so its output, including the title music, is already in
        // _out when the test body runs.
        _terminal = new Terminal(_out);
        _terminal.Start();
    }

    private static GameCore Core
    {
        get { return GameCore.Instance; }
    }

    private static PlayerHero[] Heroes
    {
        get { return Core.PlayerStats.PlayerCharacters; }
    }

    /// <summary>Everything printed since the last call.</summary>
    private string Shown()
    {
        var text = _out.ToString();
        // Clearing the builder in place keeps the writer the terminal holds, so later output still
        // lands here.
        _out.GetStringBuilder().Clear();
        return text;
    }

    private void Click(params string[] commands)
    {
        foreach (var command in commands)
            _terminal.Command(command);
    }

    /// <summary>Clicks button n without running on to the next thing to click.</summary>
    private void Press(int n)
    {
        // Button numbers are 1-based, so n - 1 indexes the list of clickable buttons.
        _terminal.Clickable()[n - 1].onClick.Invoke();
    }

    /// <summary>Plays the intro to its end and stops the story there.</summary>
    private void Travel()
    {
        // Three clicks and a press play through the intro, two seconds of game time let it finish,
        // and HoldNextEvent keeps the next event from starting.
        Click("1", "1", "1");
        Press(1);
        _terminal.Run(2f);
        Core.HoldNextEvent();
    }

    private void FinishBattle()
    {
        // Steps half a second at a time for as long as the terminal reports a battle.
        while (_terminal.InBattle)
            _terminal.Run(0.5f);
    }

    private static GameObject Screen(string name)
    {
        // FindObjectsOfType returns only active objects, so searching each one's children with
        // includeInactive also finds hidden screens; First throws if no object has the name.
        return Object.FindObjectsOfType<Transform>().SelectMany(t => t.GetComponentsInChildren<Transform>(true))
            .Select(t => t.gameObject).First(g => g.name == name);
    }

    /// <summary>Starts the game and brings it to a named event, with heroes that win their fights.</summary>
    private void StartEvent(string name)
    {
        Click("1");
        foreach (var hero in Heroes)
        {
            // 100 extra health and 20 extra damage let the heroes win the fights these tests
            // start.
            hero.AddBuff(new Buff { Attribute = MobAttribute.Health, Value = 100 });
            hero.AddBuff(new Buff { Attribute = MobAttribute.Damage, Value = 20 });
        }
        // RunUntilClickable runs the game on until the event offers buttons.
        Core.StartSpecificEvent(name);
        _terminal.RunUntilClickable();
    }

    [Fact]
    public void PlayStartsTheGameWithActOneMusicAndTheIntro()
    {
        // Before any click the output already names Act 3 music; clicking the first button starts
        // the game with the act 1 title, music and intro text.
        Assert.Contains("(music: Act 3 music)", Shown());

        Click("1");

        var shown = Shown();
        Assert.Contains("=== The road ===", shown);
        Assert.Contains("(music: Act 1 music)", shown);
        Assert.Contains("Since time immemorial", shown);
    }

    [Fact]
    public void AnOptionAppliesItsEffectAndTheEventEndsOnTheTravelScreen()
    {
        StartEvent("City1");
        Click("1");
        // City1's first option leaves 10 gold; after pressing on and two seconds of game time, the
        // event screen is hidden and the travel screen shown.
        Assert.Equal(10, Core.PlayerStats.Gold);
        Assert.Contains("The quasi-comfortable beds", Shown());

        Press(1);
        _terminal.Run(2f);

        Assert.True(Screen("Travel screen").activeSelf);
        Assert.False(Screen("Event screen").activeSelf);
    }

    [Fact]
    public void ANewActShowsItsTitleMusicAndBackdrop()
    {
        Travel();
        Core.StartAct(Act.Act_2);
        _terminal.Run(3f);

        var shown = Shown();
        // The act title prints as two lines, and every backdrop tile switches to an act 2 sprite.
        Assert.Contains("Act 2\nBeyond Desolation, Beyond Salvation", shown);
        Assert.Contains("(music: Act 2 music)", shown);
        var tiles = Screen("Backdrop").GetComponentsInChildren<SpriteRenderer>();
        Assert.NotEmpty(tiles);
        Assert.All(tiles, tile => Assert.StartsWith("act 2 backdrop", tile.sprite.name));
    }

    [Fact]
    public void TheCaravanStopsAtTheInnAndTheCityEventStartsThere()
    {
        StartEvent("Intro");
        var city = EventFactory.Instance.GetSpecificEvent("City1");
        // Capped at 20000 steps; each step picks the first button not marked N/A, then advances
        // one Terminal.Step, until City1 becomes the current event.
        for (var i = 0; i < 20000 && Core.CurrentEvent != city; i++)
        {
            var buttons = _terminal.Clickable();
            var available = buttons.FirstOrDefault(b => !b.GetComponent<Text>().text.StartsWith("N/A"));
            if (available != null)
                available.onClick.Invoke();
            _terminal.Run(Terminal.Step);
        }

        Assert.Same(city, Core.CurrentEvent);
        // At the stop, the scrolling sprite sits near x 0 and the caravan animation is frozen at
        // time scale 0.
        Assert.True(Object.FindObjectsOfType<ScrollingSprite>().Single().transform.localPosition.x < 0.1f);
        Assert.Equal(0f, Screen("Caravan").GetComponent<SkeletonAnimation>().timeScale);
    }

    [Fact]
    public void ABattleFightsItselfAndResumesTheEventOrTheTravel()
    {
        StartEvent("Boss1");
        // Boss1's first option twice enters the battle, with 7 battle sprites and 14 bars on
        // screen.
        Click("1", "1");
        Assert.True(_terminal.InBattle);
        Assert.Equal(7, Object.FindObjectsOfType<BattleSprite>().Length);
        Assert.Equal(14, Object.FindObjectsOfType<Bar>().Length);

        // After the empty command the battle is over: the survival text is printed and the battle
        // sprites are gone.
        Click("");
        Assert.Contains("Somehow, you seem to have survived the undead horde.", Shown());
        Assert.Empty(Object.FindObjectsOfType<BattleSprite>());

        Press(1);
        _terminal.Run(2f);
        // A second fight, started from Dracula with the next event held, returns to the travel
        // screen once won, and the log shows Dracula removed.
        Core.StartSpecificEvent("Dracula");
        _terminal.RunUntilClickable();
        Click("1", "1");
        Core.HoldNextEvent();
        FinishBattle();
        _terminal.Run(2f);
        Assert.True(Screen("Travel screen").activeSelf);
        Assert.Contains("Dracula (4): removed", Shown());
    }

    [Fact]
    public void DraggingAHeroMovesItToTheOtherSlot()
    {
        StartEvent("Boss1");
        Click("1", "1");

        // Dragging hero 3 to slot -3 shifts the other two forward, the same result the
        // BattleEngine test gets from MoveCharacter.
        Click("drag 3 -3");

        Assert.Equal(new[] { -2, -1, -3 }, Heroes.Select(h => h.GetTargetBattlePosition()));
    }

    [Fact]
    public void HoveringAnAvatarShowsItsHeroAndADeadHeroGreys()
    {
        StartEvent("City1");
        Shown();

        Click("hover 1");
        // The health buff raised Health to 108 without touching MaxHealth, hence 108/8, and damage
        // 22 is the base 2 plus the 20 buff.
        Assert.Contains("Lua\nHealth 108/8  Sanity 10/10\nDamage 22  Range 2  Cooldown 4s  Accuracy 70%", Shown());
        Click("leave 1");
        Assert.False(Screen("Details").activeSelf);

        // Once dead, a hero's avatar shows no details on hover, and its image is tinted to a red
        // channel of 0.5.
        Heroes[2].TakeDamage(999);
        Click("hover 3", "wait 0.1");
        Assert.False(Screen("Details").activeSelf);
        Assert.Equal(0.5f, Screen("Avatar 3").GetComponent<Image>().color.r);
    }

    [Fact]
    public void WhenAllHeroesDieItIsGameOverThenTheMenu()
    {
        Click("1", "1", "1");
        Press(1);
        // Killing every hero right after the intro's press leads to the game-over text, whose
        // button returns to the main menu.
        foreach (var hero in Heroes)
            hero.TakeDamage(999);
        _terminal.RunUntilClickable();
        Assert.Contains("have failed.", Shown());

        Click("1");

        Assert.Contains("=== Main menu ===", Shown());
    }

    [Fact]
    public void AnEndingGivesTheCreditsWhichReturnToTheMenu()
    {
        StartEvent("Finale");
        // The Finale's first option twice opens the credits; they are still running after 20
        // seconds and are back at the menu by 35. Loaded directly, the credits scene also offers a
        // button back to the menu.
        Click("1", "1");
        Assert.Contains("=== Credits ===\n", Shown());
        _terminal.Run(20f);
        Assert.DoesNotContain("Main menu", Shown());
        _terminal.Run(15f);
        Assert.Contains("=== Main menu ===", Shown());

        Application.LoadLevel(Scenes.Credits);
        _terminal.RunUntilClickable();
        Click("1");
        Assert.Contains("=== Main menu ===", Shown());
    }

    [Fact]
    public void TheIntroCanGoBackToTheMainMenu()
    {
        // Picking 3 and then 2 in the intro gives the "Argh, seriously?" text, whose option leads
        // back to the main menu.
        Click("1", "1", "1", "3", "2");
        Assert.Contains("Argh, seriously?", Shown());

        Click("1");

        Assert.Contains("=== Main menu ===", Shown());
    }

    [Fact]
    public void TheBackdropScrollsAndWrapsAtTheCaravansSpeed()
    {
        Travel();
        var travel = Screen("Travel screen").GetComponent<TravelController>();
        var tiles = Screen("Backdrop").GetComponentsInChildren<SpriteRenderer>().Select(r => r.transform).ToList();
        var xs = tiles.Select(t => t.localPosition.x).ToList();
        // The tile that starts leftmost is kept so the test can check that it wraps.
        var leftmost = tiles[xs.IndexOf(xs.Min())];

        _terminal.Run(1f);
        // In one second every tile moves left by 4.5 to 5.5 units; four seconds later the first
        // leftmost tile has a larger x than the old minimum, which only a wrap can give while
        // tiles move left.
        Assert.All(tiles.Zip(xs, (t, x) => x - t.localPosition.x), moved => Assert.InRange(moved, 4.5f, 5.5f));
        _terminal.Run(4f);
        Assert.True(leftmost.localPosition.x > xs.Min());

        // After Stop(0), one second of running leaves every tile in place and the caravan
        // animation frozen; after Travel(2), one second brings the time scale to about 0.5.
        travel.Stop(0f);
        xs = tiles.Select(t => t.localPosition.x).ToList();
        _terminal.Run(1f);
        Assert.Equal(xs, tiles.Select(t => t.localPosition.x));
        Assert.Equal(0f, Screen("Caravan").GetComponent<SkeletonAnimation>().timeScale);

        travel.Travel(2f);
        _terminal.Run(1f);
        Assert.InRange(Screen("Caravan").GetComponent<SkeletonAnimation>().timeScale, 0.4f, 0.6f);
    }

    [Fact]
    public void TheSpawnerSpawnsMistThatGoesAway()
    {
        // Mist spawned at the left edge leaves the view at once, so the spawns are seeded.
        UnityEngine.Random.seed = 1;
        Travel();
        _terminal.Run(6f);
        // Mist exists after six seconds of travel, and every piece is destroyed within twenty
        // more; Unity's == null is true for destroyed objects.
        var mist = Object.FindObjectsOfType<MoveAndFade>();
        Assert.NotEmpty(mist);

        _terminal.Run(20f);
        Assert.All(mist, m => Assert.True(m == null));

        // Spawns fill the whole area, not only its diagonal, and each prefab comes as often.
        var spawner = Object.FindObjectsOfType<ParticleSpawner>().Single();
        spawner.Prefabs = new[] { new GameObject("a"), new GameObject("b") };
        spawner.Interval = 0f;
        _terminal.Run(10f);
        var spawned = spawner.GetComponentsInChildren<Transform>().Where(t => t != spawner.transform).ToList();
        // Offsets are measured from the spawner, and points within 1 of the line y + 3 = (x + 6) /
        // 2 count as diagonal: (-6, -3) or (0, 0) gives 0 and is on it, while (0, -3) gives 3 and
        // is off it.
        var offDiagonal = spawned.Select(t => t.position - spawner.transform.position).Count(d => Mathf.Abs(d.y + 3 - (d.x + 6) / 2) > 1);
        Assert.True(offDiagonal > spawned.Count / 2);
        // With two prefabs, "a" must make up 40 to 60 percent of the spawns.
        Assert.InRange(spawned.Count(t => t.name == "a"), spawned.Count * 2 / 5, spawned.Count * 3 / 5);
    }

    [Fact]
    public void OneMusicControllerPlaysTitleActAndBattleMusic()
    {
        // A single MusicController exists from the start; the same instance switches to the final
        // battle music and goes back to act 1 music after the fight.
        var music = Object.FindObjectsOfType<MusicController>().Single();
        Assert.Equal("Act 3 music", music.GetComponent<AudioSource>().clip.name);
        StartEvent("Dracula");
        Click("1", "1");
        Shown();

        Assert.Same(music, Object.FindObjectsOfType<MusicController>().Single());
        Assert.Equal("Final battle music", music.GetComponent<AudioSource>().clip.name);
        FinishBattle();
        _terminal.Run(2f);
        Assert.Contains("(music: Act 1 music)", Shown());
    }

    [Fact]
    public void AHiddenNoRangeSignGoesWithoutTakingANewOne()
    {
        StartEvent("Boss1");
        Click("1", "1");
        var sprite = Object.FindObjectsOfType<BattleSprite>().First();

        // Showing, hiding and showing again within 1.2 seconds must leave one No range animation,
        // playing Show on track 1; Single throws if a second sign was made.
        sprite.ShowNoRange();
        sprite.HideNoRange();
        _terminal.Run(0.5f);
        sprite.ShowNoRange();
        _terminal.Run(0.7f);
        var shown = sprite.GetComponentsInChildren<SkeletonAnimation>().Where(a => a.name == "No range");
        Assert.Equal("Show", shown.Single().state.GetCurrent(1).Name);
    }
}
