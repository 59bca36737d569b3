/*
 * A rocket owned by a Chopper. It stays disabled until the parent calls Initialise, passing either
 * "Drop" or another value. Initialise centres it on the parent and picks its orientation, hit box
 * and heading: straight down in Y for "Drop", otherwise along +X and moved 280 in Y. It then
 * copies the hit box into the bounding box and gives the rocket 200 steps of life. Step counts
 * that life down, trails smoke and checks the right screen edge. HandleCollision disables the
 * rocket on touching the player or a surface, so the parent can fire it again.
 */
#region Using Statements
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
    class ChopperMissile : Actor
    {
        /// <summary>
        /// Gives each missile a distinct object name; the base constructor reads the current value
        /// and the count is raised only at the end of the constructor.
        /// </summary>
        protected static int sm_chopper_missile_count = 0;

        protected Chopper m_parent;

        protected int m_life;
        protected bool m_drop;  //control direction of travel
        protected int m_smoke_interval;

        protected SoundEffect m_sfx_rocket_explode;
       
        public ChopperMissile(Chopper Parent) : base("obj_Chopper_Missile_" + sm_chopper_missile_count)
        {
            m_parent = Parent;

            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 100.0f, 60.0f, 0.0f, 20.0f);
            m_bounding_box = new BoundingBox(this, BoundingBox.BoxType.Bounding, 100.0f, 60.0f, 0.0f, 20.0f);
            Weight = 0;

            Enabled = false;

            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Choppah_missile"));
            CurrentAnimation.Pivot = new Vector2(80, 50);
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            // Drawn one layer below the parent chopper's sprite.
            CurrentAnimation.Layer = m_parent.CurrentAnimation.Layer - 1;
            
            m_sfx_rocket_explode = SoundManager.Get("sfx_Enemy_Death");

            sm_chopper_missile_count++;
        }

        public override void HandleCollision(Collision Collision)
        {
            // Damage to the player is attributed to the parent chopper, and the rocket vanishes
            // without an explosion; only surfaces get the explosion effect and sound.
            if (Collision.Subject.Name == "obj_Player")
            {
                ((Player)Collision.Subject).HitEnemy(m_parent, Collision.Intersection, Collision.ApproachDirection);
                Enabled = false;
            }
            else if (Collision.Subject.BasicType == GameObject.BasicTypes.Surface)
            {
                Enabled = false;
                EffectsHandler.Create(Center.X, Center.Y, 0.8f, EffectsHandler.EffectType.Explosion);
                SoundManager.Play(m_sfx_rocket_explode);
            }
            base.HandleCollision(Collision);
        }

        public override void Initialise(string Parameters)
        {
            Center = m_parent.Center;
            Enabled = true;

            // A strafing chopper passes null, which also takes this horizontal branch.
            if (Parameters != "Drop")  //anything other than "Drop" fires horizontally
            {
                CurrentAnimation.Flip = m_parent.CurrentAnimation.Flip;
                CurrentAnimation.Rotation = 0;
                m_drop = false;

                m_hit_box.Width = 100.0f;
                m_hit_box.Height = 60.0f;
                m_hit_box.OffsetX = 0.0f;
                m_hit_box.OffsetY = 20.0f;

                // Applied after Center is set, so the horizontal rocket starts 280 units away in Y
                // from the parent's centre.
                m_game_pos.Y += 280;
            }
            else
            {
                CurrentAnimation.Flip = SpriteEffects.None;
                CurrentAnimation.Rotation = MathHelper.ToRadians(270);
                m_drop = true;

                m_hit_box.Width = 60.0f;
                m_hit_box.Height = 100.0f;
                m_hit_box.OffsetX = 20.0f;
                m_hit_box.OffsetY = 0.0f;
            }
            CurrentAnimation.Play();
            
            // The bounding box is kept identical to the hit box so both match the chosen
            // orientation (wide for horizontal, tall for drop).
            m_bounding_box.OffsetX = m_hit_box.OffsetX;
            m_bounding_box.OffsetY = m_hit_box.OffsetY;
            m_bounding_box.Width = m_hit_box.Width;
            m_bounding_box.Height = m_hit_box.Height;
            HitBox.Enabled = true;
            BoundingBox.Enabled = true;
            HitBox.Update();
            BoundingBox.Update();

            if (m_drop)
            {
                m_direction.X = 0;
                m_direction.Y = 1;
                m_speed.X = 20;
            }
            else
            {
                m_direction.X = 1;
                m_direction.Y = 0;
                m_speed.X = 20;
            }

            // Both speed components are 20, but the direction vector is zero on one axis, so the
            // rocket moves on only one.
            m_speed.Y = m_speed.X;

            // Counted down in Step: at 200 the rocket is disabled on its 201st step, when the
            // count first goes below zero.
            m_life = 200;

            base.Initialise(Parameters);
        }

        public override void Step(GameTime gameTime)
        {
            if ((--m_life) < 0)
            {
                Enabled = false;
            }
            else if ((++m_smoke_interval > 3))
            {
                EffectsHandler.Create(Center.X, Center.Y, 1.0f, EffectsHandler.EffectType.Smoke);
                m_smoke_interval = 0;
            }
            //Check to be sure that the missile has not exited the screen
            else if (ScreenPos.X > 960.0f)
                Enabled = false;
            
            base.Step(gameTime);
        }
    }
}
