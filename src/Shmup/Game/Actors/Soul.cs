/*
 * A collectible soul appears at a position given as "x,y", waits briefly, then homes in on the
 * player and leaves a trail of effects. When it touches the player it is counted once, the HUD is
 * updated and a sound plays. A collect animation then runs, and the soul disables itself once that
 * animation disappears. Souls left far behind the camera are disabled as well. Initialise resets
 * all of this state, so one soul object can be reused.
 */
using System;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Lists;
using Microsoft.Xna.Framework;
using Engine.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Shmup.Game.Actors
{
    public class Soul : Actor
    {
        protected bool m_collected;
        protected int m_life, m_trail_interval;
        protected SoundEffect m_sfx_collect;

        protected Player m_player_ref;

        public Soul(string Parameters)
            : base(Parameters)
        {
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 50, 50, -20, -20);// just bounds middle of souls - easier to collect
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
                // For the first 15 steps after Initialise the soul stays put. From the 16th step
                // it covers a fifth of the remaining distance to the player each step, so 100 px
                // becomes 80, then 64.
                if (++m_life > 15)
                {
                    m_game_pos = Vector2.Lerp(m_game_pos, m_player_ref.Center, 0.2f);

                    // The counter reaches 2 on every second homing step, so a trail effect spawns
                    // every other step and the counter restarts at 0.
                    if (++m_trail_interval > 1)
                    {
                        EffectsHandler.Create(m_game_pos.X, m_game_pos.Y, 1f, EffectsHandler.EffectType.SoulTrail, 3);
                        m_trail_interval = 0;
                    }
                }

                // Souls more than 250 px left of the camera's location are disabled without ever
                // being collected.
                if (X < CameraManager.m_active.m_location.X - 250)
                {
                    Enabled = false;
                }
            }
            else
            {
                if (!CurrentAnimation.Visible)// if destory anim has finished
                {
                    Enabled = false;
                }
            }

            base.Step(gameTime);
        }

        public override void HandleCollision(Engine.Physics.Collision Collision)
        {
            if (Collision.Subject.Name == "obj_Player")
            {
                ScoreKeeper.Souls++;
                CurrentAnimation.SetSprite(SpriteManager.Get("spr_Soul_Collect"));
                CurrentAnimation.OnFinish = Animation.Finish.Disappear;
                CurrentAnimation.FrameDelay = 4;
                CurrentAnimation.Visible = true;
                // Turning the hit box off stops further contacts from counting the same soul while
                // its collect animation plays.
                HitBox.Enabled = false;

                m_collected = true;

                HudManager.AddSoul();
                SoundManager.Play(m_sfx_collect);
            }

            base.HandleCollision(Collision);
        }

        public override void Initialise(string Parameters)
        {
            m_player_ref = (Player)ObjectManager.GetObject("obj_Player");
            Enabled = true;
            m_collected = false;
            HitBox.Enabled = true;
            
            // The appear sprite plays first, then the looping idle sprite. Stop followed by Play
            // restarts the sequence from the beginning when the soul is reused.
            CurrentAnimation.SetSequence(new Sprite[] { SpriteManager.Get("spr_Soul_Appear"), SpriteManager.Get("spr_Soul") }, null);
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.FrameDelay = 2;
            CurrentAnimation.Visible = true;
            CurrentAnimation.Stop();
            CurrentAnimation.Play();

            // The collect sound is looked up only on the first Initialise and kept for later
            // reuses.
            if (m_sfx_collect == null)
            {
                m_sfx_collect = SoundManager.Get("sfx_Soul_Collect");
            }

            m_life = 0;

            float x = 0f;
            float y = 0f;

            // Parameters needs at least one comma, otherwise param[1] is out of range. A part that
            // fails to parse leaves its coordinate at 0, since TryParse outputs 0 on failure.
            string[] param = Parameters.Split(',');
            float.TryParse(param[0], out x);
            float.TryParse(param[1], out y);
            this.X = x;
            this.Y = y;

            base.Initialise(Parameters);
        }
    }
}
