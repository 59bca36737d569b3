using System;
using Microsoft.Xna.Framework;
using Engine.Graphics;
using Engine.Lists;
using Engine.Physics;
using Engine.Objects;


namespace Shmup.Game.Actors.Enemies
{
    /// <summary>
    /// The boss's head. It plays a roar, passes damage on to the owner, and flags Done when the
    /// roar ends.
    /// </summary>
    class SGHead : Enemy
    {
        //-----------------------------------------------
        // Owner
        protected SoulGrinder m_owner;

        // Alternate sprites
        protected Sprite m_short_roar;
        protected Sprite m_long_roar;

        // Health alarm
        protected Engine.Utilities.Alarms.Alarm m_hurt_alarm;

        // Done
        protected bool m_done;


        /// <summary>
        /// Constructor.
        /// </summary>

        public SGHead(SoulGrinder Owner)
            : base(null)
        {
            m_owner = Owner;

            // Set Type
            m_type = Owner.Type;

            // Bounding box
            m_bounding_box = new Engine.Objects.BoundingBox(this, Engine.Objects.BoundingBox.BoxType.Bounding, 250, 290, -125, -250);
            // The hit box is 290 tall when idle and stretches to 485 while a roar plays. Step
            // updates it every frame.
            m_hit_box = new Engine.Objects.BoundingBox(this, Engine.Objects.BoundingBox.BoxType.Hit, 250, 290, -125, -250);
            Weight = 0;
            MoveThroughSurfaces = true;

            // Sprites
            m_short_roar = SpriteManager.Get("spr_soulgrinder_bighead_short");
            m_long_roar = SpriteManager.Get("spr_soulgrinder_bighead_long");

            // Set initial sprite
            CurrentAnimation.Layer = 30;
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_soulgrinder_bighead"));
            CurrentAnimation.Positioning = Engine.Graphics.Animation.AnimationPositioning.Center;
            CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.None;

            m_points = 500;
            m_name = "obj_SoulGrinder_Bighead";

            m_hurt_alarm = Engine.Utilities.Alarms.New(m_name, 0, 0, 200, false);

            // The head is not a soul, so the base-created soul is removed.
            ObjectManager.Remove(m_soul);
            m_soul = null;
        }


        /// <summary>
        /// Dispose.
        /// </summary>

        public override void Dispose()
        {
            // Removes the hurt alarm by name, on the game thread when the head is removed.
            Engine.Utilities.Alarms.Remove(m_hurt_alarm.Name);

            base.Dispose();
        }


        //-------------------------------------------------------------
        // COLLISION RESPONSE

        
        /// <summary>
        /// Take damage from hits from gameobjects.
        /// </summary>

        override public void TakeHit(float Damage, Vector2 Location)
        {
            // Restart alarm
            m_hurt_alarm.ReStart();

            // Take the damage - I always forget that boss paramters are called
            // Health when dealing with enemies...
            m_health -= Damage;
            
            // More bossy hacks
            m_owner.Health -= Damage;

            // Call base
            base.TakeHit(Damage, Location);
        }


        //-------------------------------------------------------------
        // GAME LOGIC

        /// <summary>
        /// Step.
        /// </summary>

        public override void Step(GameTime gameTime)
        {
            if (!m_hurt_alarm.IsDone)
            {
                // The head flashes for the 200 ms after each hit.
                ToggleFlash(m_hurt_alarm.Remaining.TotalMilliseconds);
            }
            else
            {
                if (m_flashing)
                    ToggleFlash(0);
            }

            // Scroll
            m_game_pos.X += CameraManager.m_active.m_delta.X;

            // Done?
            if (!CurrentAnimation.IsPlaying)
            {
                // Because OnFinish is None, the animation stops at the end of the roar, and that
                // stop is what sets Done.
                m_hit_box.Height = 290;
                m_done = true;
            }
            else
            {
                m_hit_box.Height = 485;
            }
            // The bounding box is kept the same height as the hit box.
            m_bounding_box.Height = m_hit_box.Height;

            // Call base
            base.Step(gameTime);
        }

        
        /// <summary>
        /// Initialise.
        /// </summary>

        public override void Initialise(string Parameters)
        {
            // Set animation
            if (Parameters == "short")
            {
                // Any parameter other than "short", including null, plays the long roar.
                CurrentAnimation.SetSprite(m_short_roar);
            }
            else
            {
                CurrentAnimation.SetSprite(m_long_roar);
            }

            // Play
            CurrentAnimation.Stop();
            CurrentAnimation.Play();
            Enabled = true;

            // Done is cleared so the owner can wait for this roar to finish.
            m_done = false;

            // Call base
            base.Initialise(Parameters);
        }


        // Done
        
        public bool Done
        {
            get { return m_done; }
            set { m_done = value; }
        }
    } // End of class
} // End of namespace
