/*
 * Plays one short visual effect, such as an explosion, trail, smoke puff or spark, as a reusable
 * object that stays disabled until Explode is called. Explode first resets positioning, rotation,
 * flip and pivot, because an earlier effect on the same object may have changed them. It then
 * picks a sprite and default frame delay from the effect type, places and scales the effect, and
 * starts it from frame 0 with no repeat. Step moves a few of the types along with the camera.
 * IsDone lets a caller tell when the last frame has been reached.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Engine.Utilities;
using Engine.Lists;
using Engine.Objects;
using Engine.Graphics;

namespace Shmup.Game.Actors
{
    class ParticleEffect : GameObject
    {
        /// <summary>
        /// Kept from Explode so that Step knows whether this effect follows the camera.
        /// </summary>
        private EffectsHandler.EffectType m_current_type;
        
        /// <summary>
        /// Background effects draw on layer 0, all others on layer 30.
        /// </summary>
        public ParticleEffect(bool Background)
            : base(null)
        {
            // Starts disabled; Explode enables it only once the animation is fully set up.
            Enabled = false;

            if (!Background)
                CurrentAnimation.Layer = 30;
            else
                CurrentAnimation.Layer = 0;
        }

        /// <summary>
        /// Delay of -1 keeps the frame delay chosen for the type; Scale is applied to the animation
        /// as given.
        /// </summary>
        public void Explode(float X, float Y, float Scale, EffectsHandler.EffectType Type, float Delay)
        {
            // Shared settings are reset first because each case changes only what it needs;
            // without this, a reused object would keep the last effect's rotation, flip or pivot.
            CurrentAnimation.Positioning = Engine.Graphics.Animation.AnimationPositioning.Center;
            CurrentAnimation.Rotation = 0.0f;
            CurrentAnimation.Flip = SpriteEffects.None;
            CurrentAnimation.Pivot = Vector2.Zero;

            m_current_type = Type;

            // A type with no case here keeps the sprite and frame delay from the object's previous
            // use.
            switch (m_current_type)
            {
                case EffectsHandler.EffectType.Explosion:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_Explosion"));
                        CurrentAnimation.FrameDelay = 2.0f;
                        CurrentAnimation.Positioning = Animation.AnimationPositioning.Center;
                    }
                    break;

                case EffectsHandler.EffectType.Green_Blood_Explosion_1:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_Green_Blood_Explosion_1"));
                        CurrentAnimation.FrameDelay = 3.0f;
                    }
                    break;

                case EffectsHandler.EffectType.Green_Blood_Explosion_2:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_Green_Blood_Explosion_2"));
                        CurrentAnimation.FrameDelay = 3.0f;
                    }
                    break;

                case EffectsHandler.EffectType.Stone_Crumble:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_block_explode"));
                        CurrentAnimation.FrameDelay = 3.0f;
                    }
                    break;

                case EffectsHandler.EffectType.Bullet_Flash:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player_Bullet_Flash"));
                        CurrentAnimation.FrameDelay = 3.0f;
                        CurrentAnimation.Positioning = Animation.AnimationPositioning.Center;
                    }
                    break;

                case EffectsHandler.EffectType.Smoke:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_smoke_cloud"));
                        CurrentAnimation.FrameDelay = 5.0f;
                        CurrentAnimation.Positioning = Animation.AnimationPositioning.Center;
                        // A random whole-degree rotation about a pivot at (45,45) makes successive
                        // smoke clouds look different; the mine, energy and soul trails below do
                        // the same with their own pivots.
                        CurrentAnimation.Rotation = MathHelper.ToRadians(RandomNumber.GetInt(0, 360));
                        CurrentAnimation.Pivot = new Vector2(45, 45);
                    }
                    break;

                case EffectsHandler.EffectType.Snake_Crumble:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_Snake_Crumble"));
                        CurrentAnimation.FrameDelay = 6.0f;
                        // The only case anchored at the top left instead of the center.
                        CurrentAnimation.Positioning = Animation.AnimationPositioning.TopLeft;
                    }
                    break;

                case EffectsHandler.EffectType.Robot_Death:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_generic_die"));
                        CurrentAnimation.FrameDelay = 6.0f;
                    }
                    break;

                case EffectsHandler.EffectType.MineTrail:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_mine_trail"));
                        CurrentAnimation.FrameDelay = 5.0f;
                        CurrentAnimation.Positioning = Animation.AnimationPositioning.Center;
                        CurrentAnimation.Rotation = MathHelper.ToRadians(RandomNumber.GetInt(0, 360));
                        CurrentAnimation.Pivot = new Vector2(16, 16);
                    }
                    break;

                case EffectsHandler.EffectType.EnergyTrail:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_Blast_Trail"));
                        // For any Delay other than -1, the delay is replaced below anyway, so an
                        // energy trail ends up with 5 when Delay is -1 and with Delay otherwise,
                        // such as the 5 that BatBlast passes.
                        if (Delay == -1) CurrentAnimation.FrameDelay = 5.0f;
                        else CurrentAnimation.FrameDelay = 3.0f;
                        CurrentAnimation.Positioning = Animation.AnimationPositioning.Center;
                        CurrentAnimation.Rotation = MathHelper.ToRadians(RandomNumber.GetInt(0, 360));
                        CurrentAnimation.Pivot = new Vector2(25, 22);
                    }
                    break;

                case EffectsHandler.EffectType.SoulTrail:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_Soul_Trail"));
                        CurrentAnimation.FrameDelay = 5.0f;
                        CurrentAnimation.Positioning = Animation.AnimationPositioning.Center;
                        CurrentAnimation.Rotation = MathHelper.ToRadians(RandomNumber.GetInt(0, 360));
                        CurrentAnimation.Pivot = new Vector2(32, 32);
                    }
                    break;

                case EffectsHandler.EffectType.WhiteExplosionSmall:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_white_explosion_wee"));
                        CurrentAnimation.FrameDelay = 5.0f;
                        CurrentAnimation.Positioning = Animation.AnimationPositioning.Center;
                    }
                    break;

                case EffectsHandler.EffectType.WhiteExplosionBig:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_white_explosion_big"));
                        CurrentAnimation.FrameDelay = 5.0f;
                        CurrentAnimation.Positioning = Animation.AnimationPositioning.Center;
                    }
                    break;

                case EffectsHandler.EffectType.Spark:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_Saw_spark"));
                        CurrentAnimation.FrameDelay = 5.0f;
                        // The spark rotates randomly like the trails but keeps the center
                        // positioning set by the reset.
                        CurrentAnimation.Rotation = MathHelper.ToRadians(RandomNumber.GetInt(0, 360));
                        CurrentAnimation.Pivot = new Vector2(43, 50);
                    }
                    break;

                case EffectsHandler.EffectType.SoulBlast:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_attack_soulball_fade"));
                        CurrentAnimation.FrameDelay = 5.0f;
                        CurrentAnimation.Positioning = Animation.AnimationPositioning.Center;
                    }
                    break;

                case EffectsHandler.EffectType.SoulBlastBackground:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_attack_soulball_fade_background"));
                        CurrentAnimation.FrameDelay = 10.0f;
                        CurrentAnimation.Positioning = Animation.AnimationPositioning.Center;
                    }
                    break;

                case EffectsHandler.EffectType.SoulGrinderLeftHand:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_soulgrinder_hand_trail"));
                        CurrentAnimation.FrameDelay = 3.0f;
                        CurrentAnimation.Positioning = Animation.AnimationPositioning.Center;
                        // Both hand trails use the same sprite; only the left one is mirrored
                        // vertically.
                        CurrentAnimation.Flip = SpriteEffects.FlipVertically;
                    }
                    break;

                case EffectsHandler.EffectType.SoulGrinderRightHand:
                    {
                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_soulgrinder_hand_trail"));
                        CurrentAnimation.FrameDelay = 3.0f;
                        CurrentAnimation.Positioning = Animation.AnimationPositioning.Center;
                        CurrentAnimation.Flip = SpriteEffects.None;
                    }
                    break;
            }

            // Position and scale apply the same way to every type after the sprite is chosen.
            m_game_pos.X = X;
            m_game_pos.Y = Y;

            CurrentAnimation.Scale = Scale;

            // Rewinds to frame 0 because the object may still rest on the last frame of its
            // previous effect.
            CurrentAnimation.CurrentFrame = 0;
            // No repeat for every type, so the animation stops on its last frame, which IsDone
            // detects.
            CurrentAnimation.OnFinish = Animation.Finish.None;

            // -1 keeps the type's default; any other value, including 0, replaces it.
            if (Delay != -1)
                CurrentAnimation.FrameDelay = Delay;

            CurrentAnimation.Play();
            Enabled = true;
        }

        public override void Step(GameTime gameTime)
        {
            // The listed types add the camera's active horizontal delta to X each step, so they
            // move along with the camera; other types stay where Explode placed them.
            switch(m_current_type)
            {
                case EffectsHandler.EffectType.EnergyTrail:
                case EffectsHandler.EffectType.SoulBlast:
                case EffectsHandler.EffectType.SoulBlastBackground:
                case EffectsHandler.EffectType.WhiteExplosionSmall:
                case EffectsHandler.EffectType.WhiteExplosionBig:
                    {
                        m_game_pos.X += CameraManager.ActiveDelta.X;
                    }
                    break;
            }
            
            base.Step(gameTime);
        }

        #region Accessors

        public bool IsDone
        {
            // True from the last frame index on, so frame 7 of an 8-frame sprite counts as done; a
            // sprite with no frames gives a limit of -1 and reports done at once.
            get { return CurrentAnimation.CurrentFrame >= CurrentAnimation.FrameCount - 1; }
        }

        #endregion
    }
}
