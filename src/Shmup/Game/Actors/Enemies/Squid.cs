/*
 * Squid is an enemy that teleports in, drifts left, and lunges at the player once it lines up with
 * them vertically. Initialise, via ParseInitParams, places it, looks up the player and starts the
 * appear animation with the hit box off; Step needs that player reference. While m_entered is
 * false, Step carries it with the camera until the appear animation ends, then loops the idle
 * animation with the hit box on. After that it drifts at speed 10 and, once within 40 of the
 * player's Y, plays the attack animation and, past frame 2, charges at speed 20 while easing
 * toward the player's Y.
 */
using Engine.Graphics;
using Engine.Lists;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Physics;
using Engine.Utilities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Shmup.Game.Objects;
using System;

namespace Shmup.Game.Actors.Enemies
{
    class Squid : Enemy
    {
        #region Field Region

        protected const float m_enemy_weight = 0.0f;
        /// <summary>
        /// Restarted on each hit; Step flashes the sprite while it runs.
        /// </summary>
        protected Engine.Utilities.Alarms.Alarm m_hurt_alarm;
        protected Vector2 m_start_position;
        protected static int m_thrust_wait = 20;
        protected int m_current_wait;
        protected bool m_dying;
        /// <summary>
        /// False during the appear animation, when the hit box is off.
        /// </summary>
        protected bool m_entered;
        /// <summary>
        /// Set once the squid lines up with the player; only Initialise clears it.
        /// </summary>
        protected bool m_boost;
        protected Player m_player_ref;
        protected SoundEffect m_explode;
        protected SoundEffect m_punch;
        protected SoundEffect m_teleport;
        private static int sm_squid_count = 0;
        /// <summary>
        /// Keeps the punch sound to one play per lunge.
        /// </summary>
        protected bool m_punch_played;
        #endregion Field Region

        #region Constructor Region

        public Squid(string Parameters) : base(Parameters)
        {
            m_type = "Squid";
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 135, 130, 215, 55);
            m_player_collision = new BoundingBox(this, BoundingBox.BoxType.Hit, 135, 109, 215, 76);
            Weight = m_enemy_weight;
            m_max_shadow_scale = 0.6f;
            m_explosion_size = 0.9f;
            m_hurt_alarm = Alarms.New("Squid_Hurt_" + sm_squid_count, 0, 0, 100, false);
            m_explode = SoundManager.Get("sfx_Enemy_Explode");
            m_punch = SoundManager.Get("sfx_Drill_Punch");
            m_teleport = SoundManager.Get("sfx_Drill_Teleport");
            m_points = 2000;

            sm_squid_count++;
        }
        #endregion Constructor Region

        #region Method Region

        public override void Step(GameTime gameTime)
        {
            if (!m_entered)
            {
                // Before entering, the squid moves with the camera so it keeps its horizontal
                // place on screen while appearing.
                m_game_pos.X += CameraManager.ActiveDelta.X;
                // The appear animation does not repeat, so IsPlaying turning false marks its end.
                if (!CurrentAnimation.IsPlaying)
                {
                    m_entered = true;
                    HitBox.Enabled = true;
                    CurrentAnimation.SetSprite(SpriteManager.Get("spr_jellyfish"));
                    CurrentAnimation.OnFinish = Animation.Finish.Repeat;
                    CurrentAnimation.FrameDelay = 8;
                    CurrentAnimation.Play();
                }
            }
            else if (!m_dying)
            {
                if (!m_hurt_alarm.IsDone)
                {
                    ToggleFlash(m_hurt_alarm.Remaining.TotalMilliseconds);
                }
                else if (m_flashing)
                {
                    ToggleFlash(0);
                }

                // Lines up when Center.Y is within 40 of the player's Center.Y.
                if (!m_boost && Math.Abs(Center.Y - m_player_ref.Center.Y) < 40)
                {
                    m_boost = true;
                    HitBox.Enabled = true;
                    CurrentAnimation.SetSprite(SpriteManager.Get("spr_jellyfish_attack"));
                    CurrentAnimation.FrameDelay = 6;
                    CurrentAnimation.Play();
                }
                // Drift speed, set every step; m_direction.X of -1 from ParseInitParams sends it
                // left.
                m_speed.X = 10;

                if (m_boost)
                {
                    if (CurrentAnimation.CurrentFrame > 2)
                    {
                        if (!m_punch_played)
                        {
                            SoundManager.Play(m_punch);
                            m_punch_played = true;
                        }
                        m_speed.X = 20;
                        // Moves 0.1% of the gap toward the player's Y each step: at 500 with the
                        // player at 600 it becomes 500.1.
                        Center = new Vector2(Center.X, MathHelper.Lerp(Center.Y, m_player_ref.Center.Y, 0.001f));
                    }
                    else
                    {
                        // Until the attack animation passes frame 2, it also carries the camera's
                        // horizontal motion.
                        m_game_pos.X += CameraManager.ActiveDelta.X;
                    }
                }
            }
            
            base.Step(gameTime);
        }

