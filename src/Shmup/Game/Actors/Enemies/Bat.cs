/*
 * Drives a bat enemy that drifts sideways and attacks when its screen X falls inside one of three
 * windows: it switches to an attack pose and drops a BatBlast projectile that it owns as a child.
 * Step counts m_blast_delay down to alternate a 25-step attack phase with a 50-step cooldown.
 * While the countdown is spent and no window matches, the window check repeats every step.
 * Initialise must run before use, because it parses the spawn string, resets health, speed and the
 * countdown, and disables any leftover blast. TakeHit applies damage and, at zero health, drops a
 * soul, awards points and explodes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using static Engine.Core;
using Engine.Utilities;
using Engine.Graphics;
using Engine.Lists;
using static Engine.Utilities.Alarms;
using Engine.Physics;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Shmup.Game;
using Shmup.Game.Actors;
using Shmup.Game.Actors.Enemies;

namespace Shmup.Game.Actors.Enemies
{
    class Bat : Enemy
    {
        /// <summary>
        /// Set by ParseInitParams; decides whether the scroll speed is added to the horizontal
        /// speed or replaced by a fixed value in each phase.
        /// </summary>
        protected enum Direction : int { Left, Right };
        protected const float m_enemy_weight = 0.0f;

        /// <summary>
        /// Restarted by every hit; while it runs, Step drives the white flash from its remaining
        /// time.
        /// </summary>
        protected Alarm m_hurt_alarm;
        /// <summary>
        /// Steps left in the current phase; it drops every live step and can go negative while the
        /// bat waits for a trigger window.
        /// </summary>
        protected int m_blast_delay;
        protected bool m_blasting;
        protected BatBlast m_blast;

        /// <summary>
        /// Shared by all bats so that each bat's hurt alarm gets its own name; for example, the
        /// third bat built gets Bat_Hurt_2.
        /// </summary>
        private static int sm_bat_count = 0;
        
        protected Direction m_facing;

        protected SoundEffect m_screech;

        public Bat(string Parameters)
            : base(Parameters)
        {
            m_type = "Bat";
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 80.0f, 130.0f, 95.0f, 0.0f);
            m_player_collision = new BoundingBox(this, BoundingBox.BoxType.Hit, 76.0f, 90.0f, 97.0f, 10.0f);
            
            Weight = m_enemy_weight;

            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Bat"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            // Pivot sits at the horizontal center, three quarters down; a 200x160 frame pivots at
            // (100,120).
            CurrentAnimation.Pivot = new Vector2(CurrentAnimation.Width / 2, CurrentAnimation.Height / 4 * 3);
            CurrentAnimation.Layer = 20;
            CurrentAnimation.FrameDelay = 3.0f;

            m_max_shadow_scale = 0.6f;
            m_explosion_size = 0.7f;
            
            m_hurt_alarm = Alarms.New("Bat_Hurt_" + sm_bat_count, 0, 0, 200, false);

            m_screech = SoundManager.Get("sfx_Bat_Screech");

            m_points = 4000;

            // Built once per bat and reused; Step re-arms this instance through Initialise instead
            // of creating new blasts.
            m_blast = new BatBlast(this);
            Children.Add(m_blast);

            sm_bat_count++;
        }

        public override void Step(GameTime gameTime)
        {
            if (m_health > 0)
            {
                // While the alarm runs, the flash follows the milliseconds left; once it ends,
                // ToggleFlash(0) always toggles, because 0 is a multiple of any nonzero delay, so
                // a bat left white gets its normal sprite back.
                if (!m_hurt_alarm.IsDone)
                    ToggleFlash(m_hurt_alarm.Remaining.TotalMilliseconds);
                else if (m_flashing)
                    ToggleFlash(0);

                // Pre-decrement: a delay of 25 gives 25 live steps before this branch runs.
                if (--m_blast_delay <= 0)
                {
                    // End of the attack phase: start a 50-step cooldown and restore the cruise
                    // speed and looping sprite, the same values Initialise sets.
                    if (m_blasting)
                    {
                        m_blast_delay = 50;
                        m_blasting = false;

                        m_speed.X = 5.0f;

                        if (m_facing == Direction.Right)
                            m_speed.X += VariableSettings.ScrollSpeed;
                        else
                            m_speed.X = 0;

                        CurrentAnimation.SetSprite(SpriteManager.Get("spr_Bat"));
                        CurrentAnimation.OnFinish = Animation.Finish.Repeat;
                        CurrentAnimation.Play();
                    }
                    else
                    {
                        // Windows use exclusive bounds, so X 730 triggers and X 700 does not; the
                        // countdown stays spent, so this check runs again each step until the bat
                        // enters a window.
                        if (ScreenPos.X > 720 && ScreenPos.X < 740)
                            m_blasting = true;
                        else if (ScreenPos.X > 400 && ScreenPos.X < 420)
                            m_blasting = true;
                        else if (ScreenPos.X > 40 && ScreenPos.X < 90)
                            m_blasting = true;

                        if (m_blasting)
                        {
                            m_blast_delay = 25;

                            if (m_facing == Direction.Right)
                                m_speed.X = VariableSettings.ScrollSpeed;
                            else
                                m_speed.X = -VariableSettings.ScrollSpeed;

                            // If the previous blast is still alive, the attack phase still changes
                            // speed but fires no new shot, plays no screech and keeps the normal
                            // sprite.
                            if (!m_blast.Enabled)
                            {
                                CurrentAnimation.SetSprite(SpriteManager.Get("spr_Bat_Attack"));
                                CurrentAnimation.OnFinish = Animation.Finish.None;

                                m_blast.Initialise(null);
                                SoundManager.Play(m_screech);
                            }
                        }
                    }
                }

                // Retires the blast once it falls below the render buffer; this check stops once
                // the bat is dead.
                if (m_blast.Enabled && m_blast.Y > Renderer.BufferHeight)
                    m_blast.Enabled = false;
            }
            
            base.Step(gameTime);
        }

        #region Initialisation

        public override void Initialise(String Parameters)
        {
            // Parsing runs first because it sets m_facing, which the speed setup below reads; the
            // horizontal speed it sets is then replaced here.
            ParseInitParams(Parameters);
            
            Enabled = true;
            m_blast.Enabled = false;

            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Bat"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.Rotation = 0.0f;
            CurrentAnimation.Play();
            CurrentAnimation.FrameDelay = 7.0f;
            CurrentAnimation.Visible = true;
            HitBox.Enabled = true;

            // The first trigger check comes 25 steps after spawn.
            m_blast_delay = 25;
            m_blasting = false;

            m_speed.X = 5.0f;
            if (m_facing == Direction.Right)
                m_speed.X += VariableSettings.ScrollSpeed;
            else
                m_speed.X = 0;

            // Normal bullets deal 5, so three hits kill (15, 10, 5, 0); with powerup 1 they deal
            // 10, so two hits kill (15, 5, -5).
            m_health = 15.0f;
            Weight = m_enemy_weight;
            
            // Enemy.Initialise adds this bat to ScoreKeeper.MaxEnemies.
            base.Initialise(Parameters);
        }

        // Par 1: X
        // Par 2: Left / Right
        public override void ParseInitParams(string Params)
        {
            // Expected as X[,Right]; "1200, Right" gives X 1200 facing right. A missing second
            // field, or anything but Right after trimming, faces left, and float.Parse throws on a
            // malformed X.
            string[] split = Params.Split(new char[] { ',' });

            m_game_pos.X = float.Parse(split[0]);
            m_direction.X = -1;
            m_speed.X = 6;
            CurrentAnimation.Flip = SpriteEffects.None;
            m_facing = Direction.Left;

            if (split.Length > 1 && split[1].Trim() == "Right")
            {
                CurrentAnimation.Flip = SpriteEffects.FlipHorizontally;
                m_direction.X = 1;
                m_speed.X += VariableSettings.ScrollSpeed;
                m_facing = Direction.Right;
            }

            base.ParseInitParams(Params);
        }

        #endregion
        #region Attributes

        public override void TakeHit(float Damage, Vector2 Location)
        {
            // Every hit, fatal or not, restarts the flash timer.
            m_hurt_alarm.ReStart();
            m_health -= Damage;

            // At death the bat stays enabled but is hidden and has no hit box, and Step skips its
            // behaviour because health is no longer above zero.
            if (m_health <= 0)
            {
                m_speed = Vector2.Zero;

                DropSoul(Center);
                AwardScore();
                EffectsHandler.Create(Center.X, Center.Y, m_explosion_size, EffectsHandler.EffectType.Explosion);
                CurrentAnimation.Visible = false;
                HitBox.Enabled = false;
            }

            base.TakeHit(Damage, Location);
        }

        #endregion
    }
}
