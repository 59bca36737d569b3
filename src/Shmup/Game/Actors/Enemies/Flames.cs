/*
 * Drives a fire column that erupts upward from a start height to an upper limit, fades, and starts
 * again. It takes no damage, since it keeps Enemy's empty TakeHit. Step runs a loop of three
 * states. Wait pauses about 21 steps, then either snaps back to the start height or, if already
 * there, relights and starts rising. Rise climbs, slowing with height, until it passes the limit,
 * then fades with its hit box off. Fall only sets up the next wait. The column drops its soul,
 * lets bullets pass, stays out of the enemy total, and logs one burn per spawn.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using static Engine.Core;
using Engine.Utilities;
using Engine.Graphics;
using Engine.Physics;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Lists;
using Shmup.Game;
using Shmup.Game.Actors;

namespace Shmup.Game.Actors.Enemies
{
    class Flames : Enemy
    {
        private enum State { Rise, Wait, Fall };

        private static int sm_flames_count = 0;

        private int m_rise_speed;
        private int m_fall_speed;
        private int m_peak_delay;
        private float m_start_y;
        private float m_upper_y;
        /// <summary>
        /// Set on the first player contact after Initialise, so the burn stat counts once per spawn
        /// rather than once per contact.
        /// </summary>
        private bool m_hit;

        private State m_current_state;

        private Sprite m_spr_fire;
        private Sprite m_spr_fade;
        private SoundEffect m_sfx_fireball;

        public Flames(string Parameters)
            : base(Parameters)
        {
            // The hit box and the player box have the same bounds.
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 85.0f, 127.0f, 52.0f, 46.0f);
            m_player_collision = new BoundingBox(this, BoundingBox.BoxType.Hit, 85.0f, 127.0f, 52.0f, 46.0f);
            
            m_type = "Flames";

            m_spr_fire = SpriteManager.Get("spr_Flames");
            m_spr_fade = SpriteManager.Get("spr_Flames_Fade");
            m_sfx_fireball = SoundManager.Get("sfx_Fireball");

            CurrentAnimation.SetSprite(m_spr_fire);
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.Pivot = new Vector2(CurrentAnimation.Width / 2, CurrentAnimation.Height / 2);
            CurrentAnimation.FrameDelay = 3.0f;
            CurrentAnimation.Layer = 10;

            m_stop_bullet = false;

            MoveThroughSurfaces = true;

            m_basic_type = BasicTypes.Actor;

            m_weight = 0.0f;

            // Removed and nulled; Enemy.Dispose checks for null, and this enemy never drops a
            // soul.
            ObjectManager.Remove(m_soul);
            m_soul = null;

            sm_flames_count++;
        }

        public override void HandleCollision(Collision Collision)
        {
            if (Collision.Subject.Name == "obj_Player" && !m_hit)
            {
                SaveLoadHelper.Stats.TimesBurnt++;
                m_hit = true;
            }

            // Base handling still runs on every contact, so the player is struck even after the
            // stat has been counted.
            base.HandleCollision(Collision);
        }

        #region Attributes

        public override void Step(GameTime gameTime)
        {
            switch (m_current_state)
            {
                case State.Rise:
                    {
                        // A negative direction moves up the screen.
                        m_direction.Y = -1;
                        // Speed scales with how low the column still is, plus 1; with a start of
                        // 600 and a rise speed of 15, it is 16 at Y 600 and 8.5 at Y 300.
                        m_speed.Y = m_rise_speed * (m_game_pos.Y / m_start_y) + 1;

                        // Passing the upper limit switches to the fade animation with no hit box.
                        if (Y < m_upper_y)
                        {
                            m_current_state = State.Fall;
                            
                            CurrentAnimation.SetSprite(m_spr_fade);
                            CurrentAnimation.OnFinish = Animation.Finish.Disappear;
                            CurrentAnimation.Play();
                            HitBox.Enabled = false;
                        }
                    }
                    break;
                case State.Fall:
                    {
                        // Fall speed is 0, so this state only arms a 20-step pause and hands over
                        // to Wait.
                        m_direction.Y = 1;
                        m_speed.Y = m_fall_speed;
                        m_peak_delay = 20;
                        m_current_state = State.Wait;
                    }
                    break;
                case State.Wait:
                    {
                        m_speed.Y = 0;
                        // Pre-decrement below 0 means 21 steps from 20; from Initialise's 0 it
                        // fires on the first step.
                        if (--m_peak_delay < 0)
                        {
                            // The first wait after a rise snaps back to the start height and waits
                            // again; the next wait finds the column there and relights it.
                            if (Y < m_start_y)
                            {
                                m_current_state = State.Fall;
                                Y = m_start_y;
                            }
                            else
                            {
                                CurrentAnimation.SetSprite(m_spr_fire);
                                CurrentAnimation.OnFinish = Animation.Finish.Repeat;
                                CurrentAnimation.Play();
                                HitBox.Enabled = true;

                                m_current_state = State.Rise;
                                m_speed.Y = m_rise_speed;

                                SoundManager.Play(m_sfx_fireball);
                            }
                        }
                    }
                    break;
            }

            base.Step(gameTime);
        }

        #endregion
        #region Initialisation

        public override void Initialise(String Parameters)
        {
            HitBox.Enabled = true;
            Enabled = true;
            m_hit = false;

            float x = 0;
            float y = 0;
            // Expected as x,y[,upperY]; fewer than two fields throws, and a field that fails to
            // parse becomes 0.
            string[] split = Parameters.Split(new char[] { ',' });

            float.TryParse(split[0], out x);
            float.TryParse(split[1], out y);

            m_game_pos.X = x;
            m_game_pos.Y = y;

            if (split.Length > 2)
                float.TryParse(split[2], out m_upper_y);
            else
                m_upper_y = 30;

            m_rise_speed = 15;
            m_fall_speed = 0;
            m_peak_delay = 0;

            m_speed.Y = m_rise_speed;

            m_start_y = y;

            CurrentAnimation.SetSprite(m_spr_fire);
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.Visible = true;
            CurrentAnimation.Play();
            // Starting in Wait with zero delay makes the first step relight and rise.
            m_current_state = State.Wait;

            // Cancels the increment in Enemy.Initialise, so flames are not counted in MaxEnemies.
            ScoreKeeper.MaxEnemies--;

            base.Initialise(Parameters);
        }

        #endregion
    }
}
