/*
 * Runs a motorbike enemy that rides in from one side, stops at a fixed spot on screen while the
 * camera scrolls, tilts its sprite step by step and then boosts away. Initialise reads the start
 * point and side from its parameter string and sets the entry speed. Step then switches between
 * holding still, tilting and boosting, using m_current_wait and m_bike_rotation as its counters.
 * Initialise has to run before Step, because it sets the facing that the on-screen test reads.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Utilities;
using static Engine.Utilities.Alarms;
using Engine.Lists;
using Engine.Graphics;
using Engine.Physics;

namespace Shmup.Game.Actors.Enemies
{
    class Bike : Enemy
    {
        /// <summary>
        /// Number of on-screen steps to hold before the tilt begins; every bike shares this value.
        /// </summary>
        static protected int m_thrust_wait = 10;
        /// <summary>
        /// Horizontal speed used both on entry and on boost; a right-facing bike adds the scroll
        /// speed on top.
        /// </summary>
        static protected float sm_bike_speed = 20;

        protected Vector2 m_start_position;
        protected float m_bike_rotation = 0;
        protected int m_current_wait;
        protected bool m_boost = false;
        /// <summary>
        /// 0 for a bike moving left and 1 for one moving right; it picks the on-screen edge test
        /// and the sign of the tilt.
        /// </summary>
        protected int m_facing;
        protected Player m_player_ref;

        SoundEffect m_sfx_bike = null;
        SoundEffect m_sfx_ricochet = null;

        public Bike(string Parameters)
            : base(Parameters)
        {
            m_type = "Bike";
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 295, 100, 25, 95);
            m_player_collision = new BoundingBox(this, BoundingBox.BoxType.Hit, 212, 88, 32, 103);
            Weight = 0;

            CurrentAnimation.SetSprite(SpriteManager.Get("spr_biker"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.Pivot = new Vector2(CurrentAnimation.Width / 2, CurrentAnimation.Height / 2);
            CurrentAnimation.Layer = 27;
            
            m_explosion_size = 1.0f;
            m_stop_bullet = false;

            m_sfx_bike = SoundManager.Get("sfx_Biker");
            m_sfx_ricochet = SoundManager.Get("sfx_Ricochet");

            m_points = 250000;

            //no souls for this one
            ObjectManager.Remove(m_soul);
            m_soul = null;
        }

        public override void HandleCollision(Collision Collision)
        {
            // A player bullet only adds a ricochet sound here, and the base class still handles
            // every collision afterwards.
            if (Collision.Subject.Name == "obj_Player_Bullet") 
            {
                SoundManager.Play(m_sfx_ricochet);
            }

            base.HandleCollision(Collision);
        }

        public override void Step(GameTime gameTime)
        {
            // Each direction has its own edge: a left-moving bike counts as on screen once its
            // screen X is below 760, and a right-moving one once it is past -145.
            bool on_screen = (m_facing == 0 ? ScreenPos.X < 760 : ScreenPos.X > -145);

            if (on_screen && !m_boost)
            {
                // Zeroing the speed and adding the camera's movement keeps the bike at the same
                // screen position while it waits and tilts.
                m_speed.X = 0;
                m_game_pos.X += CameraManager.ActiveDelta.X;
                
                // This is a post-decrement, so with a wait of 10 the test fails for 11 steps (10
                // down to 0) and tilting starts on the 12th. That same step leaves the counter at
                // -2, so the engine sound plays just once.
                if (m_current_wait-- < 0)
                {
                    if (m_current_wait == -2)
                    {
                        SoundManager.Play(m_sfx_bike);
                    }

                    m_bike_rotation += 2;
                   
                    // The tilt grows by 2 per step, so it passes 35 on the 18th tilting step (at
                    // 36) and the boost starts.
                    if (m_bike_rotation > 35)
                    {
                        m_boost = true;
                        m_speed.X = sm_bike_speed;
                        // A right-facing bike boosts at 20 plus the scroll speed, the same
                        // adjustment Initialise makes for its entry.
                        if (m_facing == 1) { m_speed.X += VariableSettings.ScrollSpeed; }
                    }
                }
            }
            else
            {
                // When off screen or boosting, the tilt falls by 4 per step; from 36 it reaches
                // exactly 0 after 9 steps.
                if (m_bike_rotation > 0)
                {
                    m_bike_rotation -= 4;
                }
                else
                {
                    m_bike_rotation = 0;
                }
            }

            // Rounds the tilt down to a multiple of 5 degrees, so for example 34 is drawn as 30
            // degrees.
            CurrentAnimation.Rotation = MathHelper.ToRadians((int)(m_bike_rotation / 5) * 5);
            
            // The sprite is flipped for right-facing bikes, so the angle is negated to tilt the
            // mirrored image the matching way.
            if (m_facing == 1) { CurrentAnimation.Rotation = -CurrentAnimation.Rotation; }

            base.Step(gameTime);
        }

        public override void Initialise(string Parameters)
        {
            // Expects "x,y,side". float.Parse throws on an unreadable number, and any side other
            // than "Right" gives a left-moving bike.
            string[] Pars = Parameters.Split(',');
            m_game_pos.X = float.Parse(Pars[0]);
            m_game_pos.Y = float.Parse(Pars[1]);

            m_speed.X = sm_bike_speed;

            if (Pars[2].Trim() == "Right")
            {
                CurrentAnimation.Flip = SpriteEffects.FlipHorizontally;
                m_facing = 1;
                m_speed.X += VariableSettings.ScrollSpeed;
                m_direction.X = 1; 
            }
            else
            {
                CurrentAnimation.Flip = SpriteEffects.None; 
                m_facing = 0;
                m_direction.X = -1;
            }

            m_direction.Y = 0;
            CurrentAnimation.Rotation = 0;
            m_bike_rotation = 0;

            m_start_position = Location;

            m_player_ref = (Player)ObjectManager.GetObject("obj_Player");

            // Resetting the wait, tilt and boost lets a re-initialised bike run its whole sequence
            // again.
            m_current_wait = m_thrust_wait;
            m_boost = false;

            m_health = 100000;
            Enabled = true;

            // Runs once per Initialise call, so each reuse of the same bike lowers the count
            // again.
            ScoreKeeper.MaxEnemies--;

            base.Initialise(Parameters);
        }
    }
}
