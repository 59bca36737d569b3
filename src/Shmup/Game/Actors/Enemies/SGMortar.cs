/*
 * Moves a SoulGrinder mortar shot that first rises on a back layer with its hit box off, then
 * falls into play. Initialise places it relative to the camera with the background sprite on layer
 * 1, heading up at speed 6. Each Step scrolls it with the camera and leaves trail effects. Once
 * its Y is above -100, it turns into a falling shot that can hit.
 */
using System;
using Microsoft.Xna.Framework;
using Engine.Graphics;
using Engine.Lists;
using Engine.Objects;
using Engine.Physics;


namespace Shmup.Game.Actors.Enemies
{
    class SGMortar : Enemy
    {
        //-----------------------------------------------
        // Sprite
        protected Sprite m_back_blast;

        // Sprite
        protected Sprite m_blast;

        // Wait
        protected int m_wait;

        // Upwards?
        protected bool m_upwards;


        /// <summary>
        /// Constructor.
        /// </summary>

        public SGMortar()
            : base(null)
        {
            // Set Type
            m_type = "SoulGrinder";

            // Bounding box
            m_hit_box = new Engine.Objects.BoundingBox(this, Engine.Objects.BoundingBox.BoxType.Hit, 70, 70, -33, -30);
            Weight = 0;
            MoveThroughSurfaces = true;

            // Initialise sets the layer to 1 and the fall switches it to 30, so this value does
            // not last.
            CurrentAnimation.Layer = 0;

            // Sprites
            m_blast = SpriteManager.Get("spr_attack_soulball");
            m_back_blast = SpriteManager.Get("spr_attack_soulball_background");

            // Set initial sprite
            CurrentAnimation.SetSprite(m_blast);
            CurrentAnimation.Positioning = Engine.Graphics.Animation.AnimationPositioning.Center;
            CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.Repeat;

            m_name = "obj_SoulGrinder_SoulMortar";

            // Make it not a soul
            ObjectManager.Remove(m_soul);
            m_soul = null;
        }


        //-------------------------------------------------------------
        // GAME LOGIC

        /// <summary>
        /// Step.
        /// </summary>

        public override void Step(GameTime gameTime)
        {
            // Scroll
            m_game_pos.X += CameraManager.m_active.m_delta.X;
            
            if (m_upwards)
            {
                // While rising, the shot leaves a background blast effect every 6 steps, the first
                // after the 25 steps set by Initialise.
                if (--m_wait <= 0)
                {
                    EffectsHandler.Create(m_game_pos.X, m_game_pos.Y, 1f,
                        EffectsHandler.EffectType.SoulBlastBackground);
                    m_wait = 6;
                }
            }
            else
            {
                // While falling, the shot leaves a foreground SoulBlast effect every 8 steps.
                if (--m_wait <= 0)
                {
                    EffectsHandler.Create(m_game_pos.X, m_game_pos.Y, 1f,
                        EffectsHandler.EffectType.SoulBlast);
                    m_wait = 8;
                }
            }

            // Switch once off the play area
            if (m_game_pos.Y < -100 && m_upwards)
            {
                // Clearing m_upwards makes this a one-time switch. From then on the shot falls at
                // speed 15, can hit, and draws on layer 30 with the normal sprite.
                m_upwards = false;
                m_direction.Y = 1;
                m_speed.Y = 15;
                HitBox.Enabled = true;
                CurrentAnimation.Layer = 30;
                CurrentAnimation.SetSprite(m_blast);
            }

            // Call base
            base.Step(gameTime);
        }
        
        
        /// <summary>
        /// Initialise.
        /// </summary>

        public void Initialise(Vector2 Pos)
        {
            // Pos is an offset from the camera's location, not a world position.
            m_game_pos = CameraManager.m_active.m_location + Pos;

            CurrentAnimation.SetSprite(m_back_blast);
            CurrentAnimation.Layer = 1;
            CurrentAnimation.Stop();
            CurrentAnimation.Play();
            Enabled = true;

            // While it rises in the background, the shot cannot hit anything.
            HitBox.Enabled = false;
            m_upwards = true;

            m_direction.Y = -1;
            m_speed.Y = 6;
            m_wait = 25;

            // Call base
            base.Initialise(null);
        }
    } // End of class
} // End of namespace
