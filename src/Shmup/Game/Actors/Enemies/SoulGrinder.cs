/*
 * Runs a multi-part boss fight: the boss owns its walls, blast, big head, two hands, five mortars
 * and layered body sprites as children, and each Step advances a state machine keyed on m_mode.
 * Initialise resets everything and starts Entering, where the boss rises to a fixed height, pauses
 * in None, then switches to m_next_mode. Health thresholds of 1500, 1000, 500 and 0 move it
 * through Hands1, Head1, Hands2, Head2 and Dying, with a Leaving dive that fires mortars and
 * re-enters between phases. SetMode runs LeaveMode for the old mode before setting up the new one,
 * and the single m_wait countdown is shared by every mode. Dying sinks the boss while it flashes
 * and explodes, then Complete saves progress and loads the level select menu.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

using Engine;
using Engine.Lists;
using Engine.Objects;
using Engine.Utilities;
using Engine.Graphics;
using Shmup.Game;
using Shmup.Game.States;
#endregion

namespace Shmup.Game.Actors.Enemies
{
    /// <summary>
    /// Boss enemy whose visible pieces are separate child objects; this class positions them each
    /// step and sequences their behaviour, and stays disabled from construction until Initialise
    /// runs.
    /// </summary>
    class SoulGrinder : Enemy
    {
        /// <summary>
        /// Phases of the fight; None is a short pause that hands over to m_next_mode, and Leaving
        /// then Entering form the dive between attack phases.
        /// </summary>
        public enum SGMode
        {
            None,
            Entering,
            Leaving,
            Hands1,
            Head1,
            Hands2,
            Head2,
            Dying
        }

        /// <summary>
        /// Counts steps spent in Dying and is passed to DoFlash and the hands' ToggleFlash, so it
        /// sets the flash rhythm; SetMode(Dying) zeroes it.
        /// </summary>
        protected double m_death_ticks;

        /* Boss Pieces */

        protected SGHead m_big_head;
        /// <summary>
        /// Index 1 opens each hand sequence in Step and index 0 follows it, so swapping the indices
        /// changes the attack order.
        /// </summary>
        protected SGHand[] m_hands;
        protected SGBlast m_blast;
        /// <summary>
        /// FireMortars initialises three, four or five of these depending on m_mortar_count;
        /// Initialise disables all of them.
        /// </summary>
        protected SGMortar[] m_mortars;

        /* Misc Boss Stuff */

        protected SGMode m_mode; // What the boss is currently doing
        /// <summary>
        /// Assigned right after SetMode(Leaving), because the Leaving, Entering, None chain only
        /// reads it when None's countdown runs out.
        /// </summary>
        protected SGMode m_next_mode; // What the boss will do once he's finished with this
        /// <summary>
        /// Placed at Initialise 45 to the left of the camera and 875 to the right of it, both at Y
        /// -80.
        /// </summary>
        protected Wall[] m_walls;

        /* The Big Guy */

        protected GameObject m_body;
        protected GameObject m_back;
        protected GameObject m_shoulders;
        protected GameObject m_head;
        /// <summary>
        /// Ruins backdrop that scrolls with the camera during Entering and drops 2.5 per step once
        /// the wait ends; Leaving disables it, which makes every later Entering use the faster,
        /// longer-wait branch.
        /// </summary>
        protected GameObject m_house;

        protected int m_head_step;
        /// <summary>
        /// Target Y for the current move: 280 when rising in Entering and 1000 when sinking in
        /// Leaving; reaching it ends the move.
        /// </summary>
        protected float m_destination;
        /// <summary>
        /// Countdown shared by every mode; most checks use the value before the decrement, so a
        /// reload to N fires N steps later and one extra step passes before a reload.
        /// </summary>
        protected int m_wait;
        /// <summary>
        /// Counts GrowBody calls; nothing happens for the first 16, the small head shrinks for the
        /// next 8, and after that the big head attack and the zoom run.
        /// </summary>
        protected int m_grow_timer;
        /// <summary>
        /// Steps the boss spends tracking the player before each grow: 150 in Head1 and 152 in
        /// Head2, where the blast takes half of that, 76.
        /// </summary>
        protected int m_track_time;
        /// <summary>
        /// Shared by two counters: the scripted hand sequence in Hands2, and GrowBody's short,
        /// short, long big head pattern in the Head modes; SetMode resets it for both.
        /// </summary>
        protected int m_attack_step;
        /// <summary>
        /// Lets Head2 fire the mouth blast only once per tracking cycle; it is cleared when the big
        /// head finishes.
        /// </summary>
        protected int m_attack_step_2;
        /// <summary>
        /// Selects the FireMortars pattern and rises after each dive; above 2 no case matches, so
        /// no mortar is initialised, though the sound still plays.
        /// </summary>
        protected int m_mortar_count;

        /* Misc Boss Stuff */

        protected bool m_play_intro;

        /// <summary>
        /// Target for TrackPlayer and the mouth blast, fetched in Initialise.
        /// </summary>
        protected Player m_player_ref;

        /// <summary>
        /// Phase thresholds derive from it with integer maths: 2000 / 4 = 500, so Hands1 ends at
        /// 1500, Head1 at 1000, Hands2 at 500 and Head2 at 0.
        /// </summary>
        protected static int sm_max_health = 2000;

        /// <summary>
        /// Arrays To Determine Positions Of The Pieces In Animation
        /// </summary>

        protected static float[] sm_body_animation = { 0, 0, 0, 0, 2, 4, 6, 6, 6, 6, 4, 2 };
        /// <summary>
        /// Each table has 12 entries indexed by the part's CurrentFrame, so these sprites must have
        /// no more than 12 frames; values are pixels lifted at scale 1 and are multiplied by the
        /// part's scale in UpdateBody.
        /// </summary>
        protected static float[] sm_back_animation = { 0, 0, 0, 0, 4, 13, 20, 20, 20, 20, 12, 3 };
        protected static float[] sm_shoulders_animation = { 0, 0, 0, 0, 3, 11, 16, 16, 16, 16, 7, 3 };
        protected static float[] sm_head_animation = { 0, 0, 0, 0, 2, 6, 9, 9, 9, 9, 6, 2 };

        /* Music */

        protected Song m_bmg_intro;
        protected Song m_bmg_soulgrinder;

        /* Effects */

        protected SoundEffect m_big_roar;
        protected SoundEffect m_chomp;
        protected SoundEffect m_swipe_roar;
        protected SoundEffect m_mortar_blast;
        protected SoundEffect m_mouth_blast;
        protected SoundEffect m_explosion;
        protected bool m_playing_video;

        /// <summary>
        /// Builds every child piece once; Initialise resets their state each time the boss starts.
        /// </summary>
        public SoulGrinder(string Parameters) : base(Parameters)
        {
            // Our Walls

            m_walls = new Wall[2];
            m_walls[0] = new Wall("obj_Wall_1");
            m_walls[1] = new Wall("obj_Wall_2");

            // Children are added in a fixed order: walls, blast, big head, hands, mortars, then
            // the body parts.
            m_children.Add(m_walls[0]);
            m_children.Add(m_walls[1]);

            // Enemy Stuff

            m_type = "SoulGrinder";
            m_weight = 0;

            // Our Blast

            m_blast = new SGBlast(this);
            // Stays off until Head2 calls Initialise on it.
            m_blast.Enabled = false;

            m_children.Add(m_blast);

            // Our Big Head

            m_big_head = new SGHead(this);

            m_children.Add(m_big_head);

            // Our Hands

            m_hands = new SGHand[2];
            m_hands[0] = new SGHand(this, SGHand.Hands.Hand1);
            m_hands[1] = new SGHand(this, SGHand.Hands.Hand2);

            m_children.Add(m_hands[0]);
            m_children.Add(m_hands[1]);

            // Our Mortars

            m_mortars = new SGMortar[5];
            m_mortars[0] = new SGMortar();
            m_mortars[1] = new SGMortar();
            m_mortars[2] = new SGMortar();
            m_mortars[3] = new SGMortar();
            m_mortars[4] = new SGMortar();

            m_children.Add(m_mortars[0]);
            m_children.Add(m_mortars[1]);
            m_children.Add(m_mortars[2]);
            m_children.Add(m_mortars[3]);
            m_children.Add(m_mortars[4]);

            // Body Part

            m_shoulders = new GameObject("obj_SoulGrinder_Shoulders");
            // Draw layers run from -8 for the shoulders to -4 for the house, which stacks the
            // house over the head, back, body and shoulders.
            m_shoulders.CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.Repeat;
            m_shoulders.CurrentAnimation.Positioning = Engine.Graphics.Animation.AnimationPositioning.Center;
            m_shoulders.CurrentAnimation.SetSprite(SpriteManager.Get("spr_soulgrinder_shoulder"));
            m_shoulders.CurrentAnimation.Layer = -8;

            m_body = new GameObject("obj_SoulGrinder_Body");
            m_body.CurrentAnimation.Positioning = Engine.Graphics.Animation.AnimationPositioning.Center;
            m_body.CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.Repeat;
            m_body.CurrentAnimation.SetSprite(SpriteManager.Get("spr_soulgrinder_body"));
            m_body.CurrentAnimation.Layer = -7;

            m_back = new GameObject("obj_SoulGrinder_Back");
            m_back.CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.Repeat;
            m_back.CurrentAnimation.Positioning = Engine.Graphics.Animation.AnimationPositioning.Center;
            m_back.CurrentAnimation.SetSprite(SpriteManager.Get("spr_soulgrinder_back"));
            m_back.CurrentAnimation.Layer = -6;

            m_head = new GameObject("obj_SoulGrinder_Head");
            // The head plays once and stops, so each Roar is one mouth animation, and Step ends
            // the screen shake when it stops.
            m_head.CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.None;
            m_head.CurrentAnimation.Positioning = Engine.Graphics.Animation.AnimationPositioning.Center;
            m_head.CurrentAnimation.SetSprite(SpriteManager.Get("spr_soulgrinder_head"));
            m_head.CurrentAnimation.Layer = -5;
            m_head.CurrentAnimation.Stop();

            m_house = new GameObject("obj_SoulGrinder_House");
            m_house.CurrentAnimation.SetSprite(SpriteManager.Get("spr_bg_ruins"));
            m_house.CurrentAnimation.Layer = -4;

            m_children.Add(m_body);
            m_children.Add(m_back);
            m_children.Add(m_shoulders);
            m_children.Add(m_head);
            m_children.Add(m_house);

            // Cleared when the boss song first starts, so it plays only on the first None pause.
            m_play_intro = true;

            m_bmg_intro = MusicManager.Get("sng_BossIntro");
            m_bmg_soulgrinder = MusicManager.Get("sng_SoulGrinder");

            m_big_roar = SoundManager.Get("sfx_BigRoar");
            m_explosion = SoundManager.Get("sfx_Enemy_Death");
            m_chomp = SoundManager.Get("sfx_Chomp");
            m_swipe_roar = SoundManager.Get("sfx_SwipeRoar");
            m_mortar_blast = SoundManager.Get("sfx_MortarBlast");
            m_mouth_blast = SoundManager.Get("sfx_MouthBlast");

            // Kept disabled until Initialise enables it.
            Enabled = false;

            m_points = 100000;

            // The inherited soul object is removed from the object manager and the reference
            // cleared, so this enemy keeps none.
            ObjectManager.Remove(m_soul); m_soul = null;
        }

        /// <summary>
        /// Runs the mode logic once per step, then hands over to Enemy.Step.
        /// </summary>
        public override void Step(GameTime gameTime)
        {
            // Adds the camera's movement so the boss keeps its place on screen as the view
            // scrolls.
            m_game_pos += CameraManager.m_active.m_delta;

            UpdateBody();

            // Roar starts both the head animation and a screen shake, so the shake lasts exactly
            // as long as that one animation.
            if (!m_head.CurrentAnimation.IsPlaying)
            {
                m_head.CurrentAnimation.Stop();
                Renderer.ScreenShake(0);
            }

            switch(m_mode)
            {
                // The boss starts at camera Y + 900 and rises until its Y drops below the fixed
                // 280, then snaps there and switches to None.
                case SGMode.Entering:

                    // Move Onto The Screen

                    if(m_game_pos.Y < m_destination)
                    {
                        m_game_pos.Y = m_destination;
                        SetMode(SGMode.None);
                    }

                    // Scroll House

                    m_house.X += CameraManager.m_active.m_delta.X;

                    // Wait, Then Fall

                    if ((m_wait-- < 0))
                    {
                        // Once the wait runs out, the house falls and the boss rises and brightens
                        // by one tint level per step; until then its vertical direction is zero,
                        // so it holds still.
                        m_house.Y += 2.5f;
                        m_direction.Y = -1;

                        RecolourSprite();
                    }
                    else
                    {
                        m_direction.Y = 0;
                    }

                    break;

                // Sinks and darkens until its Y passes 1000, then fires the next mortar pattern
                // and re-enters.
                case SGMode.Leaving:

                    RecolourSprite();

                    if(m_game_pos.Y > m_destination)
                    {
                        m_game_pos.Y = m_destination;
                        
                        // Called before SetMode(Entering) so the mortar count rises once per dive.
                        FireMortars();

                        SetMode(SGMode.Entering);
                    }

                    // While the hands are enabled they are showered with explosions during the
                    // dive.
                    if(m_hands[0].Enabled)
                    {
                        if(m_wait-- < 0)
                        {
                            // Explosions land within 200 pixels of each hand on both axes, with a
                            // random scale from 0.3 to 0.7.
                            float x = RandomNumber.GetFloat(m_hands[0].X - 200, m_hands[0].X + 200);
                            float y = RandomNumber.GetFloat(m_hands[0].Y - 200, m_hands[0].Y + 200);

                            EffectsHandler.Create(x, y, RandomNumber.GetFloat(0.3f, 0.7f), EffectsHandler.EffectType.Explosion);

                            x = RandomNumber.GetFloat(m_hands[1].X - 200, m_hands[1].X + 200);
                            y = RandomNumber.GetFloat(m_hands[1].Y - 200, m_hands[1].Y + 200);

                            EffectsHandler.Create(x, y, RandomNumber.GetFloat(0.3f, 0.7f), EffectsHandler.EffectType.Explosion);

                            SoundManager.Play(m_explosion);

                            // With a reload of 6 and the post-decrement check, a burst fires every
                            // 8 steps.
                            m_wait = 6;
                        }
                    }

                    break;

                // SetMode(None) loads 50, so the boss pauses about 51 steps before entering
                // m_next_mode.
                case SGMode.None:

                    if (m_wait-- < 0)
                    {
                        SetMode(m_next_mode);
                    }
                    else if(m_wait == 5)
                    {
                        // This runs when the decremented value is 5, about seven steps before the
                        // next phase begins, and only on the first pause.
                        if(m_play_intro)
                        {
                            MediaPlayer.Play(m_bmg_soulgrinder); m_play_intro = false;
                        }
                    }

                    break;

                // First hand phase: the hands attack one after the other until health reaches
                // 1500.
                case SGMode.Hands1:

                    // 2000 / 4 * 3 gives 1500.
                    bool aggressive = (m_health <= ((sm_max_health / 4) * 3)); // Making Enemy Scary Once Low

                    if (aggressive)
                    {
                        // Health is held at the threshold, so damage dealt while the boss is
                        // leaving cannot carry into the next phase.
                        Health = ((sm_max_health / 4) * 3);
                    }

                    // With hand 1 idle the boss winds up, then roars and sends hand 1 to attack.
                    if (m_hands[1].Mode == SGHand.HandMode.None)
                    {
                        if (!aggressive)
                        {
                            // Coming from None, m_wait is -2, so it reloads to 75 and counts down,
                            // and the attack starts on the 75th step after that, when the value
                            // reaches 0.
                            if (m_wait-- < 0)
                            {
                                m_wait = 75;
                            }

                            if (m_wait == 0)
                            {
                                Roar(2);
                                m_hands[1].SetMode(m_mode, SGHand.HandMode.Attack);
                            }
                        }
                        else
                        {
                            // Leaving is set first, then m_next_mode, so the dive returns in
                            // Head1.
                            SetMode(SGMode.Leaving);

                            m_next_mode = SGMode.Head1;
                        }
                    }
                    else if (m_hands[1].Mode == SGHand.HandMode.Exit && m_hands[0].Mode == SGHand.HandMode.None)
                    {
                        // As soon as hand 1 is exiting and hand 0 is idle, hand 0 attacks on that
                        // same step, with no countdown.
                        if (!aggressive)
                        {
                            Roar(2);
                            m_hands[0].SetMode(m_mode, SGHand.HandMode.Attack);
                        }
                        else
                        {
                            SetMode(SGMode.Leaving);

                            m_next_mode = SGMode.Head1;
                        }
                    }
                    else if (!m_hands[0].Enabled && !m_hands[1].Enabled)
                    {
                        if (!aggressive)
                        {
                            // Both hands have finished, so re-entering Hands1 re-enables and
                            // resets them and starts the cycle again.
                            SetMode(SGMode.Hands1);
                        }
                        else
                        {
                            SetMode(SGMode.Leaving);

                            m_next_mode = SGMode.Head1;
                        }
                    }

                    break;

                // Both head phases share this logic: below the health limit the boss recentres and
                // moves on; otherwise it cycles between tracking the player and a big head attack.
                case SGMode.Head1:
                case SGMode.Head2:

                    // Head1 ends at 1000 and Head2 at 0.
                    float health_limit = ((sm_max_health / 4) * 2);
                    
                    if(m_mode == SGMode.Head2)
                    {
                        health_limit = 0;
                    }

                    // The body is shrunk back first, and movement starts only once the scale is
                    // exactly 1.
                    if (m_health <= health_limit)
                    {
                        Health = health_limit;

                        ShrinkBody();

                        // Only ShrinkBody's clamp or the starting value gives exactly 1, so the
                        // drifting float steps cannot end the shrink early.
                        if (m_body.CurrentAnimation.Scale == 1)
                        {
                            // Same X offset as the spawn point in Entering, at the rest height of
                            // 280.
                            Vector2 destination = new Vector2(CameraManager.m_active.m_location.X + 480, 280);

                            // Within 10 pixels the boss snaps to the spot; Head1 then dives into
                            // Hands2 and Head2 goes to Dying.
                            if (Math.Abs((m_game_pos - destination).Length()) < 10)
                            {
                                m_game_pos = destination;

                                if (m_mode == SGMode.Head1)
                                {
                                    SetMode(SGMode.Leaving);

                                    m_next_mode = SGMode.Hands2;
                                }
                                else
                                {
                                    SetMode(SGMode.Dying);
                                }
                            }
                            else
                            {
                                // Vector2.SmoothStep with 0.12 eases the amount to 0.12 squared
                                // times (3 - 0.24), about 0.04, so each step covers about 4% of
                                // the remaining gap, and the head follows directly.
                                m_game_pos = Vector2.SmoothStep(m_game_pos, destination, 0.12f);

                                m_head.Location = m_game_pos;
                            }
                        }
                    }
                    else
                    {
                        // After a big head attack the body shrinks, and once it is back at scale 1
                        // the tracking timer and the blast flag are reset for the next cycle.
                        if (m_big_head.Done)
                        {
                            m_grow_timer = 0;

                            ShrinkBody();

                            if (m_body.CurrentAnimation.Scale <= 1)
                            {
                                m_wait = m_track_time;
                                m_big_head.Done = false;

                                m_attack_step_2 = 0;
                            }
                        }
                        else
                        {
                            // Tracking lasts m_wait steps; after that m_wait stays at or below
                            // zero, so GrowBody is called every step until the big head reports
                            // Done.
                            if (m_wait-- <= 0)
                            {
                                // In Head2 the first expiry fires the mouth blast at the player
                                // and reloads half the tracking time (152 / 2 = 76) before the
                                // grow can start.
                                if(m_attack_step_2 == 0 && m_mode == SGMode.Head2)
                                {
                                    m_head.CurrentAnimation.Play();

                                    EffectsHandler.Create(m_game_pos.X, m_game_pos.Y, 1, EffectsHandler.EffectType.WhiteExplosionSmall);

                                    m_blast.Initialise(m_game_pos, m_player_ref);

                                    m_wait = m_track_time / 2;

                                    m_attack_step_2++;

                                    SoundManager.Play(m_mouth_blast);
                                }
                                else
                                {
                                    GrowBody();
                                }
                            }
                            else
                            {
                                // Tracking runs only while the countdown is positive, so the boss
                                // stops following the player once the grow starts.
                                TrackPlayer();
                            }
                        }
                    }

                    break;

                // Second hand phase: a scripted sequence driven by m_attack_step and both hands'
                // modes, until health reaches 500.
                case SGMode.Hands2:

                    // 2000 / 4 * 1 gives 500.
                    aggressive = (m_health <= ((sm_max_health / 4) * 1)); // Making Enemy Scary Once Low

                    if (aggressive)
                    {
                        Health = ((sm_max_health / 4) * 1);
                    }

                    // Step 0 to 1: after a 15-step countdown, hand 1 moves to 156.
                    if (m_hands[1].Mode == SGHand.HandMode.None)
                    {
                        if (!aggressive)
                        {
                            if (m_wait-- < 0)
                            {
                                m_wait = 15;
                            }

                            if (m_wait == 0)
                            {
                                // The destination is set before SetMode so the move uses it.
                                m_hands[1].Destination = 156;
                                m_hands[1].SetMode(m_mode, SGHand.HandMode.Move);

                                m_attack_step++;
                            }
                        }
                        else
                        {
                            SetMode(SGMode.Leaving);

                            m_next_mode = SGMode.Head2;
                        }
                    }
                    else if (m_hands[1].Mode == SGHand.HandMode.Wait && m_hands[0].Mode == SGHand.HandMode.None)
                    {
                        // Step 1 to 2: once hand 1 waits, hand 0 attacks after a 10-step
                        // countdown.
                        if (!aggressive)
                        {
                            if (m_wait-- < 0)
                            {
                                m_wait = 10;
                            }

                            if (m_wait == 0)
                            {
                                Roar(2);

                                m_hands[0].SetMode(m_mode, SGHand.HandMode.Attack);

                                m_attack_step++;
                            }
                        }
                        else
                        {
                            SetMode(SGMode.Leaving);

                            m_next_mode = SGMode.Head2;
                        }
                    }
                    else if (m_hands[0].Mode == SGHand.HandMode.Wait && m_hands[1].Mode == SGHand.HandMode.Wait)
                    {
                        if (!aggressive)
                        {
                            if (m_wait-- < 0)
                            {
                                m_wait = 15;
                            }

                            if (m_wait == 0)
                            {
                                // At steps 2, 5, 6 and 7 one or both hands attack, and at step 8
                                // both exit; the counter rises on every expiry here, including
                                // steps 3 and 4, where no hand is sent.
                                if (m_attack_step == 2)
                                {
                                    Roar(2);

                                    m_hands[1].SetMode(m_mode, SGHand.HandMode.Attack);
                                }
                                else if (m_attack_step == 5)
                                {
                                    Roar(2);

                                    m_hands[0].SetMode(m_mode, SGHand.HandMode.Attack);
                                }
                                else if (m_attack_step == 6)
                                {
                                    Roar(2);

                                    m_hands[1].SetMode(m_mode, SGHand.HandMode.Attack);
                                }
                                else if (m_attack_step == 7)
                                {
                                    Roar(2);

                                    m_hands[0].SetMode(m_mode, SGHand.HandMode.Attack);
                                    m_hands[1].SetMode(m_mode, SGHand.HandMode.Attack);
                                }
                                else if (m_attack_step == 8)
                                {
                                    m_hands[0].SetMode(m_mode, SGHand.HandMode.Exit);
                                    m_hands[1].SetMode(m_mode, SGHand.HandMode.Exit);

                                    // Zeroed so the countdown restarts right after both hands are
                                    // sent out.
                                    m_wait = 0;
                                }

                                m_attack_step++;
                            }
                        }
                        else
                        {
                            SetMode(SGMode.Leaving);

                            m_next_mode = SGMode.Head2;
                        }
                    }
                    else if (m_hands[0].Mode == SGHand.HandMode.Wait && m_hands[1].Mode == SGHand.HandMode.Retreat && m_attack_step == 3)
                    {
                        // Step 3 to 4: while hand 1 retreats, hand 0 moves to 156.
                        if (!aggressive)
                        {
                            m_hands[0].Destination = 156;
                            m_hands[0].SetMode(m_mode, SGHand.HandMode.Move);

                            m_attack_step++;
                        }
                        else
                        {
                            SetMode(SGMode.Leaving);

                            m_next_mode = SGMode.Head2;
                        }
                    }
                    else if (m_hands[0].Mode == SGHand.HandMode.Move && m_hands[1].Mode == SGHand.HandMode.Wait && m_attack_step == 4)
                    {
                        // Step 4 to 5: while hand 0 moves, hand 1 moves to 447.
                        if (!aggressive)
                        {
                            m_hands[1].Destination = 447;
                            m_hands[1].SetMode(m_mode, SGHand.HandMode.Move);

                            m_attack_step++;
                        }
                        else
                        {
                            SetMode(SGMode.Leaving);

                            m_next_mode = SGMode.Head2;
                        }
                    }
                    else if (!m_hands[0].Enabled && !m_hands[1].Enabled)
                    {
                        // Once both hands are disabled, re-entering Hands2 resets the counter to 0
                        // and re-enables the hands.
                        if (!aggressive)
                        {
                            SetMode(SGMode.Hands2);
                        }
                        else
                        {
                            SetMode(SGMode.Leaving);

                            m_next_mode = SGMode.Head2;
                        }
                    }

                    break;

                // Each time the countdown runs out the boss sets off one large explosion and one
                // near each hand, then reloads a random delay.
                case SGMode.Dying:

                    if(m_wait-- < 0)
                    {
                        // The body explosion lands within 300 pixels across and 150 up or down,
                        // with a scale from 0.6 to 1.
                        float x = RandomNumber.GetFloat(m_game_pos.X - 300, m_game_pos.X + 300);
                        float y = RandomNumber.GetFloat(m_game_pos.Y - 150, m_game_pos.Y + 150);

                        EffectsHandler.Create(x, y, RandomNumber.GetFloat(0.6f, 1), EffectsHandler.EffectType.Explosion);

                        SoundManager.Play(m_explosion);

                        // These explosions land within 60 of each hand's X and Y.
                        x = RandomNumber.GetFloat(m_hands[0].X - 60, m_hands[0].X + 60);
                        y = RandomNumber.GetFloat(m_hands[0].Y - 60, m_hands[0].Y + 60);

                        EffectsHandler.Create(x, y, RandomNumber.GetFloat(0.4f, 0.8f), EffectsHandler.EffectType.Explosion);

                        x = RandomNumber.GetFloat(m_hands[1].X - 60, m_hands[1].X + 60);
                        y = RandomNumber.GetFloat(m_hands[1].Y - 60, m_hands[1].Y + 60);

                        EffectsHandler.Create(x, y, RandomNumber.GetFloat(0.4f, 0.8f), EffectsHandler.EffectType.Explosion);

                        // The next burst comes after a random count from RandomNumber.GetInt(7,
                        // 14).
                        m_wait = RandomNumber.GetInt(7, 14);
                    }

                    // The body and both hands sink 1 pixel per step together.
                    m_game_pos.Y += 1;
                    m_hands[0].Y += 1;
                    m_hands[1].Y += 1;

                    // All four body parts share the tick count so they flash in step.
                    DoFlash(m_back, m_death_ticks);
                    DoFlash(m_body, m_death_ticks);
                    DoFlash(m_head, m_death_ticks);
                    DoFlash(m_shoulders, m_death_ticks);
                    m_hands[0].ToggleFlash(m_death_ticks);
                    m_hands[1].ToggleFlash(m_death_ticks);

                    m_death_ticks++;

                    // From Y 280, if only this sink moves the boss, crossing 1100 takes about 821
                    // steps; the HudManager check makes Complete run only once, because Complete
                    // turns the HUD off.
                    if(m_game_pos.Y > 1100 && HudManager.Enabled)
                    {
                        Complete();
                    }

                    break;
            }

            // Runs after the mode logic, so Enemy.Step sees this step's position and mode.
            base.Step(gameTime);
        }

        /// <summary>
        /// Finishes the level: it records the medal and best score, adds to totals, saves, and
        /// loads the menu state at the level select screen.
        /// </summary>
        public void Complete()
        {
            // Also the guard that stops Dying from calling this again.
            HudManager.Enabled = false;

            SaveLoadHelper.UnlockLevelMedal(3, 0);

            SaveLoadHelper.ActivePowerup = 0;

            // The level score for 3, 0 is raised only when the current score beats it.
            if(SaveLoadHelper.GetLevelScore(3, 0) < ScoreKeeper.Score)
            {
                SaveLoadHelper.SetLevelScore(3, 0, ScoreKeeper.Score);
            }

            SaveLoadHelper.TotalScore += ScoreKeeper.Score;
            SaveLoadHelper.Stats.WorldsSaved++;
            SaveLoadHelper.SaveGameData();

            // Load a new menu state starting on its level select screen.
            StateManager.LoadNew(new Menus("Menus"), "LevelSelect");
        }

        /// <summary>
        /// When the rounded tick count is a multiple of VariableSettings.FlashDelay, switches the
        /// part between its sprite and the sprite of the same name with "_White" added, tinted red;
        /// ticks of 0 pass this check for any nonzero delay.
        /// </summary>
        public void DoFlash(GameObject Obj, double Ticks)
        {
            // For example, with a delay of 4, ticks 0, 4 and 8 toggle the sprite and the steps in
            // between leave it alone.
            if(Math.Round(Ticks) % VariableSettings.FlashDelay == 0)
            {
                Sprite flash_frame = null;

                if(Obj.CurrentAnimation.Sprite.Name.Contains("_White"))
                {
                    flash_frame = SpriteManager.Get(Obj.CurrentAnimation.Sprite.Name.Replace("_White", ""));
                }
                else
                {
                    flash_frame = SpriteManager.Get(Obj.CurrentAnimation.Sprite.Name + "_White");
                }

                // If the paired sprite lookup gives null, the part is hidden rather than shown
                // with a missing sprite, and it shows again on a later toggle that finds one.
                if(flash_frame == null)
                {
                    Obj.CurrentAnimation.Visible = false;

                    return;
                }

                Obj.CurrentAnimation.Visible = true;

                Obj.CurrentAnimation.Sprite = flash_frame;
                Obj.CurrentAnimation.SetColour(Color.Red);
            }
        }

        /// <summary>
        /// Current phase, read only.
        /// </summary>
        public SGMode Mode
        {
            get { return m_mode; }
        }

        /// <summary>
        /// Moves all four body parts one tint level per step: up toward white while Entering and
        /// down toward black otherwise, starting from the body's red channel.
        /// </summary>
        private void RecolourSprite()
        {
            // The body's red channel is the shared shade, because all four parts are kept in the
            // same grey.
            byte shade = m_body.CurrentAnimation.Tint.R;
            Color end_colour = Color.White;

            if(m_mode == SGMode.Entering)
            {
                shade += 1;
            }
            else
            {
                end_colour = Color.Black;
                shade -= 1;
            }

            // Stops once the body reaches the end colour; from black it takes 255 steps to reach
            // white.
            if(m_body.CurrentAnimation.Tint != end_colour)
            {
                m_body.CurrentAnimation.SetColour(shade, shade, shade);
                m_back.CurrentAnimation.SetColour(shade, shade, shade);
                m_head.CurrentAnimation.SetColour(shade, shade, shade);
                m_shoulders.CurrentAnimation.SetColour(shade, shade, shade);
            }
        }

        /// <summary>
        /// Resets the boss for a fresh fight and must run before Step does anything useful, since
        /// it fetches the player and starts Entering.
        /// </summary>
        public override void Initialise(string Parameters)
        {
            Enabled = true;

            // The object named obj_Player is cast to Player, so another type under that name would
            // throw here.
            m_player_ref = (Player)ObjectManager.GetObject("obj_Player");

            // Wall parameters are built as a string of x, y and 10, placed relative to the
            // camera's current X.
            m_walls[0].Initialise((CameraManager.m_active.m_location.X - 45) + "," + (-80) + ",10");
            m_walls[1].Initialise((CameraManager.m_active.m_location.X + 875) + "," + (-80) + ",10");

            // A part left on its "_White" sprite is toggled back; ticks of 0 always pass DoFlash's
            // check.
            if (m_body.CurrentAnimation.Sprite.Name.Contains("_White"))
            {
                DoFlash(m_body, 0);
                DoFlash(m_shoulders, 0);
                DoFlash(m_back, 0);
                DoFlash(m_head, 0);
            }

            // Scales are reset so UpdateBody's offsets and the Head phase checks start from 1.
            m_body.CurrentAnimation.Scale = 1;
            m_shoulders.CurrentAnimation.Scale = 1;
            m_back.CurrentAnimation.Scale = 1;
            m_head.CurrentAnimation.Scale = 1;

            m_head_step = 0;
            m_big_head.Enabled = false;
            m_head.Enabled = true;
            m_blast.Enabled = false;

            for(int i = 0; i < m_mortars.Length; ++i)
            {
                m_mortars[i].Enabled = false;
            }

            // m_next_mode is assigned after SetMode so nothing in the mode setup can change it,
            // and the first pause leads into Hands1.
            SetMode(SGMode.Entering);
            m_next_mode = SGMode.Hands1;

            // Health starts at the maximum so the phase thresholds apply from the top.
            m_health = sm_max_health;

            m_attack_step = 0;
            m_attack_step_2 = 0;
            m_mortar_count = 0;
            m_playing_video = false;

            // Enemy.Initialise runs last, after the boss's own state is set.
            base.Initialise(Parameters);
        }

        /// <summary>
        /// Places the body pieces on m_game_pos each step, then lifts each one by its animation
        /// table entry for the current frame.
        /// </summary>
        private void UpdateBody()
        {
            m_body.Location = m_game_pos;
            m_back.Location = m_game_pos;
            m_shoulders.Location = m_game_pos;
            m_big_head.Location = m_game_pos;

            // For example, the back on frame 6 at scale 1.4 is lifted 20 × 1.4 = 28 pixels.
            m_body.Y -= sm_body_animation[m_body.CurrentAnimation.CurrentFrame] * m_body.CurrentAnimation.Scale;
            m_back.Y -= sm_back_animation[m_back.CurrentAnimation.CurrentFrame] * m_back.CurrentAnimation.Scale;
            m_shoulders.Y -= sm_shoulders_animation[m_shoulders.CurrentAnimation.CurrentFrame] * m_shoulders.CurrentAnimation.Scale;

            if (m_mode != SGMode.Head1 && m_mode != SGMode.Head2)
            {
                m_head.Location = m_game_pos;
                // The head uses the shoulders' frame index so it bobs in time with the shoulders.
                m_head.Y -= sm_head_animation[m_shoulders.CurrentAnimation.CurrentFrame] * m_head.CurrentAnimation.Scale;
            }
            else
            {
                // In the head phases the head is moved by TrackPlayer or the recentring code, so
                // here it only scrolls with the camera's X.
                m_head.X += CameraManager.m_active.m_delta.X;
            }
        }

        /// <summary>
        /// Called every step once tracking ends, it runs the big head attack: a short delay, a
        /// brief head shrink, then the big head and the body zoom.
        /// </summary>
        private void GrowBody()
        {
            // The check uses the value before the increment: calls that see 0 to 15 do nothing, 16
            // to 23 shrink the head to 0.9, and 24 onward start the attack.
            if (m_grow_timer++ > 15)
            {
                if (m_grow_timer < 25)
                {
                    m_head.CurrentAnimation.Scale = 0.9f;
                }
                else
                {
                    // The big head is started only once per grow, since it stays enabled until
                    // ShrinkBody turns it off.
                    if (!m_big_head.Enabled)
                    {
                        // m_attack_step runs 0, 1, 2, giving short, short, then long with the big
                        // roar, and then resets to 0.
                        if (m_attack_step == 2)
                        {
                            Roar(0);
                            m_big_head.Initialise("long");
                            m_attack_step = 0;
                        }
                        else
                        {
                            Roar(1);
                            m_big_head.Initialise("short");
                            ++m_attack_step;
                        }

                        m_head.Enabled = false;
                    }

                    if (!m_big_head.CurrentAnimation.IsPlaying)
                    {
                        m_wait = -201;
                    }

                    // The body zooms by 0.1 per step up to 1.4, about four steps from 1, and is
                    // clamped there.
                    float max_zoom = 1.4f;

                    if (m_body.CurrentAnimation.Scale < max_zoom)
                    {
                        m_body.CurrentAnimation.Scale += 0.1f;
                        m_back.CurrentAnimation.Scale += 0.1f;
                        m_shoulders.CurrentAnimation.Scale += 0.1f;
                        m_head.CurrentAnimation.Scale += 0.1f;
                    }
                    else
                    {
                        m_body.CurrentAnimation.Scale = max_zoom;
                        m_back.CurrentAnimation.Scale = max_zoom;
                        m_shoulders.CurrentAnimation.Scale = max_zoom;
                        m_head.CurrentAnimation.Scale = max_zoom;
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the big head back to the small one and zooms all four parts down by 0.1 per step,
        /// clamping at exactly 1.
        /// </summary>
        private void ShrinkBody()
        {
            // The big head is disabled on every call, including the shrink before the boss
            // recentres.
            m_big_head.Enabled = false;
            m_head.Enabled = true;

            float min_zoom = 1;

            // The clamp branch is what gives exactly 1, which the Head phase test checks for.
            if (m_body.CurrentAnimation.Scale > min_zoom)
            {
                m_body.CurrentAnimation.Scale -= 0.1f;
                m_back.CurrentAnimation.Scale -= 0.1f;
                m_shoulders.CurrentAnimation.Scale -= 0.1f;
                m_head.CurrentAnimation.Scale -= 0.1f;
            }
            else
            {
                m_body.CurrentAnimation.Scale = min_zoom;
                m_back.CurrentAnimation.Scale = min_zoom;
                m_shoulders.CurrentAnimation.Scale = min_zoom;
                m_head.CurrentAnimation.Scale = min_zoom;
            }
        }

        /// <summary>
        /// Launches the mortar pattern for the current dive from fixed positions, then advances the
        /// count.
        /// </summary>
        protected void FireMortars()
        {
            // Dive 0 fires three mortars, dive 1 four and dive 2 all five; unused ones are
            // disabled so none stay on from an earlier pattern.
            switch (m_mortar_count)
            {
                case 0:

                    m_mortars[0].Initialise(new Vector2(180, 700));
                    m_mortars[1].Initialise(new Vector2(400, 700));
                    m_mortars[2].Initialise(new Vector2(760, 700));
                    m_mortars[3].Enabled = false;
                    m_mortars[4].Enabled = false;

                    break;

                case 1:

                    m_mortars[0].Initialise(new Vector2(180, 700));
                    m_mortars[1].Initialise(new Vector2(370, 880));
                    m_mortars[2].Initialise(new Vector2(575, 700));
                    m_mortars[3].Initialise(new Vector2(760, 700));
                    m_mortars[4].Enabled = false;
                    
                    break;

                case 2:

                    m_mortars[0].Initialise(new Vector2(180, 700));
                    m_mortars[1].Initialise(new Vector2(335, 700));
                    m_mortars[2].Initialise(new Vector2(525, 880));
                    m_mortars[3].Initialise(new Vector2(760, 700));
                    m_mortars[4].Initialise(new Vector2(760, 1000));

                    break;
            }

            // Rises even when no case matched, so later dives fire nothing.
            ++m_mortar_count;

            SoundManager.Play(m_mortar_blast);
        }

        /// <summary>
        /// Eases the body and head toward the player's centre with slightly different amounts, so
        /// the head leads a little.
        /// </summary>
        private void TrackPlayer()
        {
            Vector2 destination = m_player_ref.Center;

            // An amount of 0.09 is eased to about 0.023 and 0.1 to 0.028, so each step covers
            // about 2.3% of the gap for the body and 2.8% for the head.
            m_game_pos = Vector2.SmoothStep(m_game_pos, destination, 0.09f);
            m_head.Location = Vector2.SmoothStep(m_head.Location, destination, 0.1f);
        }

        /// <summary>
        /// Restarts the head's one-shot animation and starts the shake that Step ends when that
        /// animation stops; 0 is the big roar with shake 6, 1 the chomp and 2 the swipe roar, both
        /// with shake 3.
        /// </summary>
        private void Roar(int Roar)
        {
            m_head.CurrentAnimation.Stop();
            m_head.CurrentAnimation.Play();

            switch(Roar)
            {
                case 0:

                    Renderer.ScreenShake(6);
                    SoundManager.Play(m_big_roar);
                    break;

                case 1:

                    Renderer.ScreenShake(3);
                    SoundManager.Play(m_chomp);
                    break;

                case 2:

                    Renderer.ScreenShake(3);
                    SoundManager.Play(m_swipe_roar);
                    break;
            }
        }

        /// <summary>
        /// Cleanup for the outgoing mode; SetMode calls it before m_mode changes, so it reads the
        /// old mode.
        /// </summary>
        private void LeaveMode()
        {
            switch(m_mode)
            {
                // Leaving Dying toggles each part's flash sprite with ticks 0 and restores a white
                // tint.
                case SGMode.Dying:

                    DoFlash(m_body, 0);
                    DoFlash(m_head, 0);
                    DoFlash(m_back, 0);
                    DoFlash(m_shoulders, 0);
                    m_body.CurrentAnimation.SetColour(Color.White);
                    m_head.CurrentAnimation.SetColour(Color.White);
                    m_back.CurrentAnimation.SetColour(Color.White);
                    m_shoulders.CurrentAnimation.SetColour(Color.White);

                    break;

                // Leaving Hands1 makes sure both hands are enabled for the next mode.
                case SGMode.Hands1:

                    m_hands[0].Enabled = true;
                    m_hands[1].Enabled = true;

                    break;
            }
        }

        /// <summary>
        /// Switches phase and runs the setup for the new one; most setups load m_wait or move the
        /// boss, so calling it mid-phase restarts that phase.
        /// </summary>
        protected void SetMode(SGMode Mode)
        {
            // Must come first, while m_mode still holds the outgoing mode.
            LeaveMode();

            m_mode = Mode;

            switch(Mode)
            {
                // Pause: the boss is shown at full colour, stops moving, roars, and waits 50
                // steps.
                case SGMode.None:

                    m_body.CurrentAnimation.SetColour(255, 255, 255);
                    m_back.CurrentAnimation.SetColour(255, 255, 255);
                    m_head.CurrentAnimation.SetColour(255, 255, 255);
                    m_shoulders.CurrentAnimation.SetColour(255, 255, 255);

                    m_direction = Vector2.Zero;
                    m_speed = Vector2.Zero;
                    m_wait = 50;

                    Roar(0);

                    break;

                // Starts below the camera in black; the first entrance, with the house still
                // enabled, waits 125 steps and moves at 2.5, and later ones wait 250 and move at
                // 4.
                case SGMode.Entering:

                    m_body.CurrentAnimation.SetColour(0, 0, 0);
                    m_back.CurrentAnimation.SetColour(0, 0, 0);
                    m_head.CurrentAnimation.SetColour(0, 0, 0);
                    m_shoulders.CurrentAnimation.SetColour(0, 0, 0);

                    m_head.CurrentAnimation.Stop();

                    // Spawn point relative to the camera, while the rest height of 280 is an
                    // absolute Y.
                    m_game_pos = CameraManager.m_active.m_location + new Vector2(480, 900);
                    m_destination = 280;
                    m_direction.Y = -1;

                    if (m_house.Enabled)
                    {
                        m_speed.Y = 2.5f;
                        m_wait = 125;
                    }
                    else
                    {
                        m_speed.Y = 4;
                        m_wait = 250;
                    }

                    // The house is placed 40 to the right of the camera's X at Y 150.
                    m_house.Location = new Vector2(CameraManager.m_active.m_location.X + 40, 150);

                    m_hands[0].Enabled = false;
                    m_hands[1].Enabled = false;

                    break;

                // Dive: full colour to start, then sinks at speed 10 toward Y 1000 while
                // RecolourSprite darkens it and the hands are told to exit.
                case SGMode.Leaving:

                    m_body.CurrentAnimation.SetColour(255, 255, 255);
                    m_back.CurrentAnimation.SetColour(255, 255, 255);
                    m_head.CurrentAnimation.SetColour(255, 255, 255);
                    m_shoulders.CurrentAnimation.SetColour(255, 255, 255);

                    m_destination = 1000;
                    m_direction.Y = 1;
                    m_speed.Y = 10;

                    // Disabling the house here is what sends every later Entering down the faster
                    // branch.
                    m_house.Enabled = false;

                    m_hands[0].SetMode(SGMode.Leaving, SGHand.HandMode.Exit);
                    m_hands[1].SetMode(SGMode.Leaving, SGHand.HandMode.Exit);

                    break;

                // Both hand phases start with enabled, reset hands and the hand script at step 0.
                case SGMode.Hands1:
                case SGMode.Hands2:
                    
                    m_hands[0].Enabled = true;
                    m_hands[1].Enabled = true;

                    m_hands[0].Reset();
                    m_hands[1].Reset();

                    m_attack_step = 0;

                    break;

                case SGMode.Head1:
                case SGMode.Head2:
                    
                    m_grow_timer = 0;

                    // m_mode has already been set to the new mode above, so this picks the new
                    // phase's tracking time.
                    if (m_mode == SGMode.Head1)
                    {
                        m_track_time = 150;
                    }
                    else
                    {
                        m_track_time = 152;
                    }

                    m_wait = m_track_time;

                    // The hands are enabled and reset here as well, and m_attack_step restarts the
                    // big head pattern at short.
                    m_hands[0].Enabled = true;
                    m_hands[1].Enabled = true;

                    m_hands[0].Reset();
                    m_hands[1].Reset();

                    m_attack_step = 0;

                    break;

                // Restarts the flash count for the death sequence.
                case SGMode.Dying:

                    m_death_ticks = 0;

                    break;
            }
        }

        /// <summary>
        /// Public access to the enemy's health, which the phase code also uses to hold health at
        /// each threshold.
        /// </summary>
        public float Health
        {
            set { m_health = value; }
            get { return m_health; }
        }
    }
}
