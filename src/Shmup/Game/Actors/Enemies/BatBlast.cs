/*
 * Drives a bat's falling projectile: each bat owns one instance and re-arms it through Initialise
 * at the bat's center, moving down and along with the scroll. While active it leaves an
 * energy-trail particle every fourth step. When it touches the player, it reports the parent bat
 * as the attacker and disables itself at once. When it touches a surface, it freezes in a fade
 * animation with its boxes off, and Step disables it once that animation stops.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Engine.Utilities;
using static Engine.Core;
using Engine.Graphics;
using Engine.Lists;
using Engine.Physics;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Shmup.Game;
using Shmup.Game.Actors;

namespace Shmup.Game.Actors.Enemies
{
    class BatBlast : Actor
    {
        protected static int sm_bat_blast_count = 0;

        /// <summary>
        /// The owning bat, passed to the player as the enemy that struck them.
        /// </summary>
        protected Bat m_parent;
        protected int m_trail_interval;
        
        public BatBlast(Bat Parent)
            : base("")
        {
            m_parent = Parent;
            
            m_bounding_box = new BoundingBox(this, BoundingBox.BoxType.Bounding, 43.0f, 43.0f, 17.0f, 43.0f);
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 43.0f, 43.0f, 17.0f, 43.0f);
            
            Weight = 0.0f;
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Bat_Blast"));
            CurrentAnimation.Layer = 99;
            m_basic_type = BasicTypes.Actor;

            sm_bat_blast_count++;
        }

        public override void HandleCollision(Collision Collision)
        {
            // Player contact is reported with the parent Bat as the enemy, not this blast.
            if (Collision.Subject.Name == "obj_Player")
            {
                ((Player)Collision.Subject).HitEnemy(m_parent, Collision.Intersection, Collision.ApproachDirection);
                Enabled = false;
            }
            else if (Collision.Subject.BasicType == BasicTypes.Surface)
            {
                // On a surface it stops and turns off both boxes so it cannot hit again; Step
                // disables it when the fade stops playing.
                m_speed = Vector2.Zero;
                m_direction = Vector2.Zero;
                CurrentAnimation.FrameDelay = 3.0f;
                CurrentAnimation.OnFinish = Animation.Finish.Disappear;
                CurrentAnimation.SetSprite(SpriteManager.Get("spr_Blast_fade"));
                
                HitBox.Enabled = false;
                BoundingBox.Enabled = false;
            }

            base.HandleCollision(Collision);
        }

        #region Attributes

        public override void Step(GameTime gameTime)
        {
            // The pre-increment must pass 3, so the counter goes 1, 2, 3, 4, emits one trail and
            // resets: one trail per 4 steps.
            if (++m_trail_interval > 3)
            {
                // The final argument, 5, replaces the particle's default frame delay.
                EffectsHandler.Create(Center.X, Center.Y, 1.0f, EffectsHandler.EffectType.EnergyTrail, 5);
                m_trail_interval = 0;
            }

            if (!m_hit_box.Enabled && !CurrentAnimation.IsPlaying)
                Enabled = false;

            base.Step(gameTime);
        }

        #endregion
        #region Initialisation

        public override void Initialise(String Parameters)
        {
            // Spawns at the bat's current center, so the bat's position must be up to date before
            // this runs.
            Center = m_parent.Center;

            Enabled = true;
            CurrentAnimation.Play();
            HitBox.Enabled = true;

            m_direction.X = 1;
            m_direction.Y = 1;
            m_speed.Y = 10;
            m_speed.X = VariableSettings.ScrollSpeed;
            // Sprite and looping are restored because a surface hit leaves the fade sprite set
            // with Disappear on finish.
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Bat_Blast"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            
            CurrentAnimation.FrameDelay = 5.0f;
            CurrentAnimation.Play();
            HitBox.Enabled = true;
            BoundingBox.Enabled = true;

            m_trail_interval = 0;

            base.Initialise(Parameters);
        }

        #endregion
    }
}
