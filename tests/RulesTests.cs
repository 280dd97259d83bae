/*
 * Unit tests of the battle rules, mob attributes and buffs, events and player stats, run without
 * any scene. Three small classes take the place of the mob display, the game core and the event
 * screen, and they only record what they are told. Each test drives the real BattleEngine, Mob,
 * GameEvent, EventFactory or PlayerStats, then reads the recorded counts, calls and callbacks.
 * Parallel tests are turned off for the assembly because several tests set UnityEngine.Random.seed
 * and use the shared EventFactory.Instance, and parallel runs would mix their random draws.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Battle;
using Assets.Scripts.Core;
using Assets.Scripts.Events;
using Assets.Scripts.Player;
using Assets.Scripts.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RulesTests
{
    /// <summary>
    /// Counts the display calls a mob makes, so tests can check attacks, misses and no-range signs
    /// without graphics; Dead records whether Die was ever called.
    /// </summary>
    private class Display : IMobDisplay
    {
        public int Attacks, Misses, NoRange;
        public bool Dead;
        public void Attack() { Attacks++; }
        public void Miss() { Misses++; }
        public void TakeHit() { }
        public void Die() { Dead = true; }
        public void SetMoving(bool moving) { }
        public void ShowNoRange() { NoRange++; }
        public void HideNoRange() { }
    }

    /// <summary>
    /// Keeps the name of each core call in order, so tests can assert both which calls an event
    /// made and in what sequence.
    /// </summary>
    private class Core : ICore
    {
        public readonly List<string> Calls = new List<string>();
        public PlayerStats PlayerStats { get; } = new PlayerStats();
        public void EndEvent() { Calls.Add("EndEvent"); }
        public void SuspendEvent() { Calls.Add("SuspendEvent"); }
        public void StartBattle(params Mob[] enemies) { Calls.Add("StartBattle"); }
        public void GoToMainMenu() { Calls.Add("GoToMainMenu"); }
        public void GoToCredits() { Calls.Add("GoToCredits"); }
    }

    /// <summary>
    /// Keeps only the latest text, labels and pick callback; a test picks option n by calling
    /// Picked(n), which is how the event advances.
    /// </summary>
    private class EventScreen : IEventUI
    {
        public string Text;
        public string[] Labels;
        public GameCore.OptionPicked Picked;
        public void Clear() { }
        public void SetupAvatars(PlayerHero[] heroes) { }
        public void ShowActTitle(string[] lines) { }
        public void ShowText(string text) { Text = text; }
        public void ShowOptions(string[] labels, GameCore.OptionPicked picked) { Labels = labels; Picked = picked; }
    }

    private static Mob MakeMob(Allegiance side, int health, int range, float cooldown, int damage = 1)
    {
        // Accuracy 1 makes every attack hit, so the battle tests are deterministic; each mob gets
        // its own Display, which Shown casts back.
        return new Mob(side, health, 10) { Damage = damage, Range = range, Cooldown = cooldown, Accuracy = 1f, GraphicalListener = new Display() };
    }

    private static Display Shown(Mob mob)
    {
        return (Display)mob.GraphicalListener;
    }

    [Fact]
    public void MobsAttackOnlyInRangeAndAfterTheirCooldown()
    {
        // With cooldown 2 and one-second updates, the first attack comes on the second update.
        // Only front reaches the enemy at range 1, so the last friendly in the array stands
        // nearest the enemy, and back shows the no-range sign instead of attacking.
        var back = MakeMob(Allegiance.FRIENDLY, 10, 1, 2f);
        var front = MakeMob(Allegiance.FRIENDLY, 10, 1, 2f);
        var enemy = MakeMob(Allegiance.ENEMY, 100, 1, 100f);
        var battle = new BattleEngine(new[] { back, front }, new[] { enemy });

        battle.Update(1f);
        Assert.Equal(0, Shown(front).Attacks);
        battle.Update(1f);

        Assert.Equal(1, Shown(front).Attacks);
        // One hit of damage 1 takes the enemy from 100 to 99, and its 100-second cooldown keeps it
        // from striking back during the test.
        Assert.Equal(99, enemy.GetAttribute(MobAttribute.Health));
        Assert.Equal(0, Shown(back).Attacks);
        Assert.Equal(1, Shown(back).NoRange);
    }

    [Fact]
    public void DeathsCloseRanksUntilOneSideIsGone()
    {
        // Damage 5 against 5 health kills first on the hero's first attack, once its one-second
        // cooldown has passed.
        var hero = MakeMob(Allegiance.FRIENDLY, 10, 1, 1f, damage: 5);
        var first = MakeMob(Allegiance.ENEMY, 5, 1, 100f);
        var second = MakeMob(Allegiance.ENEMY, 5, 1, 100f);
        var battle = new BattleEngine(new[] { hero }, new[] { first, second });

        battle.Update(1f);

        Assert.True(Shown(first).Dead);
        // Second steps into the dead mob's slot 0, and the dead mob leaves AllMobs.
        Assert.Equal(0, second.GetTargetBattlePosition());
        Assert.Equal(new[] { hero, second }, battle.AllMobs);
        Assert.False(battle.IsBattleOver());

        // Capped at ten half-second updates, five seconds in all, so a battle that never ends
        // fails the assertions instead of looping.
        for (var i = 0; i < 10 && !battle.IsBattleOver(); i++)
            battle.Update(0.5f);
        Assert.True(Shown(second).Dead);
        Assert.True(battle.IsBattleOver());
    }

    [Fact]
    public void MovingAnAllyShiftsThoseItPassesAndStaysOnItsSide()
    {
        var a = MakeMob(Allegiance.FRIENDLY, 10, 1, 9f);
        var b = MakeMob(Allegiance.FRIENDLY, 10, 1, 9f);
        var c = MakeMob(Allegiance.FRIENDLY, 10, 1, 9f);
        var battle = new BattleEngine(new[] { a, b, c }, new[] { MakeMob(Allegiance.ENEMY, 10, 1, 9f) });

        // Moving c by -10 sends it to the back slot, -3, and the two allies it passes each shift
        // one slot forward, from -3 and -2 to -2 and -1; the move stops at its own side's last
        // slot.
        battle.MoveCharacter(c, -10);
        Assert.Equal(new[] { -2, -1, -3 }, new[] { a, b, c }.Select(m => m.GetTargetBattlePosition()));

        // Already at the back, the move is clamped to its own slot and no one shifts.
        battle.MoveCharacter(c, -10);
        Assert.Equal(new[] { -2, -1, -3 }, new[] { a, b, c }.Select(m => m.GetTargetBattlePosition()));
    }

    [Fact]
    public void AccuracyIsTheChanceToHit()
    {
        // The seed fixes the random draws, so the counts below repeat from run to run; the ranges
        // still allow for sampling spread.
        UnityEngine.Random.seed = 7;
        var attacker = MakeMob(Allegiance.FRIENDLY, 10, 1, 1f);
        attacker.Accuracy = 0.7f;
        var target = MakeMob(Allegiance.ENEMY, 1000, 1, 1f);

        // Attack returns whether it hit. At 0.7 accuracy, 400 attacks expect 280 hits, accepted
        // between 240 and 320, and each miss is reported to the display once.
        var hits = Enumerable.Range(0, 400).Count(_ => attacker.Attack(target));
        Assert.InRange(hits, 240, 320);
        Assert.Equal(400 - hits, Shown(attacker).Misses);

        // A relative buff of -0.6 lowers accuracy to 0.1, about 40 hits in 400, accepted between
        // 20 and 60.
        attacker.AddBuff(new Buff { Attribute = MobAttribute.Accuracy, Value = -0.6f });
        Assert.InRange(Enumerable.Range(0, 400).Count(_ => attacker.Attack(target)), 20, 60);
    }

    [Fact]
    public void BuffsReplaceThenAddAndAttributesRound()
    {
        var mob = MakeMob(Allegiance.FRIENDLY, 10, 1, 3f, damage: 2);
        // The second absolute buff replaces the first, giving 4, and the relative 1.6 adds on top
        // for 5.6, which GetAttribute rounds to 6.
        mob.AddBuff(new Buff { Attribute = MobAttribute.Damage, Value = 5, IsAbsolute = true });
        mob.AddBuff(new Buff { Attribute = MobAttribute.Damage, Value = 4, IsAbsolute = true });
        mob.AddBuff(new Buff { Attribute = MobAttribute.Damage, Value = 1.6f });
        mob.AddBuff(new Buff { Attribute = MobAttribute.MaxHealth, Value = 2 });

        Assert.Equal(5.6f, mob.GetAttributeFloat(MobAttribute.Damage), 4);
        Assert.Equal(6, mob.GetAttribute(MobAttribute.Damage));
        // MaxHealth rises from 10 to 12, so after 5 damage a heal of 20 stops at 12.
        mob.TakeDamage(5);
        mob.Heal(20);
        Assert.Equal(12, mob.GetAttribute(MobAttribute.Health));
    }

    [Fact]
    public void LosingAllSanityKillsAndTheDeadAreNotHealed()
    {
        var mob = MakeMob(Allegiance.FRIENDLY, 10, 1, 3f);
        // Losing zero sanity keeps the mob alive; losing 10 kills it, and a later heal does not
        // bring it back.
        mob.LoseSanity(0);
        Assert.True(mob.IsAlive());

        mob.LoseSanity(10);
        mob.Heal(50);

        Assert.True(mob.IsDead());
        Assert.True(Shown(mob).Dead);
    }

    [Fact]
    public void OneOffEventsAreDrawnOnceAndRecurringOnesAgain()
    {
        UnityEngine.Random.seed = 3;
        var stats = new PlayerStats();
        // Sixty seeded draws from the shared factory: exactly four one-off events appear, none of
        // them twice, and every recurring event that appears comes up more than once.
        var drawn = Enumerable.Range(0, 60).Select(_ => EventFactory.Instance.GetRandomEvent(stats)).ToList();

        var oneOffs = drawn.Where(e => !e.Recurring).ToList();
        Assert.Equal(4, oneOffs.Count);
        Assert.Equal(4, oneOffs.Distinct().Count());
        Assert.All(drawn.Where(e => e.Recurring).GroupBy(e => e), g => Assert.True(g.Count() > 1));
    }

    [Fact]
    public void TriggerConditionsFollowTheStats()
    {
        var stats = new PlayerStats();
        var factory = EventFactory.Instance;
        // Fresh stats make only NecromancerWithoutDead triggerable; killing the first hero with 99
        // damage and counting one cultist defeat flips all three.
        Assert.False(factory.GetSpecificEvent("GraveDigger").CanTrigger(stats));
        Assert.True(factory.GetSpecificEvent("NecromancerWithoutDead").CanTrigger(stats));
        Assert.False(factory.GetSpecificEvent("Cultists2").CanTrigger(stats));

        stats.PlayerCharacters[0].TakeDamage(99);
        stats.CultistsDefeated = 1;

        Assert.True(factory.GetSpecificEvent("GraveDigger").CanTrigger(stats));
        Assert.False(factory.GetSpecificEvent("NecromancerWithoutDead").CanTrigger(stats));
        Assert.True(factory.GetSpecificEvent("Cultists2").CanTrigger(stats));
    }

    [Fact]
    public void AnEventSuspendsAtAfterResumeAndResumesThere()
    {
        // Root's only option leads to fight, whose lone Done option runs its PostEffect and then
        // suspends the event; resuming continues at the AfterResume node, whose Effect runs when
        // it is shown.
        var after = new GameEvent.Node("after") { Effect = c => c.PlayerStats.Gold += 5 };
        var fight = new GameEvent.Node("fight") { PostEffect = c => c.StartBattle(), AfterResume = after };
        var evt = new GameEvent(new GameEvent.Node("root", new GameEvent.Option("Fight") { NextNode = fight }));
        var core = new Core();
        var ui = new EventScreen();

        evt.StartEvent(core, ui);
        ui.Picked(0);
        Assert.Equal("fight", ui.Text);
        Assert.Equal(new[] { "Done" }, ui.Labels);
        ui.Picked(0);

        // StartBattle comes before SuspendEvent, and the effect of after has not run yet, so gold
        // is still the starting 30.
        Assert.Equal(new[] { "StartBattle", "SuspendEvent" }, core.Calls);
        Assert.Equal(30, core.PlayerStats.Gold);
        evt.ResumeEvent();
        Assert.Equal("after", ui.Text);
        Assert.Equal(35, core.PlayerStats.Gold);
        ui.Picked(0);
        // Picking option 0 at after ends the event.
        Assert.Equal("EndEvent", core.Calls.Last());
    }

    [Fact]
    public void AnEventEndsBeforeThePostEffectOfItsLastNode()
    {
        // A node without options still takes a pick at index 0; the event ends first, and the last
        // node's PostEffect runs after EndEvent.
        var evt = new GameEvent(new GameEvent.Node("root") { PostEffect = c => c.GoToMainMenu() });
        var core = new Core();
        var ui = new EventScreen();

        evt.StartEvent(core, ui);
        ui.Picked(0);

        Assert.Equal(new[] { "EndEvent", "GoToMainMenu" }, core.Calls);
    }

    [Fact]
    public void AnOptionThatIsNotAvailableCannotBePicked()
    {
        var core = new Core();
        // With 5 gold the 20-gold rest is shown with an N/A prefix; picking it leaves the text and
        // the gold unchanged, while option 1 still works.
        core.PlayerStats.Gold = 5;
        var ui = new EventScreen();
        EventFactory.Instance.GetSpecificEvent("City4").StartEvent(core, ui);
        Assert.Equal("N/A: Rest [20 gold]", ui.Labels[0]);

        ui.Picked(0);
        Assert.Equal("A place to rest", ui.Text);
        Assert.Equal(5, core.PlayerStats.Gold);

        ui.Picked(1);
        Assert.Equal("Your loss.", ui.Text);
    }

    [Fact]
    public void PaidOptionsTakeTheGoldTheyNameAndGiveWhatTheySay()
    {
        var core = new Core();
        var ui = new EventScreen();
        var hero = core.PlayerStats.PlayerCharacters[0];
        core.PlayerStats.Gold = 40;

        // The first option of OldWoman1 costs 30 (40 to 10) and the second costs 5 (10 to 5).
        EventFactory.Instance.GetSpecificEvent("OldWoman1").StartEvent(core, ui);
        ui.Picked(0);
        Assert.Equal(10, core.PlayerStats.Gold);
        EventFactory.Instance.GetSpecificEvent("OldWoman1").StartEvent(core, ui);
        ui.Picked(1);
        Assert.Equal(5, core.PlayerStats.Gold);

        // GraveDigger's first option takes all 20 gold and leaves the hero one point under
        // MaxSanity after losing 2.
        hero.LoseSanity(2);
        core.PlayerStats.Gold = 20;
        EventFactory.Instance.GetSpecificEvent("GraveDigger").StartEvent(core, ui);
        ui.Picked(0);
        Assert.Equal(0, core.PlayerStats.Gold);
        Assert.Equal(hero.GetAttribute(MobAttribute.MaxSanity) - 1, hero.GetAttribute(MobAttribute.Sanity));
    }

    [Fact]
    public void GoldNeverGoesBelowZeroAndFlagsOverwrite()
    {
        var stats = new PlayerStats();
        // Taking 100 from the starting 30 stops at 0 instead of going negative.
        stats.Gold -= 100;
        Assert.Equal(0, stats.Gold);

        // An unset flag reads false, and a later SetFlag overwrites an earlier one with the same
        // name.
        Assert.False(stats.GetFlag("unknown"));
        stats.SetFlag("f", true);
        stats.SetFlag("f", false);
        Assert.False(stats.GetFlag("f"));
    }

    [Fact]
    public void RemoveDeadLeavesTheLiving()
    {
        var stats = new PlayerStats();
        var dead = stats.PlayerCharacters[1];
        // A hero killed by damage no longer counts for HasCharacter even before RemoveDead;
        // RemoveDead then drops it and keeps the others in their order.
        dead.TakeDamage(99);
        Assert.False(stats.HasCharacter(dead.Name));

        stats.RemoveDead();

        Assert.Equal(new[] { "Lua", "Couro" }, stats.PlayerCharacters.Select(h => h.Name));
    }
}
