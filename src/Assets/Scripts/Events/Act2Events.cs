/*
 * Defines the second act's encounters as branching dialogue trees and registers them with the
 * EventBuilder base, which receives Act.Act_2. Private delegate fields hold the reusable pieces:
 * Condition delegates read the player's stats to gate an option or a whole event, and NodeEffect
 * delegates change gold, health, sanity, buffs or the party, or start a battle, through the core
 * object. AddEvents builds each tree from nested Node and Option objects, attaches those delegates
 * to options and nodes, and registers each tree through AddEvent, AddRecurringEvent or
 * AddSpecificEvent. Some specific events then get a TriggerCondition on the returned object.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Player;
using System.Linq;

namespace Assets.Scripts.Events
{
    /// <summary>
    /// Every encounter of this act is described here; the fields below only exist to be attached to
    /// nodes and options built inside AddEvents.
    /// </summary>
    public class Act2Events : EventBuilder
    {
        /// <summary>
        /// The act is fixed here, so every event added by AddEvents is registered under Act.Act_2.
        /// </summary>
        public Act2Events() : base(Act.Act_2)
        { }

        /// <summary>
        /// These delegates are instance field initializers, and C# runs those before the base
        /// constructor call, so they are already assigned if the base constructor reaches
        /// AddEvents. This one gives every hero an Accuracy buff of -0.1, which the fountain text
        /// shows as -10%.
        /// </summary>
        private GameEvent.NodeEffect loseAccuracy = (core) =>
        {
            core.PlayerStats.ForAllHeroes((hero) =>
            {
                hero.AddBuff(new Buff
                {
                    Attribute = MobAttribute.Accuracy,
                    Value = -0.1f
                });
            });
        };

        /// <summary>
        /// The 20-gold threshold matches the 20 that payAndDigGraves subtracts, so a party holding
        /// exactly 20 passes and ends at 0 gold.
        /// </summary>
        private GameEvent.Condition doPayGravedigger = (p) =>
        {
            return p.Gold >= 20;
        };

        /// <summary>
        /// The same check gates both the grave digger and the necromancer variant that raises the
        /// party's dead. NecromancerWithoutDead uses the exact opposite test, Length == 0, so for
        /// any stats exactly one of the two necromancer conditions holds.
        /// </summary>
        private GameEvent.Condition hasDeadBodies = p =>
        {
            return p.DeadCharacters.Length > 0;
        };

        /// <summary>
        /// Costs each hero 1 sanity for choosing to ignore the hooded figures.
        /// </summary>
        private GameEvent.NodeEffect loseSanityOnArt = core =>
        {
            core.PlayerStats.ForAllHeroes(h => h.LoseSanity(1));
        };

        /// <summary>
        /// Shared by the refusal option of both inns, City2 and City3, matching their "+1 health/-1
        /// sanity to all" text.
        /// </summary>
        private GameEvent.NodeEffect loseSanityOnBadInn = core =>
        {
            core.PlayerStats.ForAllHeroes(p =>
            {
                // Heal runs before LoseSanity for each hero, so every hero gets both changes in
                // one pass of ForAllHeroes.
                p.Heal(1);
                p.LoseSanity(1);
            });
        };

        /// <summary>
        /// Deals 1 damage to every hero, which matches the "[-1 HP to all]" text.
        /// </summary>
        private GameEvent.NodeEffect loseHealthOnBuggerOff = core =>
        {
            core.PlayerStats.ForAllHeroes(p =>
            {
                p.TakeDamage(1);
            });
        };

        /// <summary>
        /// Turns the party's dead characters into enemies. With one dead character the battle has
        /// three mobs, that character plus two skeletons; with none it would still have the two
        /// skeletons.
        /// </summary>
        private GameEvent.NodeEffect necromancerBattle = core =>
        {
            // ToArray copies the combined sequence into a new array before RemoveDead runs, so the
            // enemy list keeps the dead characters whatever RemoveDead does to DeadCharacters.
            var mobs = core.PlayerStats.DeadCharacters.Concat(
                new Mob[] { MobFactory.MakeSkeleton(), MobFactory.MakeSkeleton() }).ToArray();
            // The dead are removed from the party only after they have been copied into the enemy
            // list; moving this line above the Concat could leave them out of the fight.
            core.PlayerStats.RemoveDead();

            // Runs as the PostEffect of the necromancer's final node.
            core.StartBattle(mobs);
        };

        /// <summary>
        /// Effect for accepting the grave digger. It removes the dead, takes the fee and gives +1
        /// sanity to all. Whether the party still has dead characters later decides which
        /// necromancer variant's trigger condition holds.
        /// </summary>
        private GameEvent.NodeEffect payAndDigGraves = core =>
        {
            core.PlayerStats.RemoveDead();
            // There is no gold check here; the Accept option carries doPayGravedigger as its
            // Condition, and that test uses the same 20.
            core.PlayerStats.Gold -= 20;
            core.PlayerStats.ForAllHeroes(p => p.HealSanity(1));
        };

        /// <summary>
        /// Pairs with payCondition10. For example, 14 gold passes the check and leaves 4, and every
        /// hero gains 1 sanity.
        /// </summary>
        private GameEvent.NodeEffect pay10ToHelp = core =>
        {
            core.PlayerStats.Gold -= 10;
            core.PlayerStats.ForAllHeroes(p => p.HealSanity(1));
        };

        /// <summary>
        /// Pairs with payCondition5. It gives the same +1 sanity as the 10-gold tip, so only the
        /// price differs between the two tips.
        /// </summary>
        private GameEvent.NodeEffect pay5ToHelp = (core) =>
        {
            core.PlayerStats.Gold -= 5;
            core.PlayerStats.ForAllHeroes(p => p.HealSanity(1));
        };

        /// <summary>
        /// Threshold for the generous tip. With 7 gold this fails while payCondition5 passes, so
        /// only the smaller tip's condition holds.
        /// </summary>
        private GameEvent.Condition payCondition10 = (p) =>
        {
            return p.Gold >= 10;
        };

        /// <summary>
        /// Threshold for the modest tip, matching the 5 that pay5ToHelp subtracts.
        /// </summary>
        private GameEvent.Condition payCondition5 = (p) =>
        {
            return p.Gold >= 5;
        };

        /// <summary>
        /// Matches the 18 gold that staySanityUpInn subtracts in City3.
        /// </summary>
        private GameEvent.Condition payToStay = (p) =>
        {
            return p.Gold >= 18;
        };

        /// <summary>
        /// Matches the 25 gold that staySanityUpHotel subtracts in City2.
        /// </summary>
        private GameEvent.Condition payToStayAtHotel = (p) =>
        {
            return p.Gold >= 25;
        };

        /// <summary>
        /// Effect for resting at the City2 inn: -25 gold, then +5 health and +3 sanity for each
        /// hero, then one extra buff.
        /// </summary>
        private GameEvent.NodeEffect staySanityUpHotel = core =>
        {
            core.PlayerStats.Gold -= 25;

            core.PlayerStats.ForAllHeroes(p =>
            {
                p.Heal(5);
                p.HealSanity(3);
            });

            // Only one hero, picked by RandomHero, gets a Cooldown buff with Value -1.
            core.PlayerStats.RandomHero().AddBuff(new Buff
            {
                Attribute = MobAttribute.Cooldown,
                Value = -1
            });
        };

        /// <summary>
        /// Effect for resting at the City3 inn: -18 gold, then +2 health and +2 sanity for each
        /// hero, then one extra buff.
        /// </summary>
        private GameEvent.NodeEffect staySanityUpInn = core =>
        {
            core.PlayerStats.Gold -= 18;

            core.PlayerStats.ForAllHeroes(p =>
            {
                p.Heal(2);
                p.HealSanity(2);
            });

            // One hero chosen by RandomHero gets a Range buff of +1, matching the "+1 range to one
            // character" text.
            core.PlayerStats.RandomHero().AddBuff(new Buff
            {
                Attribute = MobAttribute.Range,
                Value = 1
            });
        };

        /// <summary>
        /// The prize of the coin game, reached only through the Heads branch.
        /// </summary>
        private GameEvent.NodeEffect winCoinGame = core =>
        {
            core.PlayerStats.Gold += 20;
        };

        /// <summary>
        /// Taken when the coin-game offer is refused; this effect carries no gold condition of its
        /// own.
        /// </summary>
        private GameEvent.NodeEffect disapoint5gold = core =>
        {
            core.PlayerStats.Gold -= 5;
        };

        /// <summary>
        /// Adds the hero built by MobFactory.MakeRosa to the party; it is attached as the
        /// PostEffect of the last node of the OldWoman2 event.
        /// </summary>
        private GameEvent.NodeEffect rosa = (core) =>
        {
            core.PlayerStats.AddHero(MobFactory.MakeRosa());
        };

        /// <summary>
        /// Attached to the node reached by ignoring the fountain scene; it gives the +8 gold named
        /// in that node's text.
        /// </summary>
        private GameEvent.NodeEffect getpaid = core =>
        {
            core.PlayerStats.Gold += 8;
        };

        /// <summary>
        /// Builds every tree of the act. Each Node has text and zero or more Options; an Option
        /// leads to its NextNode, and may carry a Condition. A node carries its Effect or
        /// PostEffect delegate. Events go in through AddEvent, AddRecurringEvent or
        /// AddSpecificEvent; the specific ones use a string key, and some then get a
        /// TriggerCondition.
        /// </summary>
        protected override void AddEvents()
        {
            // A three-node chain of Continue options that ends with Rosa joining. Its
            // TriggerCondition reads the "OldWoman1:Helped" flag from the stats, so it depends on
            // an earlier act's outcome.
            AddSpecificEvent("OldWoman2", new GameEvent.Node(
                "And old lady approaches and demands you stop the wagon. She seems fragile, trusting the weight of her body with only a small wooden staff. You ask her who she is, "
                + "to which she replies, very serious: \"I am you from the future. There is no time to explain\". An awkward silence follows. The old lady bursts into laugh: \"Just kidding! "
                + "Time-bending is not my kind of gig. And you kids don't even look like you have a distant future, hah! Anyway, I'm Rosa, the town's witch.\"",
                new GameEvent.Option("Continue")
                {
                    NextNode = new GameEvent.Node(
                        "A witch!? You prepare to battle, but she quickly jumps onto the wagon and stops you with a loud, white beam that makes your whole body feel like cold stone. The witch explains: "
                        + "\"You really don't want to fight me, I can make you disappear with a snap of a dark magic loaded finger.\"",
                        new GameEvent.Option("Continue")
                        {
                            NextNode = new GameEvent.Node(
                                "With another beam, she gives you your movements back. \"I am here to help, silly! My sister told me how nice you were to her back at the dark forest.\" She opens a slightly " +
                                "bizarre, but still very kind smile. Rosa the witch has joined your party, I guess!")
                            {
                                PostEffect = rosa
                            }
                        }
            )
                }
            )).TriggerCondition = stats => stats.GetFlag("OldWoman1:Helped");

            // One-off fountain encounter. Intervening costs accuracy through loseAccuracy, and
            // walking away pays 8 gold.
            AddEvent(new GameEvent.Node(
                 "As you venture further within the village, you see a small commotion near a fountain. It's some adorable kids! And they're playing with the water. As you come closer, you notice they're something "
                 + "in the water. Or... someone...? Oh god. The kids are trying to drown one of their friends.",
                new GameEvent.Option("Stop them!")
                {
                    NextNode = new GameEvent.Node(
                        "You pull each of the kids by their clothes, finally giving some space to the one who was being, ehm, \"bullied\" doesn't even begin to define it. \"What did you do that for?\", the kid doesn't seem very grateful. She actually looks angry.",
                        new GameEvent.Option("Continue")
                        {
                            NextNode = new GameEvent.Node(
                                "You look around and realize people are disappointed at you. When you take another look at the girl, you notice she has... gills? She's definitely from one of those half-fish, half-human tribes. \"They weren't drowning me,"+
                                " I was showing off my amazing skills! Now beat it, will you?\"",
                                new GameEvent.Option("Continue")
                                {
                                    NextNode = new GameEvent.Node(
                                        "As she moves away, she seems to grasp a strange charm that was hanging from her neck. It gives you the chills, though you're sure that you're " +
                                        "just being paranoid. [-10% accuracy to all]")
                                    {
                                        Effect = loseAccuracy
                                    }
                                })
                        })
                },
                new GameEvent.Option("Nope!")
                {
                    NextNode = new GameEvent.Node(
                        "You know how kids are. Their parents are probably around and will intervene if things get out of control. Or not. You don't really care. Oh hey, here's some gold coins on the ground! [+8 gold]", 
                        new GameEvent.Option[]
                        {
                        })
                    {
                        // Heroes are only changed on the Stop branch; this branch changes gold
                        // alone.
                        Effect = getpaid
                    }
                }
            ));

            // Registered with AddRecurringEvent instead of AddEvent. Investigating leads to a
            // priest fight, while looking away costs sanity through loseSanityOnArt.
            AddRecurringEvent(new GameEvent.Node(
                "You see some hooded people drawing bizarre symbols on a house's wall, using charcoal. It looks extremely suspicious, but hey, the people from this town are indeed a bit strange.",
                new GameEvent.Option("Check what they're up to.")
                {
                    NextNode = new GameEvent.Node(
                        "They turn to you with an empty look on their faces. Their skin is white like ivory, their clothes have a very off-putting shade of gray. And they bear the sign of a cross, but... there's "+
                        "something wrong with it. \"We live for our lord and our lord lives through us\", they mumble. Who are they talking about? And why are they pointing knives at you?",
                        new GameEvent.Option[]{ })
                    {
                        // The node has an empty option array, and the battle against two priests
                        // is started from its PostEffect.
                        PostEffect = new GameEvent.NodeEffect(core =>
                        {
                            core.StartBattle(new Mob[]
                            {
                                MobFactory.MakePriest(),
                                MobFactory.MakePriest()
                            });
                        })
                    }
                },
                new GameEvent.Option("Pretend you never saw them.")
                {
                    NextNode = new GameEvent.Node(
                        "The art they're making is actually kind of nice if you keep an open mind. It's especially nice how the art seems to whisper into your head. [-1 Sanity to all]")
                    {
                        Effect = loseSanityOnArt
                    }
                }
            ));

            // Three options: two paid tips, each gated by its own gold condition, and an
            // unconditional refusal that deals 1 damage to each hero.
            AddRecurringEvent(new GameEvent.Node(
                "A large flock of homeless people surrounds your wagon. \"Please! Give us some help! Just any spare change... We need food\", they say.",
                new GameEvent.Option("Generously tip them [10 gold]")
                {
                    Condition = payCondition10,
                    NextNode = new GameEvent.Node(
                        "You give them a generous donation, which fills their eyes with happiness. They then leave without giving you any sort of supernatural boost. What did you expect? [+1 sanity to all]")
                    {
                        Effect = pay10ToHelp
                    }
                },
                new GameEvent.Option("Tip them [5 gold]")
                {
                    Condition = payCondition5,
                    NextNode = new GameEvent.Node(
                        "You give them a modest donation, for which they thank you, before leaving to beg to the next adventurer. [+1 sanity to all]")
                    {
                        Effect = pay5ToHelp
                    }
                },
                new GameEvent.Option("Tell them to bugger off")
                {
                    NextNode = new GameEvent.Node(
                        "They don't take the dismissal very well, and start surrounding and punching the wagon. After some attrition, you manage to send them off, amidst a wave " +
                        "of insults coming from them, but not without taking some bruises yourself. [-1 HP to all]")
                    {
                        Effect = loseHealthOnBuggerOff
                    }
                }
            ));

            // A single coin toss in three branches. Each choice shows the same landing text, with
            // the coin resting on Ribs.
            AddEvent(new GameEvent.Node(
                "A very weird man throws himself in front of the wagon and you are forced to stop. \"Want to play a gaaaame?\", he asks in an annoying, high-pitched voice.",
                new GameEvent.Option("Uh... sure.")
                {
                    NextNode = new GameEvent.Node(
                        "What harm could a game do? The man is very happy that you said yes. He starts explaining the rules, warning you that it's still just a prototype. " +
                        "He asks you to choose one side of a coin:",
                        new GameEvent.Option[]
                        {
                            new GameEvent.Option("Heads")
                            {
                                // Only this branch's follow-up node carries winCoinGame, so
                                // choosing Heads is the only way to get the 20 gold. Ribs, though
                                // it matches the landing text, ends like Tails, with nothing
                                // gained.
                                NextNode = new GameEvent.Node(
                                    "He laughs and tosses the coin upwards, making it spin several times. You wait with patience. When the coin lands, it spins around itself for a while, finally "+
                                    "resting with the Ribs side faced up, which is the the side between Heads and Tails. These coins are quite thicker than the normal ones.",
                                    new GameEvent.Option("Continue")
                                    {
                                        NextNode = new GameEvent.Node(
                                            "The euphoric man starts jumping and laughing in a maniacal manner! \"You have won, YOU HAVE WON!\", he screams, trying to grab you for " +
                                            "a hug as you discretely take a few steps back. \"My game works! Did you have fun?\", he asks. You nod without thinking what could be the consequences " +
                                            "of not agreeing with him. \"Here's your prize!\" [+20 gold]")
                                        {
                                            Effect = winCoinGame
                                        }
                                    })
                            },
                            new GameEvent.Option("Tails")
                            {
                                NextNode = new GameEvent.Node(
                                    "He laughs and tosses the coin upwards, making it spin several times. You wait with patience. When the coin lands, it spins around itself for a while, finally "+
                                    "resting with the Ribs side faced up, which is the the side between Heads and Tails. These coins are quite thicker than the normal ones.",
                                    new GameEvent.Option("Continue")
                                    {
                                        NextNode = new GameEvent.Node(
                                            "\"Oh...\", he sighs. \"I still have to adjust the rules a little bit. I'm so sorry that you didn't have fun with my game.\" "+
                                            "He slowly walks away, dragging his feet.")
                                    })
                            },
                            new GameEvent.Option("Ribs")
                            {
                                NextNode = new GameEvent.Node(
                                    "He laughs and tosses the coin upwards, making it spin several times. You wait with patience. When the coin lands, it spins around itself for a while, finally "+
                                    "resting with the Ribs side faced up, which is the the side between Heads and Tails. These coins are quite thicker than the normal ones.",
                                    new GameEvent.Option("Continue")
                                    {
                                        NextNode = new GameEvent.Node(
                                            "\"Oh...\", he sighs. \"I still have to adjust the rules a little bit. I'm so sorry that you didn't have fun with my game.\" "+
                                            "He slowly walks away, dragging his feet.")
                                    })
                            }
                        })
                },
                new GameEvent.Option("No, thanks!")
                {
                    NextNode = new GameEvent.Node(
                        "More like \"lame\", amirite. You move forward, ignoring him. He looks at you with a very disappointed face, that soon becomes a very suspicious expression. "+
                        "You ignore that as well. After a while, you notice some of your money is gone. [-5 gold]")
                    {
                        Effect = disapoint5gold
                    }
                }
            ));

            // Offered only while hasDeadBodies holds. Accepting needs 20 gold and runs
            // payAndDigGraves; refusing has no effect.
            AddSpecificEvent("GraveDigger", new GameEvent.Node(
                "\"Bring out yer dead\", says the handsome, muscular young man dressed in grey scraps. He's holding a silver shovel over his shoulder. \"I'll give a proper funeral to any of your dead companions, if you'd like\"... "+
                "For a small fee, of course.\", he says, winking.",
                new GameEvent.Option("Accept [20 gold]")
                {
                    Condition = doPayGravedigger,
                    NextNode = new GameEvent.Node(
                        "\"Blimey!\", you exclaim, \"I hadn't even noticed that we were carrying their dead bodies with us all along. Please, do give them a resting place. The young man is happy to oblige. [+1 sanity to all]")
                    {
                        Effect = payAndDigGraves
                    }
                },
                new GameEvent.Option("Refuse")
                {
                    NextNode = new GameEvent.Node(
                        "Deciding that 20 gold is an outrageous amount to dig a hole in the ground, and that the bodies aren't really bothering you (you hadn't even realized you still had them " +
                        "with you), you decide to decline and go onward. What's the worst that could happen, a Necromancer?")
                }
            ))
            .TriggerCondition = hasDeadBodies;

            // Selected through hasDeadBodies. Its final node's PostEffect runs necromancerBattle,
            // which fights the party's own dead plus two skeletons.
            AddSpecificEvent("NecromancerWithDead", new GameEvent.Node(
                "Well damn. The good news is that you've successfully crossed the village, and the entrance to the castle lies just ahead. The bad news is that a tall, slender woman wearing black "+
                "robes stands between you and it. The dead rise restless around her. A Necromancer.",
                new GameEvent.Option("Continue")
                {
                    NextNode = new GameEvent.Node(
                        "She lifts her finger towards your wagon, and the voices of those who had deceased can be heard again. As they stand again, you think \"20 gold, eh\", as you are surrounded by the dead, as the necromancer flees.")
                    {
                        PostEffect = necromancerBattle
                    }
                }
            ))
            .TriggerCondition = hasDeadBodies;

            // Triggers only when DeadCharacters is empty, the complement of the previous event's
            // condition. Here the fight is always just two skeletons.
            AddSpecificEvent("NecromancerWithoutDead", new GameEvent.Node(
                "Well damn. The good news is that you've successfully crossed the village, and the entrance to the castle lies just ahead. The bad news is that a tall, slender woman wearing black robes "+
                "stands between you and it. The dead rise restless around her. A Necromancer.",
                new GameEvent.Option("Continue")
                {
                    NextNode = new GameEvent.Node(
                        "She raises her finger towards your wagon, and then... Nothing. She seems disappointed, and commands her minions to attack you, and she flees from the battle.")
                    {
                        PostEffect = new GameEvent.NodeEffect(core =>
                        {
                            core.StartBattle(new Mob[] {
                                MobFactory.MakeSkeleton(),
                                MobFactory.MakeSkeleton()
                                });
                        })
                    }
                }
            ))
            .TriggerCondition = p => p.DeadCharacters.Length == 0;

            // The costlier of the two city inns: resting needs 25 gold through payToStayAtHotel,
            // and refusing runs the shared loseSanityOnBadInn effect.
            AddSpecificEvent("City2", new GameEvent.Node(
                "You stop in front of a big inn, wondering if you should sleep there for the night or not. It seems expensive, but you're so tired that maybe it would be worth it. It also has "+
                "several guests from all over the continent, and one of them looks at you with admiration in his eyes.",
                new GameEvent.Option("Rest [25 gold]")
                {
                    Condition = payToStayAtHotel,
                    NextNode = new GameEvent.Node(
                        "You have dinner with the other guests of the inn. The one who was looking at you before is a huge fan of your latest accomplishments, and gives you a tiny amulet to bring you luck. After that, you all go to sleep. Wow, this is what I call a comfy bed! [+5 health/+3 sanity to all, +1 speed to one character] [-25 gold]")
                    {
                        Effect = staySanityUpHotel
                    }
                },
                new GameEvent.Option("Stick with the old pillows inside the wagon")
                {
                    NextNode = new GameEvent.Node(
                        "They seem like a bunch of snobs anyway. [+1 health/-1 sanity to all]")
                    {
                        Effect = loseSanityOnBadInn
                    }
                }
            ));

            // Same structure as City2, at 18 gold, with a Range buff in place of the Cooldown
            // buff, and the same shared refusal effect.
            AddSpecificEvent("City3", new GameEvent.Node(
                "You come across a big lady with a smile on her face. \"Want to rest in my inn?\", she asks. You are so tired, you certainly consider it. But when you take a second look at the " +
                "place, you start suspecting it won't be much better than the old pillows inside your wagon. The lady seems so nice, though.",
                new GameEvent.Option("Rest [18 gold]")
                {
                    Condition = payToStay,
                    NextNode = new GameEvent.Node(
                        "The sweet lady prepares you some soup and talks with you for a while. She thanks you for being after the big evil that has been tormenting her town and friends, and gives you a "+
                        "golden magnifier that has been in her family for decades. [+2 health/sanity to all, +1 range to one character] [-18 gold]")
                    {
                        Effect = staySanityUpInn
                    }
                },
                new GameEvent.Option("Nah, we're fine")
                {
                    NextNode = new GameEvent.Node(
                        "It's better to not take any chances with suspicious places. [+1 health/-1 sanity to all]")
                    {
                        Effect = loseSanityOnBadInn
                    }
                }
            ));
        }
    }
}
