/*
 * A walking enemy that runs toward a jump point, crouches, leaps, and drops through the floor once
 * it touches a surface sideways after a jump. Initialise parses "x,y,jumpX,jumpY,weight", using
 * fallbacks for x and y, and chooses a direction. HandleCollision sets m_on_surface when it
 * reports contact, and Step reads the flag and clears it at its end, so contact lasts only until
 * the next Step finishes. Step handles death, flashing, switching gravity on or off by surface
 * contact, disabling off-screen, starting jumps and footstep sounds. Jump is called repeatedly,
 * counting out a crouch delay before it applies the upward force.
 */
using System;
using Engine;
using Engine.Physics;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Utilities;
using static Engine.Utilities.Alarms;
using Engine.Lists;
using Engine.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;



namespace Shmup.Game.Actors.Enemies
{
    class Punk : Enemy
    {
        protected Alarm m_hurt_alarm;
        /// <summary>
        /// Weight parsed from the fifth parameter. It is applied only while the Punk is airborne.
        /// </summary>
        protected float m_punk_weight;
        private float m_punk_speed = 6;
        private static int sm_punk_count = 0;

        private bool m_on_surface = false;

        private Vector2 m_jump_pos;
        private int m_jump_delay;
        /// <summary>
        /// Number of crouch steps Jump counts before it applies the jump force.
        /// </summary>
        private int sm_jump_delay = 15;
        /// <summary>
        /// Jumps made so far. A sideways contact starts the drop-through only after at least one
        /// jump.
        /// </summary>
        private int m_curr_jumps = 0;

        /// <summary>
        /// Set by a sideways surface contact after a jump. It keeps gravity on while jumping and
        /// suppresses the death that otherwise triggers below Y 640.
        /// </summary>
        private bool m_dissappear = false;
        private bool m_in_air = false;
        private bool m_is_jumping = false;
        /// <summary>
        /// Zero while alive. After death it counts the steps since death, driving the flash and
        /// spin.
        /// </summary>
        private int m_is_dead = 0;
        /// <summary>
        /// The previous step's frame, so each footstep sound plays once per frame change.
        /// </summary>
        private int m_last_frame;

        Sprite[] m_jump_animation;
        Sprite[] m_land_animation;

        protected SoundEffect m_sfx_foot_1;
        protected SoundEffect m_sfx_foot_2;

        public Punk(string Parameters)
            : base(Parameters)
        {
            m_bounding_box = new BoundingBox(this, BoundingBox.BoxType.Bounding,
                110, 155,
                63.0f,
                60.0f);

            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit,
                110,
                155,
                63f,
                60.0f);


            m_player_collision = new BoundingBox(this, BoundingBox.BoxType.Hit, 
                64,
                125,
                63f,
                75f);


            m_type = "Punk";

            m_max_shadow_scale = 0.6f;
            m_explosion_size = 0.7f;
            m_hurt_alarm = Alarms.New("Punk_Hurt_" + sm_punk_count, 0, 0, 200, false);
            m_points = 3000;

            CurrentAnimation.Layer = 27;
            m_sfx_foot_1 = SoundManager.Get("sfx_Punk_Foot_1");
            m_sfx_foot_2 = SoundManager.Get("sfx_Punk_Foot_2");

            sm_punk_count++;
        }


