/*
 * Draws a ground shadow under an owning actor. Each step the shadow follows the owner's centre X,
 * and surface collisions pick the nearest surface below the owner to rest on. HandleCollision
 * records that surface. Step then places the shadow just above it, sizes it from how high the
 * owner is over it, and clears the choice again at the end, so a surface must be reported in every
 * cycle for the shadow to stay visible. Initialise supplies the maximum scale and must run before
 * the shadow is used.
 */
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Lists;
using Microsoft.Xna.Framework;
using Engine.Graphics;

namespace Shmup.Game.Actors
{
    public class Shadow : Actor
    {
        protected Actor m_owner;
        protected BoundingBox m_box;
        /// <summary>
        /// Scale drawn when the owner's reference corner is level with the shadow; it is parsed
        /// from Initialise's parameter string.
        /// </summary>
        protected float m_max_scale;
        protected Surface m_target_surface;
        protected bool m_new_surface;

        public Shadow(Actor Owner)
        {
            m_weight = 0;
            m_owner = Owner;
            m_new_surface = true;

            // Prefers the owner's bounding box and falls back to its hit box; Step tries this
            // again if both were null at construction.
            m_box = Owner.BoundingBox == null ? Owner.HitBox : Owner.BoundingBox;
            m_basic_type = BasicTypes.Actor;

            // Tall, narrow collision box that lets surfaces under the owner be reported; Step
            // moves its offset each time the shadow drops onto a surface.
            m_bounding_box = new BoundingBox(this, BoundingBox.BoxType.Bounding, 10, 640, 0, 0);
        }

        public override void Step(GameTime gameTime)
        {
            m_game_pos.X = m_owner.Center.X;

            if (m_target_surface != null)
            {
                CurrentAnimation.Visible = true;

                if (m_new_surface)
                {
                    if (m_box == null)
                    {
                        m_box = m_owner.BoundingBox == null ? m_owner.HitBox : m_owner.BoundingBox;
                    }

                    m_game_pos.Y = m_target_surface.Y - 10;// ground is 75 but origin is 45 and above center by 10 looks nicer
                    // Example: owner corner at Y 300 and surface at Y 410 put the shadow at Y 400,
                    // giving 0.75, so a maximum scale of 2 draws at 1.5. The lower the owner
                    // comes, the larger the shadow, and beyond 1.2 it is hidden.
                    float scale_factor = m_box.m_corners[3].Y / m_game_pos.Y;

                    CurrentAnimation.Scale = m_max_scale * scale_factor;

                    if (CurrentAnimation.Scale < 0)
                    {
                        CurrentAnimation.Scale = 0;
                    }

                    if (scale_factor > 1.2f)
                    {
                        CurrentAnimation.Visible = false;
                    }

                    // Offsets the box by minus the new Y, so the box does not follow the shadow
                    // down onto the surface.
                    m_bounding_box.OffsetY = -m_game_pos.Y;

                    m_new_surface = false;
                }
            }
            else
            {
                CurrentAnimation.Visible = false;
                m_new_surface = true;
            }

            m_target_surface = null;// reset every cycle ensure we handle at least 1 collision
            
            base.Step(gameTime);
        }

        public override void HandleCollision(Engine.Physics.Collision Collision)
        {
            if (Collision.Subject.BasicType == BasicTypes.Surface)
            {
                Surface surface = (Surface)Collision.Subject;

                // Only surfaces below the owner count, and of those the nearest wins; the same
                // surface again does not force the scale to be worked out afresh.
                if (m_target_surface != surface && surface.Y > m_owner.Y &&
                    (m_target_surface == null || surface.Y < m_target_surface.Y))
                {
                    m_target_surface = surface;
                    // Step nulls the target after each use, so the first qualifying collision of
                    // every cycle lands here and the scale is worked out again that cycle.
                    m_new_surface = true;
                }
            }
        }

        public override void Initialise(string Parameters)
        {
            // float.Parse throws unless Parameters is a plain number, so the whole parameter
            // string is the maximum scale.
            m_max_scale = float.Parse(Parameters);
            Enabled = true;

            m_target_surface = null;
            m_new_surface = true;

            base.Initialise(Parameters);
        }
    }
}
