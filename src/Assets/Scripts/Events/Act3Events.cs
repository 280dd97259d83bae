/*
 * Builds the act 3 event set: one recurring statue encounter, plus named events for three cultist
 * fights, a paid rest stop, Dracula and two necromancer endings. Each event is a tree of GameEvent
 * nodes. A node's Effect runs when the node is shown, and its PostEffect runs when the event is
 * closed from that node. The cultist and necromancer events share PlayerStats.CultistsDefeated:
 * each fight choice adds one, and the later events' TriggerConditions test that count. Which of
 * them can trigger therefore depends on earlier choices, in the order RoadMap starts them by name.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Player;
using System;
using System.Linq;

namespace Assets.Scripts.Events
{
    /// <summary>
    /// Registers its events under Act.Act_3, because EventBuilder.Run opens the factory's setup for
    /// that act before it calls AddEvents.
    /// </summary>
    public class Act3Events : EventBuilder
    {
        public Act3Events() : base(Act.Act_3)
        {
        }

        /// <summary>
        /// Each Add call hands a node tree to the factory; where a TriggerCondition is needed, it
        /// is set on the returned GameEvent after registration.
        /// </summary>
        protected override void AddEvents()
        {
            // None of the three options sets a Condition, so all of them can be picked. Each
            // outcome node has no options, so its text appears after the damage, sanity loss or
            // cooldown buff is already applied, and Done closes the event.
            AddRecurringEvent(new GameEvent.Node("An ornate statue, rooted to the ground by a massive pedestal, fills the room with a " +
                    "dark aura. \"Halt!\", it commands. You feel strangely compelled to obey, despite suspecting that you could outrun it. " +
                    "Passage requires a sacrifice.",
				new GameEvent.Option("Sacrifice the Body")
				{
					NextNode = new GameEvent.Node("A great eviscerating pain runs through your body, as the statue seems to " +
							"take perverse enjoyment out of the situation. [-3 HP to random hero]")
					{
						Effect = c => c.PlayerStats.RandomHero().TakeDamage(3)
					}
				},
				new GameEvent.Option("Sacrifice the Mind")
				{
					NextNode = new GameEvent.Node("Your mind seems to be on fire, while you are tormented by dreadful visions of " +
							"worlds beyond this realm of reality. The visions eventually go, but they take some of your will with them. [-3 Sanity to random hero]")
					{
						Effect = c => c.PlayerStats.RandomHero().LoseSanity(3)
					}
				},
				new GameEvent.Option("Sacrifi- RUN!!")
				{
					NextNode = new GameEvent.Node("You turn to flee, but the commanding voice of the statue rings loudly: " +
							"\"Fools! You shall be cursed for your disrespect!\". As the words stop reverberating, you feel your legs " +
							"losing strength, and your whole body responding slowly. [+1s cooldown to all]")
					{
						Effect = c => c.PlayerStats.ForAllHeroes(h => h.AddBuff(new Buff()
						{
							Attribute = MobAttribute.Cooldown,
							Value = 1.0f
						}))
					}
				}
			));

            // Choosing to fight raises CultistsDefeated in the Effect, as soon as the node opens
            // and before any battle exists. The battle only starts from PostEffect when Done
            // closes the event. The counter therefore counts fights chosen, and leaving keeps it
            // unchanged, which keeps Cultists2 and Cultists3 from triggering.
            AddSpecificEvent("Cultists1", new GameEvent.Node("Cultists are here.",
                new GameEvent.Option("Fight them!")
                {
                    NextNode = new GameEvent.Node("Well then, it's on.")
                    {
                        Effect = c => c.PlayerStats.CultistsDefeated++,
                        PostEffect = c => c.StartBattle(new Mob[] { MobFactory.MakeCultist(), MobFactory.MakeCultist() })
                    }
                },
                new GameEvent.Option("Leave them be.")
                {
                    NextNode = new GameEvent.Node("Meh. You go away.")
                }
            ));

            // Can trigger only with a count of exactly 1, so only after Cultists1 was fought;
            // fighting here raises the count to 2.
            AddSpecificEvent("Cultists2", new GameEvent.Node("More cultists are here.",
                new GameEvent.Option("Fight them!")
                {
                    NextNode = new GameEvent.Node("Well then, it's on.")
                    {
                        Effect = c => c.PlayerStats.CultistsDefeated++,
                        PostEffect = c => c.StartBattle(new Mob[] { MobFactory.MakeCultist(), MobFactory.MakeCultist() })
                    }
                },
                new GameEvent.Option("Leave them be.")
                {
                    NextNode = new GameEvent.Node("Meh. You go away.")
                }
            )).TriggerCondition = stats => stats.CultistsDefeated == 1;

            // Needs a count of 2, so only a party that fought both earlier groups gets here;
            // fighting makes it 3, the value that the Necromancer2 events and TrueFinale test.
            AddSpecificEvent("Cultists3", new GameEvent.Node("Even more cultists are here.",
                new GameEvent.Option("Fight them!")
                {
                    NextNode = new GameEvent.Node("Well then, it's on.")
                    {
                        Effect = c => c.PlayerStats.CultistsDefeated++,
                        PostEffect = c => c.StartBattle(new Mob[] { MobFactory.MakeCultist(), MobFactory.MakeCultist() })
                    }
                },
                new GameEvent.Option("Leave them be.")
                {
                    NextNode = new GameEvent.Node("Meh. You go away.")
                }
            )).TriggerCondition = stats => stats.CultistsDefeated == 2;

            // Below 20 gold the Condition marks the label "N/A: " and the option can't be picked.
            AddSpecificEvent("City4", new GameEvent.Node("A place to rest",
                new GameEvent.Option("Rest [20 gold]")
                {
                    Condition = p => p.Gold >= 20,
                    NextNode = new GameEvent.Node("You rest.")
                    {
                        Effect = c =>
                        {
                            // Gold is taken before resting.
                            c.PlayerStats.Gold -= 20;
                            // With exactly 20 gold the party rests and is left with 0.
                            // OnEventOption checks the Condition again, so this Effect is never
                            // reached below 20.
                            c.PlayerStats.Rest();
                        }
                    }
                },
                new GameEvent.Option("Don't rest")
                {
                    NextNode = new GameEvent.Node("Your loss.")
                }
            ));

            // There is no TriggerCondition, so CanTrigger is always true. The second node has no
            // options, so its Done ends the event, and only then does PostEffect start the fight
            // against a single Dracula.
            AddSpecificEvent("Dracula", new GameEvent.Node("Finally, as you step through the castle, you reach your objective. Dracula. " + 
                       "The source of all evil in the land, and your ultimate goal in your mission given by the Queen. " + 
                       "\"This is the land of men, Dracula. Begone!\", you yell, attempting to sound cool.",

				new GameEvent.Option("Continue")
				{
					NextNode = new GameEvent.Node("\"What is a man?\", the vampire lord asks, speaking as if reading a script for the first time. " +
												  "\"A miserable little pile of clichés and old references. You shall join the pile of corpses from the previous heroes.\" " + 
					                              "He motions to the side, nonchalantly, to the pile of corpses from the previous heroes.")
                    {
                        PostEffect = c => c.StartBattle(new Mob[]
                        {
                            MobFactory.MakeDracula()
                        })
					}
				}
			));

			// The two Necromancer2 events differ only in the dead count: 3 cultist fights with an
			// empty DeadCharacters match this one, and a non-empty list matches the next. Below 3
			// fights, neither can trigger.
			AddSpecificEvent("Necromancer2WithoutDead", new GameEvent.Node("Something seems off. Dracula lies defeated, yet evil lingers. " + 
                       		   "Suddenly, a nearby statue cracks, and a woman emerges from within. Tall, pale, beautiful, wearing black robes - " +
				               "there's no mistake, it's the necromancer from before. " +
							   "\"Curse those cultists! They should be hiding my presence!\", she shouts.",
				new GameEvent.Option("\"About those cultists...\"")
				{
					NextNode = new GameEvent.Node("\"You have what!?\", she yells, incredulous. Yes, so I am behind bringing Dracula back. " +
												  "But fair enough. You have cornered me. It's time for one last entertaining battle...")
					{
                        PostEffect = c => c.StartBattle(new Mob[]
                        {
                            MobFactory.MakeSkeleton(),
                            MobFactory.MakeNecromancer()
                        })
					}
				}
			)).TriggerCondition = stats => stats.CultistsDefeated == 3 && stats.DeadCharacters.Length == 0;

			AddSpecificEvent("Necromancer2WithDead", new GameEvent.Node("Something seems off. Dracula lies defeated, yet evil lingers. " +
				           "Suddenly, a nearby statue cracks, and a woman emerges from within. Tall, pale, beautiful, wearing black robes - " +
				           "there's no mistake, it's the necromancer from before. " +
				           "\"Curse those cultists! They should be hiding my presence!\", she shouts.",
				new GameEvent.Option("\"About those cultists...\"")
				{
					NextNode = new GameEvent.Node("\"You have what!?\", she yells, incredulous. \"Yes, so I am behind bringing Dracula back. " +
						                          "But fair enough. You have cornered me. It's time for one last entertaining battle... But first...\" " +
                                                  "She points her fingers at your fallen comrades, and they rise back to life... though they're not quite the same.")
					{
						PostEffect = c =>
					    {
						    // ToArray runs the lazy Concat now, so the mob list is fixed before
						    // RemoveDead runs. With two dead heroes the battle has four mobs: the
						    // two risen heroes first, then the skeleton and the necromancer.
						    var mobs = c.PlayerStats.DeadCharacters.Concat(new Mob[]
                            {
                                MobFactory.MakeSkeleton(),
                                MobFactory.MakeNecromancer()
					        }).ToArray();

						    c.PlayerStats.RemoveDead();
						    c.StartBattle(mobs);
					    }
					}
				}
			)).TriggerCondition = stats => stats.CultistsDefeated == 3 && stats.DeadCharacters.Length > 0;
		}
    }
}
