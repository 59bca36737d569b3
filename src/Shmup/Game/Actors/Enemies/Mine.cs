/*
 * An enemy that orbits a pivot point. Initialise reads "x,y,originX,originY", keeps the spawn
 * point as the angle-zero position, and starts a looped hum at volume 0. Each Step advances the
 * angle by m_speed.X degrees and rotates that spawn point about the origin. It turns the sprite by
 * the same angle and fades the hum by screen X. Touching the player damages the player, disables
 * the mine, stops the hum and shows an explosion.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Lists;
using Engine.Physics;
using Engine.Graphics;

#endregion

namespace Shmup.Game.Actors.Enemies
{
    class Mine : Enemy
    {
        #region "Declarations"

        /// <summary>
        /// The pivot of the orbit; the radius is the distance from here to m_start_pos.
        /// </summary>
        private Vector2 m_origin;
        private Vector2 m_start_pos;
        /// <summary>
        /// Degrees, wrapped in Step so it stays just above 0 to about 360.
        /// </summary>
        private float m_rot_angle;
        private static int sm_mines_count = 0;
        private int m_trail_interval;

        protected SoundEffectInstance m_sfx_mine_hum;

        #endregion

        public Mine(string Parameters) : base(Parameters)
        {
            // The 40 by 40 box is offset by -20 on each axis, half its size.
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 40, 40, -20, -20);
            m_type = "Mine";

            //Overwrite the default animation with the mine-specific one
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_mine"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.Pivot = new Vector2(CurrentAnimation.Width / 2, CurrentAnimation.Height / 2);
            CurrentAnimation.FrameDelay = 3;
            CurrentAnimation.Layer = 10;
            CurrentAnimation.Positioning = Animation.AnimationPositioning.Center;
            
            if (m_sfx_mine_hum == null || m_sfx_mine_hum.IsDisposed)
            {
                m_sfx_mine_hum = SoundManager.GetInstance("sfx_Mine_Hum");
                m_sfx_mine_hum.IsLooped = true;
            }
            m_basic_type = GameObject.BasicTypes.Actor;
            m_weight = 0.0f;

            sm_mines_count++;
        }

        public override void HandleCollision(Collision Collision)
        {
            if (Collision.Subject.Name == "obj_Player")
            {
                ((Player)Collision.Subject).HitEnemy(this, Collision.Intersection, Collision.ApproachDirection);
                Enabled = false;
                // A disabled mine no longer steps, so its looped hum is stopped here.
                m_sfx_mine_hum.Stop();
                EffectsHandler.Create(m_game_pos.X, m_game_pos.Y, 1.0f, EffectsHandler.EffectType.Explosion);
            }
        }
        
        public override void Step(GameTime gameTime)
        {
            // Example: start (100,0), origin (0,0), speed 2.1. After one step the angle is 2.1
            // degrees and the position about (99.93, 3.66).
            m_rot_angle += m_speed.X;

            double angleInRadians = MathHelper.ToRadians(m_rot_angle);

            double s = Math.Sin(angleInRadians);
            double c = Math.Cos(angleInRadians);

            // Standard 2D rotation of the fixed start point about the origin. Because it is
            // recomputed from the start point each step rather than the last position, no error
            // builds up over many turns.
            m_game_pos.X = (float)(c * (m_start_pos.X - m_origin.X) - s * (m_start_pos.Y - m_origin.Y) + m_origin.X);
            m_game_pos.Y = (float)(s * (m_start_pos.X - m_origin.X) + c * (m_start_pos.Y - m_origin.Y) + m_origin.Y);

            CurrentAnimation.Rotation = (float)angleInRadians;

            // Past 360 degrees the angle wraps by one full turn, keeping the overshoot, so the
            // next step carries on around the circle.
            if (m_rot_angle > 360)
            {
                m_rot_angle -= 360;
            }


            // Left of 320 on screen the hum fades by 0.03 a step and cuts to 0 at or below 0.4.
            // Elsewhere it rises by 0.03 and snaps to 1 from 0.96 up.
            if (ScreenPos.X < 320)
            {
                if (m_sfx_mine_hum.Volume > 0.4)
                {
                    m_sfx_mine_hum.Volume -= 0.03f;
                }
                else
                {
                    m_sfx_mine_hum.Volume = 0;
                }
            }
            else
            {
                if (m_sfx_mine_hum.Volume < 0.96)
                {
                    m_sfx_mine_hum.Volume += 0.03f;
                }
                else
                {
                    m_sfx_mine_hum.Volume = 1;
                }
            }

            base.Step(gameTime);
        }  //end Step()

        public override void Initialise(string Parameters)
        {
            // TryParse leaves 0 for an unreadable number, but fewer than four comma-separated
            // fields throws on indexing.
            HitBox.Enabled = true;
            Enabled = true;

            float x = 0;
            float y = 0;

            string[] pms = Parameters.Split(',');
            float.TryParse(pms[0], out x);
            float.TryParse(pms[1], out y);
            m_game_pos.X = x;
            m_game_pos.Y = y;

            float.TryParse(pms[2], out x);
            float.TryParse(pms[3], out y);
            m_origin.X = x;
            m_origin.Y = y;

            // Resetting the angle makes the orbit begin at the spawn point.
            m_start_pos = m_game_pos;
            m_rot_angle = 0;
           
            m_direction = Vector2.Zero;
            m_speed.X = 2.1f;  //degrees per step
            m_speed.Y = 2.1f;

            CurrentAnimation.Play();

            // Starting silent lets Step fade the hum in rather than start at full volume.
            m_sfx_mine_hum.Volume = 0;
            SoundManager.Play(m_sfx_mine_hum);

            ScoreKeeper.MaxEnemies--;

            base.Initialise(Parameters);
        }  //end Initialise()
    }
}
