using System.Linq;

using Engine.Graphics;
using Engine.Physics;
using Engine.Objects;
using Engine.Input;
using Engine.Lists;
using static Engine.Core;
using Engine.Utilities;
using static Engine.Utilities.Alarms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;


using BoundingBox = Engine.Objects.BoundingBox;


namespace Shmup.Game.Actors
{
    /// <summary>
    /// The basic player bullet
    /// </summary>
    public class PlayerBullet : Actor
    {
        #region FIELDS
        /// <summary>
        /// Life of the shot before it dissolves and dies
        /// </summary>
        protected int m_life;

        /// <summary>
        /// bullet impact sound effects
        /// </summary>
        protected SoundEffect[] m_impacts;

        protected bool m_got_sfxs;

        protected Vector2 m_dup_offset;
        #endregion

        #region METHODS
        /// <summary>
        /// Constructs our bullet
        /// </summary>
        public PlayerBullet()
            : base("obj_Player_Bullet")
        {
            // set bounding and hit boxes
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 40, 40, -22, -22);
            // Hit box is larger than the bounding box; Fire resizes both per powerup.
            m_bounding_box = new BoundingBox(this, BoundingBox.BoxType.Bounding, 32, 32, -14, -14);

            m_dup_offset = new Vector2(20, -15);

            m_got_sfxs = false;

            this.m_weight = 0.0f;
            m_speed.X = 50;
            m_speed.Y = 50;

            m_impacts = new SoundEffect[3];

            this.m_basic_type = GameObject.BasicTypes.Actor;
            CurrentAnimation.OnFinish = Animation.Finish.None;
            this.CurrentAnimation.Layer = 14;
            this.CurrentAnimation.Pivot = new Vector2(14, 14);
            this.CurrentAnimation.Positioning = Animation.AnimationPositioning.Center;

            // disable
            Enabled = false;
        } // PlayerBullet()

        /// <summary>
        /// Updates the life of our bullet
        /// </summary>
        /// <param name="gameTime">The XNA gamtetime the object's specific updates can be made to</param>
        public override void Step( GameTime gameTime)
        {
            // lifespan
            if ((--this.m_life) < 0)
            {
                // m_life is decremented twice a frame when still alive, so the 60 set in Fire
                // lasts about 30 frames.
                this.Enabled = false;
            }
            else if ((--this.m_life) <= 55)
            {
                // The bullet is hidden on the frame it fires and appears once life drops to 55 or
                // less.
                CurrentAnimation.Visible = true;
            }

            if (ScreenPos.X >= Renderer.BufferWidth)
            {
                Enabled = false;
            }

            // rotation
            if (SaveLoadHelper.ActivePowerup != 1)
            {
                // Spins 0.61 rad a frame, wrapped near 2π; the powerup 1 bullet does not rotate.
                if ((CurrentAnimation.Rotation += 0.61086524f) > 6.30f)
                {
                    CurrentAnimation.Rotation -= 6.3f;
                }
            }


            // call the parent's step method
            base.Step(gameTime);
        } // Step()

        /// <summary>
        /// Fires our bullet to a specific start location
        /// </summary>
        /// <param name="StartLocation">The start locaiton to fire the bullet from</param>
        public void Fire(Vector2 StartLocation)
        {
            // Impact sounds are loaded on first fire, not in the constructor.
            if (!m_got_sfxs)
            {
                for (int i = 0; i < m_impacts.Length; ++i)
                {
                    m_impacts[i] = SoundManager.Get("sfx_Bullet_Impact_" + (i + 1));
                }
                m_got_sfxs = true;
            }
            // Shifts the spawn 100 left of the gun point.
            StartLocation.X -= 100;

            // position at start
            m_game_pos = StartLocation;

            // setup direction and life
            m_direction.X = 1;
            m_direction.Y = 0;
            m_life = 60;

            // new Vector for speed
            this.m_speed.X = 50;
            this.m_speed.Y = 50;

            // reset rotation
            CurrentAnimation.Rotation = 0;

            CurrentAnimation.Visible = false;

            // enable the bullet
            this.Enabled = true;

            if (SaveLoadHelper.ActivePowerup == 1)
            {
                CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player_Bulletfire"));
                m_bounding_box.Width = 64;
                m_bounding_box.Height = 64;
                m_hit_box.Width = 80;
                m_hit_box.Height = 80;
            }
            else
            {
                CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player_Bullet"));
                m_bounding_box.Width = 32;
                m_bounding_box.Height = 32;
                m_hit_box.Width = 40;
                m_hit_box.Height = 40;

            }

            // The boxes must be updated after the size change so the new extents apply to this
            // shot.
            m_bounding_box.Update();
            m_hit_box.Update();

            // enable hit boxes
            m_hit_box.Enabled = true;
        } // Fire()

        /// <summary>
        /// Pops the bullet when it hits a platform or object
        /// </summary>
        /// <param name="PopX">The x location the pop occurs at</param>
        /// <param name="PopY">The Y locaiton the pop occurs</param>
        public void Pop(float PopX, float PopY)
        {
            this.Enabled = false;
            EffectsHandler.Create(this.Center.X - 40, this.Center.Y, 1, EffectsHandler.EffectType.Bullet_Flash);

            // GetInt(0, 3) must return 0 to 2 to index the three impact sounds.
            int index = RandomNumber.GetInt(0, 3);
            SoundManager.Play(m_impacts[index]);
        } // Pop()

        /// <summary>
        /// Upon collision with another actor or surface the bullet will be popped
        /// </summary>
        /// <param name="Collision">The bullet's collision</param>
        public override void HandleCollision(Collision Collision)
        {
            if (Collision.Subject.BasicType == BasicTypes.Surface)
            {
                this.Pop(Collision.Subject.BoundingBox.m_corners[0].X, this.Center.Y);
            }
            else
            {
                Actor Source = Collision.Subject;
                // Hits on the player are not passed on, so the bullets do not hit their own
                // shooter.
                if (Source.Name != "obj_Player")
                {
                    Collision.Subject = this;
                    Source.HandleCollision(Collision);
                }
            }

            base.HandleCollision(Collision);
        }

        #region PROPERTIES
        public int Life
        {
            get { return m_life; }
            set { m_life = value; }
        }
        #endregion
        #endregion
    }
}
