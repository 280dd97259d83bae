/*
 * Builds the Act 1 story encounters as trees of GameEvent nodes and options and registers them
 * with the EventBuilder base inside AddEvents. Each node holds text and may hold a list of
 * options. An option can carry a Condition on the player's stats and a NextNode. Nodes run Effect
 * or PostEffect delegates against the ICore to change gold, health, sanity, buffs or flags, or to
 * start a battle. Every battle here starts from a PostEffect, and an AfterResume node, where
 * present, holds what follows the fight. Two encounters are added as recurring, four through
 * AddEvent and four under string keys through AddSpecificEvent.
 */
using UnityEngine;
using System;
using Assets.Scripts.Core;
using Assets.Scripts.Player;

namespace Assets.Scripts.Events
{
    /// <summary>
    /// Holds no state of its own; all its content lives in the node trees built by AddEvents and
    /// handed to the base helpers.
    /// </summary>
    public class Act1Events : EventBuilder
    {
        /// <summary>
        /// Passes Act.Act_1 to the base so that every event this builder adds is tied to the first
        /// act.
        /// </summary>
        public Act1Events () : base(Act.Act_1)
        { }

        /// <summary>
        /// Builds the node trees and passes each one to a base helper. The choice of helper
        /// (recurring, plain or keyed) is the only thing that separates the three groups below, and
        /// the trees themselves are built the same way.
        /// </summary>
        protected override void AddEvents ()
        {
            // First recurring encounter, with two outcomes. Charging leads to a three-zombie fight
            // followed by a gold reward, and passing by costs every hero sanity.
            AddRecurringEvent(new GameEvent.Node("In front of you, you see the unmistakable silhouette of three zombies, doing what zombies do to a helpless ex-peasant. You consider your options.", new[] {
                new GameEvent.Option("Charge!") {
                    // The battle is started by this node's PostEffect, and the +5 gold sits on the
                    // AfterResume node. The reward is therefore applied in the node that follows
                    // the fight, not while the fight is being set up.
                    NextNode = new GameEvent.Node("You do what adventurers do, and draw your weapons, charging the zombies. In all their undead awareness, they do not react until you are upon them.") {
                        PostEffect = delegate(Core.ICore c) {
                            // Each MakeZombie call is separate, so the battle gets three distinct
                            // mob objects rather than one zombie passed three times.
                            c.StartBattle(MobFactory.MakeZombie(), MobFactory.MakeZombie(), MobFactory.MakeZombie());
                        },
                        AfterResume = new GameEvent.Node("Well, that was a fun battle. The zombies had some pocket change, which you've nabbed. [+5 gold]") {
                            Effect = c => c.PlayerStats.Gold += 5
                        }
                    }
                },
                new GameEvent.Option("Keep moving, ignoring them") {
                    NextNode = new GameEvent.Node("You do what cowardly adventurers do, and keep on riding the comfy insides of your wagon. The next band of adventurers can handle those zombies. [-1 Sanity to all]") {
                        PostEffect = c => c.PlayerStats.ForAllHeroes(hero => hero.LoseSanity(1))
                    }
                }
            }));

            // Second recurring encounter, the toll stop. Paying is gated on gold, while breaking
            // through is always offered and costs health instead of gold.
            AddRecurringEvent(new GameEvent.Node("The guard ahead signals you to stop. The grey lion in her white tunic betrays her true role: a toll collector. This is a classic model wagon, and will be required to pay some hefty gold to go through.", new[] {
                new GameEvent.Option("Stop and pay [5 gold]") {
                    // The Condition checks the same 5 gold that the Effect below subtracts, so
                    // paying cannot take Gold below zero. For example, Gold 7 passes the check and
                    // becomes 2, while Gold 4 fails it and leaves only the break-through option.
                    Condition = p => p.Gold >= 5,
                    NextNode = new GameEvent.Node("Well, the law is the law. You are happy that the current situation of the world isn't bad enough that it turns you into a bandit, and you are grateful to the government for pretending to maintain the road with your toll money. [-5 gold, +1 sanity all]") {
                        Effect = core => {
                            // Gold is deducted before the sanity heal, but the two steps do not
                            // depend on each other.
                            core.PlayerStats.Gold -= 5;
                            // ForAllHeroes applies the lambda to each hero in turn, so every party
                            // member heals 1 sanity.
                            core.PlayerStats.ForAllHeroes(hero => hero.HealSanity(1));
                        }
                    }

                },
                new GameEvent.Option("Break through!") {
                    NextNode = new GameEvent.Node("Life is too short for paying taxes. You speed through, dodging the guard, who signals her colleagues to shoot at you. As much as you try to dodge them, one of the arrows hits you. [-5 HP on one character]") {
                        Effect = c => c.PlayerStats.RandomHero().TakeDamage(5)
                    }
                }
            }));

            // A one-off encounter added through AddEvent. Approaching starts a two-zombie fight,
            // and passing by costs 2 sanity, twice the cost of the recurring zombie encounter.
            AddEvent(new GameEvent.Node("As the temperature plunges, the mist turns into fog, and you proceed slowly through the night. As the fog starts to clean up, you see two figures hunched in the side of the road. You hail them, to no reply. You wonder if they're deaf, wounded, or simply unable to understand human language...", new[] {
                new GameEvent.Option("Approach them, they might be in need") {
                    // No AfterResume is set on this node, so nothing in this tree follows the
                    // battle.
                    NextNode = new GameEvent.Node("You approach them cautiously, repeating your attempts at hailing them. They don't seem to respond to your calls, but as you get closer it becomes clear that they are not wounded. You realize what's going on when it's too late, and the zombies rise to attack you.") {
                        PostEffect = c => c.StartBattle(MobFactory.MakeZombie(), MobFactory.MakeZombie())
                    }
                },
                new GameEvent.Option("Keep moving, ignoring them") {
                    NextNode = new GameEvent.Node("You wonder what horrors they might have faced, and what condition now afflicts them. You decide that it's best not to think very much about it, though the very thought has filled you with regret. [-2 Sanity to all]") {
                        PostEffect = c => c.PlayerStats.ForAllHeroes(hero => hero.LoseSanity(2))
                    }
                }
            }));

            // The only tree here that is two levels deep: the clever option leads to a node with
            // its own Continue option, and the payoff sits on the node after that.
            AddEvent(new GameEvent.Node("You think that there might be a trap ahead. This is both due to your years of experience, which have refined your observation skills to match that of a wild beast, and because the poorly concealed pit on the road ahead contains significant amounts of blood stains around it.", new[] {
                new GameEvent.Option("Try to be clever to catch the culprit") {
                    // This intermediate node has no Effect and no PostEffect, so reaching it
                    // changes no state. It only gives the player the Continue step.
                    NextNode = new GameEvent.Node("The trap is very poorly designed and amateurish, but you do notice a rope extending from it, presumably to notify the culprit of the capture of an incredibly stupid victim. You roll a large boulder into the trap, triggering it, and run for cover on the side of the road.", new [] {
                        new GameEvent.Option("Continue") {
                            // The Effect on this node is applied once the player has picked
                            // Continue.
                            NextNode = new GameEvent.Node("The plan works, and the incredibly unintelligent lowlife emerges, eagerness visible in his grey eyes. As he approaches the trap, the marginally more intelligent you attempts to grab him from behind, but he recoils like a trapped animal, stabbing you in the side, before you snap his neck. He leaves behind his spoils. [+40 gold] [-3 HP to one character]") {
                                Effect = c => {
                                    // RandomHero picks a single party member to take the 3 damage,
                                    // while the 40 gold on the next line goes to the shared purse.
                                    c.PlayerStats.RandomHero().TakeDamage(3);
                                    c.PlayerStats.Gold += 40;
                                }
                            }
                        }
                    })
                },
                new GameEvent.Option("Ignore the trap and leave") {
                    NextNode = new GameEvent.Node("You decide that nothing good would come out of that situation, and you proceed on your travels.")
                }
            }));

            // Keyed as OldWoman1. There are four choices: two gifts gated on gold, which also set
            // a flag, plus refusing and stealing, which are always available.
            AddSpecificEvent("OldWoman1", new GameEvent.Node("\"Please, spare some coins for a sick woman\", says the old, skinny old lady. Her eyes are grey, and her white hair contrasts with her black robe. She approached as you stopped for a short break, seemingly coming from nowhere.", new[] {
                new GameEvent.Option("Give her 30 coins") {
                    // This check matches the 30-coin gift, and the 5-coin option below checks its
                    // own 5 coins, so neither gift leaves Gold negative.
                    Condition = p => p.Gold >= 30,
                    NextNode = new GameEvent.Node("Her face can hardly contain her shock as you give her the incredibly generous gift. \"Your generosity shall not go unrewarded.\" As she says that, a great silver light envelops you, and you feel mighty. [+1 Damage to all]") {
                        Effect = c => {
                            // Subtracts exactly the 30 that the Condition checked, so the
                            // Condition alone guards this deduction.
                            c.PlayerStats.Gold -= 30;
                            // The lambda makes a new Buff for each hero, so no two heroes share a
                            // Buff object. Each gets +1 to the Damage attribute.
                            c.PlayerStats.ForAllHeroes(h => h.AddBuff(new Buff() { Attribute = MobAttribute.Damage, Value = 1 }));
                            // This flag is set by both gift options and by neither of the other
                            // two, so it records that some gift was given, not which one.
                            c.PlayerStats.SetFlag("OldWoman1:Helped", true);
                        }
                    }
                },
                new GameEvent.Option("Give her 5 coins") {
                    Condition = p => p.Gold >= 5,
                    NextNode = new GameEvent.Node("\"Thank you for your generosity. May your bodies and souls find good rest.\" You feel a great refreshment through your body, but as you turn to thank the woman, she is gone. [+1 Health/Sanity to all]") {
                        Effect = c => {
                            c.PlayerStats.Gold -= 5;
                            // Each hero gets both a 1-point sanity heal and a 1-point health heal,
                            // in that order.
                            c.PlayerStats.ForAllHeroes(h => { 
                                h.HealSanity(1);
                                h.Heal(1);
                            });
                            c.PlayerStats.SetFlag("OldWoman1:Helped", true);
                        }
                    }
                },
                new GameEvent.Option("Tell her to go away") {
                    NextNode = new GameEvent.Node("The woman is visibly upset by your discourtesy. Though she goes away quietly, your mind starts going to dark places, and you wonder if you've been cursed. [-1 Sanity to all]") {
                        Effect = c => c.PlayerStats.ForAllHeroes(h => h.LoseSanity(1))
                    }
                },
                new GameEvent.Option("Steal her coin bag") {
                    NextNode = new GameEvent.Node("Really? Have you not read like, ANY fairy tales, ever? Her fury rises like a storm surge as you grab her coin bag. Her scream is mighty and causes your ears to bleed and your heart to tremble. Your bones feel excruciating pain... you think that you can take it no more, and then she is gone. All that remains is her purse. [-3 Health/Sanity all, +12 Gold]") {
                        Effect = c => {
                            // Stealing carries no Condition and no flag. Every hero loses 3 sanity
                            // and takes 3 damage before the 12 gold is added.
                            c.PlayerStats.ForAllHeroes(h => {
                                h.LoseSanity(3);
                                h.TakeDamage(3);
                            });
                            // The gold is added after the penalties, in the same Effect.
                            c.PlayerStats.Gold += 12;
                        }
                    }
                }
            }));

            // One-off encounter with no battle in either branch. Investigating heals every hero 5
            // health, and ignoring costs every hero 1 sanity.
            AddEvent(new GameEvent.Node("The night gets darker and colder by the minute. From deep within the woods, you hear a very weak, high-pitched sound. It doesn't speak with words, but you know it's crying for help. Wait, could that be... the voice of a poor, harmless, lost child?!", new[] {
                new GameEvent.Option("Go investigate, of course!") {
                    // The lambda parameter is named p but receives each hero from ForAllHeroes, so
                    // Heal(5) is applied per hero.
                    NextNode = new GameEvent.Node("Not being a complete pessimistic pays off sometimes! It was, in fact, an innocent child. You bring him to his desperate parents, who reward you with some delicious (although a bit overdone for your taste) roasted duck. [+5 health to all]") {
                        Effect = core => core.PlayerStats.ForAllHeroes(p => p.Heal(5))
                    }
                },
                new GameEvent.Option("Nah... It's probably a demon in disguise or something.") {
                    NextNode = new GameEvent.Node("You've learned your lesson. Trust no one from this stupid, deceiving forest! You ignore the voice as it faints away in apparent never-ending despair. [-1 Sanity to all]") {
                        Effect = core => core.PlayerStats.ForAllHeroes(p => p.LoseSanity(1))
                    }
                }
            }));

            // One-off encounter. Helping starts a fight with a single werewolf, and running over
            // her leads to a text-only node.
            AddEvent(new GameEvent.Node("A very strange woman is laying on the middle of the road, just a few meters away from the wagon. Her gray, torn clothes dancing in the weak wind as if they were trying to tell you something.", new [] {
                new GameEvent.Option("Go help her!") {
                    // There is no AfterResume here, so the fight with the single MakeWerewolf mob
                    // ends this tree.
                    NextNode = new GameEvent.Node("As you approach the body, you notice she has a big, scary smile on her face. Her eyes blank, the bright light of the moon reflecting on her pointy teeth. Just when you're about to give her a proper burial, she suddenly comes back to life. Her teeth grow even bigger, there's now black, thick fur from her head down to her feet. It's a werewolf, you soon conclude.") {
                        PostEffect = c => c.StartBattle(MobFactory.MakeWerewolf())
                    }
                },
                new GameEvent.Option("Run over her.") {
                    NextNode = new GameEvent.Node("The wagon moves forward as you try to pretend you didn't see anything, when suddenly... there's actually nothing there anymore. The woman is gone! Leaving only a few torn pieces of cloth behind, and... some black fur?")
                }
            }));

            // Keyed as City1. Paying to rest is gated on gold, and sleeping in the wagon is always
            // offered.
            AddSpecificEvent("City1", new GameEvent.Node("Your travels lead you to Stygia, where you can finally rest from the low-level encounters you've had. Stumbling through the cold, dark alleys, you find a suitable inn, the Stone Bed, where you may spend the night - but you are surprised that the innkeeper does not offer discounts for heroes-to-be.", new[] {
                new GameEvent.Option("Rest [20 gold]") {
                    // The 20 checked here matches the 20 subtracted in the Effect, so a party with
                    // exactly 20 gold can rest and ends with 0.
                    Condition = p => p.Gold >= 20,
                    NextNode = new GameEvent.Node("The quasi-comfortable beds of this aptly-named inn welcome you, and despite lacking in comfort, the warm food and shelter refreshes you, and you feel ready to march onwards. [+3 health/sanity to all] [-20 gold]") {
                        Effect = c => {
                            c.PlayerStats.Gold -= 20;
                            // The amount healed comes from PlayerStats.Rest, not from this
                            // delegate, which only spends the gold and calls it.
                            c.PlayerStats.Rest(); 
                        }
                    }
                },
                 new GameEvent.Option("The wagon will be a perfectly adequate hotel room") {
                    NextNode = new GameEvent.Node("...or so you thought. The cold of the night got even colder as the night got night...er. You got some rest, but at the cost of bitter regret. [+1 health/-1 sanity to all]") {
                        Effect = c => c.PlayerStats.ForAllHeroes(p => { p.Heal(1); p.LoseSanity(1); })
                    }
                }


            }));

            // Keyed as Healer1. The first three options are gated on gold, and the last, which is
            // always offered, hands one random hero an accuracy buff.
            AddSpecificEvent("Healer1", new GameEvent.Node("A young girl, probably no older than 10, approaches you. Her black skin softly reflects the moonlight, and her eyes seem to sparkle with inner light. \"You are weary from your travels. I can provide divine help... for a cost.\". It's rare to see a Priestess of Ak'tul this far from their home.", new []{
                new GameEvent.Option("Ask for healing [10 gold]") {
                    // Gates the healing on the same 10 gold that is subtracted below.
                    Condition = p => p.Gold >= 10,
                    NextNode = new GameEvent.Node("She whispers enchantments in an ancient, unknown language. You instantly feel much better. [+3 health to all] [-10 gold]") {
                        Effect = c => {
                            // The 10 gold is taken once from the shared purse, while the 3-point
                            // heal is applied to every hero.
                            c.PlayerStats.Gold -= 10;
                            c.PlayerStats.ForAllHeroes(h => h.Heal(3));
                        }
                    }
                },
                new GameEvent.Option("Ask for a blessing healing [20 gold]") {
                    Condition = p => p.Gold >= 10,
                    NextNode = new GameEvent.Node("She whispers enchantments in an ancient, unknown language. You feel blessed with divine guidance. [+10% accuracy to all] [-10 gold]") {
                        Effect = c => {
                            c.PlayerStats.Gold -= 10;
                            // Buff.Value takes a float, so an accuracy buff of 0.1f and the damage
                            // buff of 1 in the OldWoman1 tree use the same Buff shape.
                            c.PlayerStats.ForAllHeroes(p => p.AddBuff(new Buff() { Attribute = MobAttribute.Accuracy, Value = 0.1f }));
                        }
                    }
                },
                new GameEvent.Option("Dismiss her services, but give her a donation [5 gold]") {
                    Condition = p => p.Gold >= 5,
                    NextNode = new GameEvent.Node("She seems surprised by your gesture. \"Never before have I encountered generosity like this. Please, accept this gift.\" She whispers enchantments in an ancient, unknown language. You feel irradiated with divine power. [+3 HP to all] [+10% accuracy to all] [-5 gold]") {
                        Effect = c => {
                            // The 5 subtracted here equals the 5 checked by this option's
                            // Condition.
                            c.PlayerStats.Gold -= 5;
                            c.PlayerStats.ForAllHeroes(p => {
                                // Each hero gets a fresh accuracy Buff before its 3-point heal, as
                                // in the blessing option but with health added.
                                p.AddBuff(new Buff() { Attribute = MobAttribute.Accuracy, Value = 0.1f });
                                p.Heal(3);
                            });
                        }
                    }
                },
                new GameEvent.Option("Dismiss her services") {
                    NextNode = new GameEvent.Node("\"I understand that you are fighting against the evil that rises against this land. Please, take this, it might be of help to you\", she says, as she hands you a charm. [+10% accuracy for one character]") {
                        Effect = c => c.PlayerStats.RandomHero().AddBuff(new Buff() { Attribute = MobAttribute.Accuracy, Value = 0.1f })
                    }
                }
            }));

            // Keyed as Boss1. It has a single Continue option, so this tree cannot be skipped once
            // the player has entered it.
            AddSpecificEvent("Boss1", new GameEvent.Node("After countless hours on the road leading from home to your destiny, you come upon the hill which marks the end of the road. From here on, the forces of evil rule unchallenged. Until now.", new [] {
                new GameEvent.Option("Continue") {
                    // The boss fight is three zombies plus one skeleton, and its AfterResume node
                    // is the one that follows that battle; it costs every hero 1 sanity.
                    NextNode = new GameEvent.Node("However, as you climb the hill, you feel a chilling presence surrounding you. \"Welcome, human.\", said the chilly, raspid voice of a skeletal warrior. His silver sword glimmered, and with an inhuman yell, they descended upon you.") {
                        PostEffect = c => c.StartBattle(MobFactory.MakeZombie(), MobFactory.MakeZombie(),
                                                         MobFactory.MakeZombie(), MobFactory.MakeSkeleton()),
                        AfterResume = new GameEvent.Node("Somehow, you seem to have survived the undead horde. Their bodies now lying broken upon the dead grass of the hill, you step upon the skull of the skeletal warrior, shattering it as you gaze towards the grey town beyond: the village of the damned itself. You'll have to cross it. [-1 Sanity to all]") {
                            Effect = c => c.PlayerStats.ForAllHeroes(hero => hero.LoseSanity(1))
                        }
                    }
                }
            }));

        }
    }
}
