/*
 * Runs a gunner enemy that descends a fixed distance from its start, fires a fan of three shots,
 * pauses and then climbs away. Initialise, through ParseInitParams, sets the start point and
 * downward speed, and resets the arm, ladder, muzzle flash and the three pooled GunnerShot
 * children. Step tracks the camera scroll, keeps the ladder and arm at fixed offsets, and moves
 * through the shot sequence using m_shot_delay and m_curr_shot. At zero health TakeHit hides the
 * body and arm but leaves the object running, so Step still finishes the sequence and lifts it
 * away.
 */
using System;
using Microsoft.Xna.Framework;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Microsoft.Xna.Framework.Graphics;
using static Engine.Utilities.Alarms;
using Engine.Lists;
using Engine.Graphics;
using Microsoft.Xna.Framework.Audio;
using Engine.Physics;

namespace Shmup.Game.Actors.Enemies
{
    class Gunner : Enemy
    {
        /// <summary>
        /// Timer behind the hurt flash; every hit restarts it.
        /// </summary>
        protected Alarm m_hurt_alarm;
        /// <summary>
        /// Steps left before the next entry in the shot sequence; it only counts down once the
        /// gunner is holding in place.
        /// </summary>
        protected int m_shot_delay;
        static int sm_gunner_count = 0;
        /// <summary>
        /// Index into the shot sequence: 0 to 2 fire, 3 pauses, 4 does nothing, and above 4 the
        /// gunner leaves.
        /// </summary>
        protected int m_curr_shot = 0;
        /// <summary>
        /// Three reusable shots, one per direction, created once here and only re-initialised
        /// afterwards.
        /// </summary>
        protected GunnerShot[] m_blast;
        static protected int sm_shot_delay = 15;
        static protected int sm_gunner_speed = 20;
        protected GameObject m_ladder;
        /// <summary>
        /// The ladder and arm offsets are added to the gunner's position on every step.
        /// </summary>
        static protected Vector2 sm_ladder_offset = new Vector2(41, -344);
        protected GameObject m_arm;
        static protected Vector2 sm_arm_offset = new Vector2(-89, 99);
        protected GameObject m_muzzle_flash;
        protected Vector2 m_muzzle_flash_offset;
        private SoundEffect m_sfx_gunner;
        protected float m_start_y;

        public Gunner(string Parameters) : base(Parameters)
        {
            m_type = "Gunner";
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 105, 130, 35, 40);
            m_player_collision = new BoundingBox(this, BoundingBox.BoxType.Hit, 75, 126, 35, 46);
            Weight = 0;

            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Heligunner"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat; 
            CurrentAnimation.FrameDelay = 3;
            CurrentAnimation.Layer = 20;

            m_explosion_size = 0.7f;

            m_hurt_alarm = Engine.Utilities.Alarms.New("Gunner_Hurt_" + sm_gunner_count, 0, 0, 200, false);

            m_points = 6000;

            // The shots are children of the gunner and start disabled (see GunnerShot's
            // constructor).
            m_blast = new GunnerShot[3];

            for (int a = 0; a < m_blast.Length; a++)
            {
                m_blast[a] = new GunnerShot(this);
                Children.Add(m_blast[a]);
            }

            m_ladder = new GameObject("obj_HeliLadder_" + sm_gunner_count);
            m_ladder.CurrentAnimation.SetSprite(SpriteManager.Get("sp_Ladder"));
            m_ladder.CurrentAnimation.Layer = CurrentAnimation.Layer - 1;
            // The ladder stays disabled until Initialise turns it on.
            m_ladder.Enabled = false;
            Children.Add(m_ladder);
           
            m_arm = new GameObject("obj_Heligunner_arm_" + sm_gunner_count);
            m_arm.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Heligunner_gun"));
            m_arm.CurrentAnimation.Layer = CurrentAnimation.Layer + 1;
            // Point the arm turns about when it is rotated to aim.
            m_arm.CurrentAnimation.Pivot = new Vector2(138, 38);
            m_arm.Enabled = false;
            Children.Add(m_arm);
            
            // Offset from the gunner's position where the flash is placed on each shot.
            m_muzzle_flash_offset = new Vector2(-300, -20);
            m_muzzle_flash = new GameObject("obj_Gunner_Muzzle_" + sm_gunner_count);
            m_muzzle_flash.CurrentAnimation.Layer = CurrentAnimation.Layer + 2;
            Children.Add(m_muzzle_flash);
            
            m_sfx_gunner = SoundManager.Get("sfx_Gunner_Shot");

            // Increased after the three child names above are built, so each gunner's children get
            // their own names.
            sm_gunner_count++;
        }