        public override void Initialise(string Parameters)
        {
            ParseInitParams(Parameters);
            // Read after ParseInitParams has set m_game_pos.
            m_start_position = Location;
            Enabled = true;
            m_player_ref = (Player)ObjectManager.GetObject("obj_Player");
            m_current_wait = m_thrust_wait;
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_jellyfish_appear"));
            CurrentAnimation.OnFinish = Animation.Finish.None;
            CurrentAnimation.Rotation = 0;
            CurrentAnimation.Visible = true;
            CurrentAnimation.FrameDelay = 4;
            CurrentAnimation.Play();
            SoundManager.Play(m_teleport);
            m_punch_played = false;
            HitBox.Enabled = false;
            m_health = 15;
            Weight = m_enemy_weight;
            m_dying = false;
            m_boost = false;
            Enabled = true;
            m_entered = false;

            base.Initialise(Parameters);
        }

        /// <summary>
        /// Expects "x,y"; float.Parse throws on a bad value.
        /// </summary>
        public override void ParseInitParams(string Params)
        {
            string[] strargs = Params.Split(',');
            m_game_pos.X = float.Parse(strargs[0]);
            m_game_pos.Y = float.Parse(strargs[1]);

            m_direction.X = -1;
            m_speed.X = 5;
            m_speed.Y = 5;
            base.ParseInitParams(Params);
        }

        public override void TakeHit(float Damage, Vector2 Location)
        {
            m_hurt_alarm.ReStart();
            m_health -= Damage;
            // A fatal hit disables the squid at once, then drops its soul, scores, and plays both
            // death effects at its centre.
            if (m_health <= 0)
            {
                m_speed = Vector2.Zero;
                Enabled = false;
                DropSoul(Center);
                AwardScore();
                EffectsHandler.Create(Center.X, Center.Y, m_explosion_size, EffectsHandler.EffectType.Explosion);
                EffectsHandler.Create(Center.X, Center.Y, m_explosion_size, EffectsHandler.EffectType.Robot_Death);
                SoundManager.Play(m_explode);
            }   
            base.TakeHit(Damage, Location);
        }

        /// <summary>
        /// Scatters a random number of smoke effects, drawn from RandomNumber.GetInt(3, 5), within
        /// 150 horizontally and 100 vertically of Center.
        /// </summary>
        public void DropSmoke()
        {
            int smokes = RandomNumber.GetInt(3, 5);
            for (int i = 0; i < smokes; i++)
            {
                Vector2 p = Center;
                float x = RandomNumber.GetFloat(p.X - 150,p.X + 150);
                float y = RandomNumber.GetFloat(p.Y - 100, p.Y + 100);
                EffectsHandler.Create(x, y, 1, EffectsHandler.EffectType.Smoke,7);
            }
        }
        #endregion Method Region
    }
}
