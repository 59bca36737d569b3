using System;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Lists;
using Microsoft.Xna.Framework;
using Engine.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Shmup.Game.Actors
{
    /// <summary>
    /// Collectible coin placed by a trigger. The player picks it up by touching it; while the
    /// magnet powerup is active it flies to the player once it is in view.
    /// </summary>
    public class Coin : Actor
    {
        protected bool m_collected;
        protected SoundEffect m_sfx_collect;

        protected Player m_player_ref;

        public Coin(string Parameters)
            : base(Parameters)
        {
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 50, 50, -25, -25);
            m_weight = 0;
            m_basic_type = BasicTypes.Actor;
            CurrentAnimation.Positioning = Animation.AnimationPositioning.Center;
            CurrentAnimation.Layer = 40;
            m_get_collisions = false;
        }

        public override void Step(GameTime gameTime)
        {
            if (!m_collected)
            {
                // The magnet (powerup 3) draws coins in as souls are drawn, once they are on screen.
                if (SaveLoadHelper.ActivePowerup == 3 && ScreenPos.X < CameraManager.ActiveWidth)
                {
                    m_game_pos = Vector2.Lerp(m_game_pos, m_player_ref.Center, 0.2f);
                }
            }
            else if (!CurrentAnimation.Visible)// if collect anim has finished
            {
                Enabled = false;
            }

            base.Step(gameTime);
        }

        public override void HandleCollision(Engine.Physics.Collision Collision)
        {
            if (Collision.Subject.Name == "obj_Player" && !m_collected)
            {
                // The hit box is disabled at once, so one coin counts only once.
                ScoreKeeper.Coins++;
                CurrentAnimation.SetSprite(SpriteManager.Get("spr_Coin_Collect"));
                CurrentAnimation.OnFinish = Animation.Finish.Disappear;
                CurrentAnimation.FrameDelay = 4;
                CurrentAnimation.Visible = true;
                HitBox.Enabled = false;

                m_collected = true;

                HudManager.AddCoin();
                SoundManager.Play(m_sfx_collect);
            }

            base.HandleCollision(Collision);
        }

        public override void Initialise(string Parameters)
        {
            // Initialise reuses the coin, so all state is reset here; the player object must
            // already exist.
            m_player_ref = (Player)ObjectManager.GetObject("obj_Player");
            Enabled = true;
            m_collected = false;
            HitBox.Enabled = true;

            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Coin"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.FrameDelay = 4;
            CurrentAnimation.Visible = true;
            CurrentAnimation.Stop();
            CurrentAnimation.Play();

            if (m_sfx_collect == null)
            {
                m_sfx_collect = SoundManager.Get("sfx_Coin_Collect");
            }

            // Parameters are "x,y"; a value that does not parse leaves 0.
            float x = 0f;
            float y = 0f;
            string[] param = Parameters.Split(',');
            float.TryParse(param[0], out x);
            float.TryParse(param[1], out y);
            this.X = x;
            this.Y = y;

            base.Initialise(Parameters);
        }

        /// <summary>True from the pick-up until the coin is placed again</summary>
        public bool Collected
        {
            get { return m_collected; }
        }
    }
}
