/*
 * Turret is a stationary enemy that owns a TurretBlast and cycles it between a laser-dot sight and
 * a beam by toggling the blast's hit box. Initialise sets position and facing from "x,y[,dir]" and
 * passes the same facing word to the blast, which starts on the sight sprite. Step counts
 * m_current_laser down; each time it runs out the hit box flips, giving 35 steps with it on and 70
 * with it off, and the turret animation plays forward or in reverse to match. When the reversed
 * beam reaches frame 0 the blast goes back to the sight sprite.
 */
using Engine.Graphics;
using Engine.Lists;
using Engine.Objects;
using Engine.Physics;
using Engine.Utilities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Shmup.Game.Objects;
using System;
using System.Collections.Generic;

namespace Shmup.Game.Actors.Enemies
{
    class Turret : Enemy
    {
        #region Field Region

        protected TurretBlast m_blast;

        private static int sm_turret_count = 0;
        /// <summary>
        /// Steps the beam stays on; the off phase lasts twice this.
        /// </summary>
        protected static int sm_laser_interval = 35;
        protected int m_current_laser;
        protected Sprite m_spr_turret;
        protected Sprite m_spr_beam;
        protected Sprite m_spr_laser_dots;
        protected SoundEffect m_sfx_blast;
        #endregion Field Region

        #region Constructor Region

        public Turret(string Parameters) : base(Parameters)
        {
            m_type = "Turret";
            m_explosion_size = 0.8f;
            m_weight = 0;
            m_sfx_blast = SoundManager.Get("sfx_Laser_Blast");
            m_blast = new TurretBlast(this);
            Children.Add(m_blast);
            CurrentAnimation.Layer = 9;
            m_basic_type = BasicTypes.Actor;
           sm_turret_count++;

           // The soul from the base enemy is taken out of ObjectManager and dropped.
           ObjectManager.Remove(m_soul);
           m_soul = null;
        }
        #endregion Constructor Region

        #region Method Region

        public override void Initialise(string Parameters)
        {
            Enabled = true;
            m_health = 10;
            // The first toggle comes 35 steps after Initialise.
            m_current_laser = sm_laser_interval;

            float pos_x = 0.0f;
            float pos_y = 0.0f;

            // Parameters are "x,y[,dir]". Coordinates that fail to parse become 0. Without a
            // known third value the turret and its blast keep the facing they had.
            string[] strargs = Parameters.Split(',');
            float.TryParse(strargs[0], out pos_x);
            float.TryParse(strargs[1], out pos_y);
            m_game_pos.X = pos_x;
            m_game_pos.Y = pos_y;

            if (strargs.Length > 2)
            {
                switch (strargs[2].Trim())
                {
                    // Down points m_direction to Y -1 with the sprite flipped, Up to Y 1, and Left
                    // to X -1 with the sprite turned -90 degrees.
                    case "Down":
                        m_direction.X = 0;
                        m_direction.Y = -1;
                        CurrentAnimation.Flip = SpriteEffects.FlipVertically;
                        CurrentAnimation.Rotation = 0;
                        break;
                    case "Up":
                        m_direction.X = 0;
                        m_direction.Y = 1;
                        CurrentAnimation.Flip = SpriteEffects.None;
                        CurrentAnimation.Rotation = 0;
                        break;
                    case "Left":
                        m_direction.X = -1;
                        m_direction.Y = 0;
                        CurrentAnimation.Flip = SpriteEffects.None;
                        CurrentAnimation.Rotation = MathHelper.ToRadians(-90);
                        break;
                    default:
                        break;
                }
            }

            m_spr_turret = SpriteManager.Get("spr_Turret");
            m_spr_beam = SpriteManager.Get("spr_Turret_Blast");
            m_spr_laser_dots = SpriteManager.Get("spr_turret_yellow_dot_sight");

            CurrentAnimation.SetSprite(m_spr_turret);
            CurrentAnimation.Pivot = new Vector2(CurrentAnimation.Width / 2, CurrentAnimation.Height / 2);
            CurrentAnimation.OnFinish = Animation.Finish.None;
            CurrentAnimation.FrameDelay = 7;
            CurrentAnimation.Visible = true;
            CurrentAnimation.Stop();
            // The blast gets the trimmed facing word, or an empty string if none was given.
            m_blast.Initialise(strargs.Length > 2 ? strargs[2].Trim() : "");
            m_blast.SetSprite(m_spr_laser_dots);
            m_blast.Enabled = true;

            base.Initialise(Parameters);
        }

        public override void Step(GameTime gameTime)
        {
            if (--m_current_laser <= 0)
            {
                // Each expiry flips the beam on or off.
                m_blast.HitBox.Enabled = !m_blast.HitBox.Enabled ;
                if (m_blast.HitBox.Enabled)
                {
                    CurrentAnimation.SetSprite(m_spr_turret);
                    CurrentAnimation.ActiveModifier = Animation.Modifier.None;
                    CurrentAnimation.Play();
                    m_current_laser = sm_laser_interval;
                    CurrentAnimation.FrameDelay = 4;
                    m_blast.CurrentAnimation.ActiveModifier = Animation.Modifier.None;
                    m_blast.CurrentAnimation.OnFinish = Animation.Finish.Repeat;
                    m_blast.CurrentAnimation.FrameDelay = 4;
                    m_blast.SetSprite(m_spr_beam);
                    m_blast.CurrentAnimation.Stop();
                    m_blast.CurrentAnimation.Play();
                    // The blast sound plays only when the turret's screen X is between -80 and
                    // 1040.
                    Vector2 p = ScreenPos;
                    if(p.X > -80 && p.X < 1040)
                    {
                    SoundManager.Play(m_sfx_blast);
                    }
                }
                else
                {
                    CurrentAnimation.FrameDelay = 3;
                    CurrentAnimation.SetSprite(m_spr_turret);
                    CurrentAnimation.ActiveModifier = Animation.Modifier.Reverse;
                    CurrentAnimation.Play();
                    // The off phase lasts 70 steps.
                    m_current_laser = sm_laser_interval * 2;
                    m_blast.CurrentAnimation.ActiveModifier = Animation.Modifier.Reverse;
                    m_blast.CurrentAnimation.OnFinish = Animation.Finish.None;
                    m_blast.CurrentAnimation.FrameDelay = 7;
                    m_blast.CurrentAnimation.Stop();
                    // The beam plays backward from frame 3 with no repeat, so it winds down to
                    // frame 0.
                    m_blast.CurrentAnimation.CurrentFrame = 3;
                    m_blast.CurrentAnimation.Play();
                }
                // The bounding box is kept in line with the hit box.
                m_blast.BoundingBox.Enabled = m_blast.HitBox.Enabled;
            }

            // Once the reversed beam reaches frame 0, the sight sprite comes back and plays
            // forward.
            if (m_blast.CurrentAnimation.ActiveModifier == Animation.Modifier.Reverse
                && m_blast.CurrentAnimation.CurrentFrame == 0)
            {
                m_blast.SetSprite(m_spr_laser_dots);
                m_blast.CurrentAnimation.ActiveModifier = Animation.Modifier.None;
                m_blast.CurrentAnimation.Stop();
                m_blast.CurrentAnimation.Play();
            }

            base.Step(gameTime);
        }
        #endregion Method Region
    }
}
