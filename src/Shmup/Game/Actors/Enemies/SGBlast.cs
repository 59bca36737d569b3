/*
 * Drives a soul ball fired by the SoulGrinder. Initialise aims it at the player's centre, turns
 * its hit box off and starts a 50-step countdown. Each Step scrolls both the ball and its target
 * with the camera, re-aims the ball and grows it. When the countdown ends, Step calls Explode on
 * every step: Explode swaps to the fade sprite once, widens the hit box and spawns side blasts,
 * and the ball disables itself once the box is too wide.
 */
using System;
using Microsoft.Xna.Framework;
using Engine.Graphics;
using Engine.Lists;
using Engine.Objects;
using Engine.Physics;


namespace Shmup.Game.Actors.Enemies
{
    class SGBlast : Enemy
    {
        //-----------------------------------------------
        // Owner
        protected SoulGrinder m_owner;

        // Player ref
        protected Player m_player_ref;

        // Sprite
        protected Sprite m_blast;

        // Fade
        protected Sprite m_fade;

        // Wait
        protected int m_wait;

        // Destination
        protected Vector2 m_destination;


        /// <summary>
        /// Constructor.
        /// </summary>

        public SGBlast( SoulGrinder Owner )
            : base(null)
        {
            // The owner must be non-null, because its Type is read in the next statement.
            m_owner = Owner;

            // Set Type
            m_type = Owner.Type;

            // Bounding box
            m_hit_box = new Engine.Objects.BoundingBox(this, Engine.Objects.BoundingBox.BoxType.Hit, 110, 110, -125, -250);
            Weight = 0;
            MoveThroughSurfaces = true;

            CurrentAnimation.Layer = 30;

            // Sprites
            m_blast = SpriteManager.Get("spr_attack_soulball");
            m_fade = SpriteManager.Get("spr_attack_soulball_fade");

            // Set initial sprite
            CurrentAnimation.SetSprite(m_blast);
            CurrentAnimation.Positioning = Engine.Graphics.Animation.AnimationPositioning.Center;
            CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.Repeat;
            CurrentAnimation.Layer = 10;

            m_name = "obj_SoulGrinder_SoulBlast";

            // Make it not a soul
            ObjectManager.Remove(m_soul);
            // m_soul is taken out of ObjectManager and cleared, so the blast carries no soul.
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
            // The target moves by the same camera delta as the ball, so it keeps its place on
            // screen rather than in the world.
            m_destination.X += CameraManager.m_active.m_delta.X;

            // Move
            m_direction = m_destination - m_game_pos;
            // If the ball sits exactly on its destination the vector is zero, and normalising it
            // would give NaN components, so it is left at zero and the ball holds still.
            if (m_direction != Vector2.Zero)
                m_direction.Normalize();

            // Grow
            if (!((m_game_pos - m_destination).Length() < 10))
            {
                // Growth stops within 10 units of the target. Starting from Initialise's 0.1, 18
                // steps of 0.05 reach the 1.0 cap.
                CurrentAnimation.Scale += 0.05f;

                if (CurrentAnimation.Scale > 1f)
                    CurrentAnimation.Scale = 1f;
            }


            // Wait
            if (--m_wait <= 0)
            {
                // Once m_wait is at or below zero, this block runs on every step. Through the
                // whole explosion it keeps the hit box on, the scale at full size and the ball
                // still.
                m_hit_box.Enabled = true;
                CurrentAnimation.Scale = 1;
                m_direction = Vector2.Zero;
                Explode();
            }

            // Call base
            base.Step(gameTime);
        }


        /// <summary>
        /// Explode.
        /// </summary>

        protected void Explode()
        {
            // Switch sprite
            if (CurrentAnimation.Sprite != m_fade)
            {
                CurrentAnimation.SetSprite(m_fade);
                CurrentAnimation.Stop();
                CurrentAnimation.Play();

                EffectsHandler.Create(m_game_pos.X, m_game_pos.Y, 1f,
                    EffectsHandler.EffectType.WhiteExplosionBig);
            }

            // OffsetX drops by half of the width gain, which keeps the box centred: an offset of
            // -55 with width 110 becomes -75 with width 150 on the first call.
            HitBox.OffsetX -= 20;
            HitBox.Width += 40;
            HitBox.Update();

            // Step decrements m_wait before each call, so it falls through 0, -1 and so on down to
            // -5. At -5, two blasts spawn 60 units in from the box's two corners at the target's
            // height, and m_wait resets to 0, so this repeats every fifth step.
            if (m_wait <= -5)
            {
                EffectsHandler.Create(m_hit_box.m_corners[0].X + 60, m_destination.Y, 1f,
                    EffectsHandler.EffectType.SoulBlast);
                EffectsHandler.Create(m_hit_box.m_corners[1].X - 60, m_destination.Y, 1f,
                    EffectsHandler.EffectType.SoulBlast);
                m_wait = 0;
            }

            // Starting from width 110, it takes 46 calls (110 + 46 × 40 = 1950) to pass 1920 and
            // end the blast.
            if (HitBox.Width > 1920f)
            {
                Enabled = false;
            }
        }


        /// <summary>
        /// Initialise.
        /// </summary>

        public void Initialise(Vector2 Pos, Player PlayerRef)
        {
            m_game_pos = Pos;
            m_player_ref = PlayerRef;

            // Each Initialise resets the box to a centred 110 square, undoing any widening left by
            // an earlier Explode.
            m_hit_box.OffsetX = -55;
            m_hit_box.OffsetY = -55;
            m_hit_box.Width = 110;
            m_hit_box.Height = 110;
            m_hit_box.Update();
            m_hit_box.Enabled = false;

            CurrentAnimation.SetSprite(m_blast);
            CurrentAnimation.Stop();
            CurrentAnimation.Play();
            Enabled = true;

            CurrentAnimation.Scale = 0.1f;

            HitBox.Enabled = false;
            // The explosion starts on the 50th Step after this call.
            m_wait = 50;

            m_destination = m_player_ref.Center;
            m_direction = m_destination - m_game_pos;
            m_direction.Normalize();
            m_speed = new Vector2(4);

            // Call base 
            base.Initialise(null);
        }
    } // End of class
} // End of namespace