        public  override void HandleCollision(Collision Collision)
        {
            if (Collision.Subject.BasicType == GameObject.BasicTypes.Surface && m_is_dead == 0)
            {
                // Contact on Y only means floor or ceiling. Any X contact after a jump turns on
                // m_dissappear, which lets the Punk fall through. A dead Punk neither lands nor
                // jumps, so its death sprite stays.
                if (Collision.Intersection.X == 0 && Collision.Intersection.Y != 0)
                {
                    // A landing counts only once the jump force has returned to zero, the Punk is
                    // airborne, and it is not dropping through. The Punk then switches to the
                    // crouch-then-run sequence and resets its jump state.
                    if (m_force == Vector2.Zero && m_dissappear == false && m_in_air)
                    {
                        CurrentAnimation.SetSequence(m_land_animation, null);
                        m_jump_delay = 0;
                        m_is_jumping = false;
                        m_in_air = false;
                    }
                    m_on_surface = true;
                }
                else if (m_dissappear == false && m_curr_jumps > 0)
                {
                    // A jump already in progress is not restarted. The drop-through flag is set
                    // either way, so later sideways contacts do nothing.
                    if (!m_is_jumping)
                    {
                        Jump();
                    }
                    m_dissappear = true;
                }
            }
            base.HandleCollision(Collision);
        }


        public override void Step(GameTime gameTime)
        {
            // Because && binds tighter than ||, death triggers on health at or below zero, or on Y
            // > 640 unless dropping through. The m_is_dead check makes this block run only once.
            if ((m_health <= 0 || Y > 640 && false == m_dissappear) && m_is_dead == 0)
            {
                DropSoul(Center);
                AwardScore();
                EffectsHandler.Create(Center.X, Center.Y, m_explosion_size, EffectsHandler.EffectType.Explosion);
                HitBox.Enabled = false ;
                CurrentAnimation.SetSprite(SpriteManager.Get("spr_Punker_dead"));
                m_is_dead++;
            }
            else if (m_is_dead > 0)
            {
                // m_is_dead is 1 on the death step, so flashing begins when it reaches 12. The
                // body spins 0.01 per step and shifts by the camera's delta so it travels with the
                // view.
                m_is_dead++;
                if (m_is_dead > 11)
                {
                    ToggleFlash(m_is_dead);
                }
                CurrentAnimation.Rotation += 0.01f;
                m_game_pos.X += CameraManager.ActiveDelta.X;
            }
            else
            {

                if (!m_hurt_alarm.IsDone)
                {
                    ToggleFlash(m_hurt_alarm.Remaining.TotalMilliseconds);
                }
                else if (m_flashing)
                {
                    ToggleFlash(0);
                }

                // Gravity is on when the Punk is not on a surface, or while it jumps during a
                // drop-through. Otherwise its weight is zero so it rests on the floor.
                if ((m_on_surface == false || (m_dissappear == true && m_is_jumping == true)))
                {
                    m_weight = m_punk_weight;
                    m_in_air = true;
                }
                else
                {
                    m_weight = 0;
                }

                // Disables the Punk once its right edge is more than 33 units left of the camera's
                // left edge.
                float right_edge = X + CurrentAnimation.Width;
                if (right_edge <= (CameraManager.m_active.m_location.X - 33f))
                {
                    Enabled = false;
                }

                // Jumps when the centre is within one step's speed of the jump X; at speed 6, that
                // means within 6 units. It also keeps calling Jump while the crouch delay counts
                // through 1 to 15.
                if ((Math.Abs(m_jump_pos.X - Center.X) <= m_speed.X) || (m_jump_delay > 0 &&  m_jump_delay <= sm_jump_delay))
                {
                    if (!m_is_jumping)
                    {
                        Jump();
                    }
                }

                // Both the jump and land sequences begin with the crouch sprite, which halts
                // horizontal motion.
                if (CurrentAnimation.Sprite.Name == "spr_Punker_crouch")
                {
                    m_speed.X = 0;
                }
                else
                {
                    m_speed.X = m_punk_speed;

                    // Footsteps play only on the run sprite while grounded, on frames 0 and 2, and
                    // only when the frame has just changed.
                    if (CurrentAnimation.Sprite.Name == "spr_Punker" && m_last_frame != CurrentAnimation.CurrentFrame && m_on_surface)
                    {
                        if (CurrentAnimation.CurrentFrame == 0)
                        {
                            SoundManager.Play(m_sfx_foot_1);
                        }
                        else if (CurrentAnimation.CurrentFrame == 2)
                        {
                            SoundManager.Play(m_sfx_foot_2);
                        }
                    }
                }
            }
            // Cleared every step, so the next step sees a surface only if a new collision reports
            // one.
            m_on_surface = false;
            m_last_frame = CurrentAnimation.CurrentFrame;

            base.Step(gameTime);
        }