        public override void Step(GameTime gameTime)
        {
            // Flashes only while alive, as a flash would show the hidden sprite again.
            if (!m_hurt_alarm.IsDone && m_health > 0)
            {
                ToggleFlash(m_hurt_alarm.Remaining.TotalMilliseconds);
            }
            else if (m_flashing && m_health > 0)
            {
                ToggleFlash(0);
            }

            // Adding the camera movement keeps the gunner at the same horizontal screen spot.
            m_game_pos.X += CameraManager.ActiveDelta.X;
            m_ladder.Location = m_game_pos + sm_ladder_offset;
            m_arm.Location = m_game_pos + sm_arm_offset;

            // Holding starts once the gunner is more than 321 below its start while still heading
            // down, with positive Y downward as Initialise sets it. After it turns upward this
            // whole block is skipped.
            if ((m_game_pos.Y > (m_start_y + 321)) && (m_direction.Y == 1))
            {
                // A zero speed holds the gunner in place while it fires.
                m_speed = Vector2.Zero;

                // This is a pre-decrement, so a delay of 15 lets 15 steps pass and runs the next
                // sequence entry on the 16th, when the delay reaches -1.
                if (--m_shot_delay < 0)
                {
                    // A dead gunner fires nothing and never resets the delay, so the delay stays
                    // below 0 and the index rises by one per step until the gunner leaves.
                    if (m_health > 0)
                    {
                        bool NewShot = false;
                        switch (m_curr_shot)
                        {
                            case 0:
                                NewShot = true;
                                // Each shot gets its direction as an "x,y" string. These three aim
                                // left-up, left and left-down, with the arm turned to +45, 0 and
                                // -45 degrees to match.
                                m_blast[0].Initialise("-1,-1");
                                m_arm.CurrentAnimation.Rotation = MathHelper.ToRadians(45);
                                m_shot_delay = sm_shot_delay;
                                SoundManager.Play(m_sfx_gunner);
                                break;
                            case 1:
                                NewShot = true;
                                m_blast[1].Initialise("-1,0");
                                m_arm.CurrentAnimation.Rotation = 0;
                                m_shot_delay = sm_shot_delay;
                                SoundManager.Play(m_sfx_gunner);
                                break;
                            case 2:
                                NewShot = true;
                                m_blast[2].Initialise("-1,1");
                                m_arm.CurrentAnimation.Rotation = MathHelper.ToRadians(-45);
                                m_shot_delay = sm_shot_delay;
                                SoundManager.Play(m_sfx_gunner);
                                break;
                            // Case 3 fires nothing and waits three times as long (45 steps) with
                            // the arm level. At index 4 no case matches, and the index then moves
                            // to 5, which starts the climb in that same step.
                            case 3:
                                m_shot_delay = sm_shot_delay * 3;
                                m_arm.CurrentAnimation.Rotation = 0;
                                break;
                        }
                        // The flash copies the arm's angle even on the pause entry.
                        m_muzzle_flash.CurrentAnimation.Rotation = m_arm.CurrentAnimation.Rotation;
                        if (NewShot)
                        {
                            // On each new shot the flash is moved beside the gunner, and Stop
                            // followed by Play runs it again.
                            m_muzzle_flash.Location = m_game_pos + m_muzzle_flash_offset;
                            m_muzzle_flash.CurrentAnimation.Stop();
                            m_muzzle_flash.CurrentAnimation.Play();
                            m_muzzle_flash.CurrentAnimation.Visible = true;
                        }
                    }

                    m_curr_shot++;
                }

                if (m_curr_shot > 4)
                {
                    // Sends the gunner upward at the same speed it came down, which also ends this
                    // holding block.
                    m_direction.Y = -1;
                    m_speed.Y = sm_gunner_speed;
                }

                // While the flash plays, it follows the gunner's position.
                if (m_muzzle_flash.CurrentAnimation.IsPlaying)
                {
                    m_muzzle_flash.Location = m_game_pos + m_muzzle_flash_offset;
                }
            }
            base.Step(gameTime);
        }

        public override void Initialise(string Parameters)
        {
            // Has to run first, because it sets the start height used by the holding test and the
            // downward speed.
            ParseInitParams(Parameters);
            m_direction.X = 0;
            m_direction.Y = 1;
            Enabled = true;
            m_ladder.Enabled = true;
            m_arm.CurrentAnimation.Rotation = 0;
            m_arm.CurrentAnimation.Visible = true;
            HitBox.Enabled = true;
            CurrentAnimation.Visible = true;
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Heligunner"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat; 
            CurrentAnimation.Play();
            // The flash starts at the raw offset and is moved beside the gunner on its first shot.
            m_muzzle_flash.Location = m_muzzle_flash_offset;
            m_muzzle_flash.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Gun_Flash"));
            m_muzzle_flash.CurrentAnimation.OnFinish = Animation.Finish.Disappear;
            m_muzzle_flash.CurrentAnimation.Stop();
            m_muzzle_flash.CurrentAnimation.FrameDelay = 4;
            m_muzzle_flash.CurrentAnimation.Flip = SpriteEffects.FlipHorizontally;
            m_muzzle_flash.CurrentAnimation.Pivot = new Vector2(278, 55);
            m_muzzle_flash.CurrentAnimation.Visible = false;
            // Disables any shots left over from an earlier run.
            for (int i = 0; i < m_blast.Length; i++)
            {
                m_blast[i].Enabled = false;
            }
            // Resetting the delay and index lets a reused gunner play its full sequence again.
            m_shot_delay = sm_shot_delay;
            m_curr_shot = 0;
            m_health = 20;

            Weight = 0;

            base.Initialise(Parameters);
        }

        public override void ParseInitParams(string Params)
        {
            string[] Pars = Params.Split(',');
            // Needs at least "x,y"; float.Parse throws on an unreadable number.
            m_game_pos.X = float.Parse(Pars[0]);
            m_game_pos.Y = float.Parse(Pars[1]);
            // The start height is what Step measures the 321 drop from.
            m_start_y = m_game_pos.Y;
            m_speed.Y = sm_gunner_speed;
            base.ParseInitParams(Params);
        }

        public override void TakeHit(float Damage, Vector2 Location)
        {
            // The alarm restarts on every hit, but Step only flashes while health is above 0.
            m_hurt_alarm.ReStart();
            m_health -= Damage;
            if (m_health <= 0)
            {
                DropSoul(Center);
                AwardScore();
                EffectsHandler.Create(Center.X, Center.Y, m_explosion_size, EffectsHandler.EffectType.Explosion);
                // Disabling the hit box and hiding the body and arm leaves a dead gunner invisible
                // while Step carries it through the rest of its sequence.
                HitBox.Enabled = false;
                CurrentAnimation.Visible = false;
                m_arm.CurrentAnimation.Visible = false;
            }
            base.TakeHit(Damage, Location);
        }

    }
}