        public override void Initialise(string Parameters)
        {
            HitBox.Enabled = true;
            Enabled = true;
            float spawn_x = 0;
            float spawn_y = 0;
            string[] str_pos = Parameters.Split(',');
            // If x fails to parse, the Punk spawns at the camera's right edge (left edge plus
            // width). A y that fails to parse becomes 0.
            if (float.TryParse(str_pos[0], out spawn_x) == false)
            {
                spawn_x = CameraManager.m_active.m_location.X + CameraManager.ActiveWidth;
            }
            if (float.TryParse(str_pos[1], out spawn_y) == false)
            {
                spawn_y = 0;
            }
            X = spawn_x;
            Y = spawn_y;

            m_curr_jumps = 0;
            m_dissappear = false;
            m_is_jumping = false;
            m_on_surface = false;
            m_is_dead = 0;
            m_last_frame = 0;

            m_collisions.Clear();

            // These use float.Parse, so five comma-separated fields are needed. A missing or
            // malformed field throws.
            m_jump_pos.X = float.Parse(str_pos[2]);
            m_jump_pos.Y = float.Parse(str_pos[3]);
            m_punk_weight = float.Parse(str_pos[4]);

            
            m_weight = m_punk_weight;
            m_force = Vector2.Zero;
            MoveThroughSurfaces = true;

            m_punk_speed = 6;
            // Spawning more than 160 units left of the jump point makes the Punk run right,
            // flipped, with extra speed. For example, a ScrollSpeed of 4 gives 6 + 4 + 2 = 12.
            if (m_game_pos.X + 160 < m_jump_pos.X)
            {
                m_direction.X = 1;
                CurrentAnimation.Flip = SpriteEffects.FlipHorizontally;
                m_punk_speed += VariableSettings.ScrollSpeed + 2;
            }
            else
            {
                m_direction.X = -1;
                CurrentAnimation.Flip = SpriteEffects.None;
            }
            m_speed.X = m_punk_speed;

            m_jump_delay = 0;

            m_jump_animation = new Sprite [2] { SpriteManager.Get("spr_Punker_crouch"), SpriteManager.Get("spr_Punker_jump") };
            m_land_animation = new Sprite[2] { SpriteManager.Get("spr_Punker_crouch"), SpriteManager.Get("spr_Punker") };

            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Punker"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.Visible = true;
            CurrentAnimation.Rotation = 0.0f;

            m_flashing = false;
            m_health = 20f;


            CurrentAnimation.Play();

            base.Initialise(Parameters);
        }


        /// <summary>
        /// Death is not handled here; Step detects health at or below zero on its next run.
        /// </summary>
        public override void TakeHit(float Damage, Vector2 Location)
        {


            m_hurt_alarm.ReStart();

            m_health -= Damage;

            base.TakeHit(Damage, Location);
        }


        public void Jump()
        {
            // Only the first call, made while grounded, starts the crouch-then-jump sequence.
            if (m_jump_delay == 0 && m_on_surface)
            {
                CurrentAnimation.SetSequence(m_jump_animation, null);
            }

            // When starting on the ground, calls 1 to 15 only crouch and the 16th applies the
            // force. An airborne Punk, for example after a sideways contact, is launched on the
            // first call.
            if (++m_jump_delay > sm_jump_delay || m_in_air)
            {
                m_is_jumping = true;
                m_in_air = true;
                m_force.Y = -30;
                m_weight = m_punk_weight;
                m_curr_jumps++;
            }
        }
    }
}
