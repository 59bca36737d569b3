/*
 * A snake enemy that waits at a hole until the player is within 250 horizontally, then extends up
 * or down toward the screen edge, and crumbles back in segments when killed. The hole is a
 * separate child GameObject, which Initialise places above or below the body according to the
 * direction read by ParseInitParams. Step handles hurt flashing, then runs the timed death
 * sequence, the attack movement or the proximity check. TakeHit applies damage only outside the
 * hurt window. A lethal hit switches to the dead sprite and starts the death timer, which Step
 * advances once per frame.
 */
using System;

using Engine.Graphics;
using Engine.Lists;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Utilities;
using Engine.Physics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Shmup.Game.Actors.Enemies
{
    class Snake : Enemy
    {

        /// <summary>
        /// Set only by TakeHit on lethal damage and cleared in Initialise. While it is true,
        /// flashing is suppressed and TakeHit applies no damage.
        /// </summary>
        public bool m_dying;
        public bool m_attacking;

        protected Alarms.Alarm m_hurt_alarm;
        private static int sm_snake_count = 0;
        protected SoundEffect m_explode;

        /// <summary>
        /// Looked up by name once, in Initialise, and cast to Player. Step reads its X to decide
        /// when to attack.
        /// </summary>
        protected Player m_player_ref;

        /// <summary>
        /// A separate child object on its own layer: 15, while the body uses -2. Initialise enables
        /// and positions it.
        /// </summary>
        protected GameObject m_snake_hole;
        /// <summary>
        /// Read from the spawn string, default -1. With -1 the snake attacks upward toward Y 20;
        /// with 1 it attacks downward toward the bottom of the buffer, and both sprites are flipped
        /// vertically.
        /// </summary>
        protected int m_snake_direction;

        protected int m_death_explosion_time;
        /// <summary>
        /// Offset from the hole's Y for the next blood burst. It starts at 0 for an upward snake or
        /// 200 for a downward one, and moves 40 in m_snake_direction after each burst.
        /// </summary>
        protected float m_blood_line;
        
        public Snake(string Parameters) : base(Parameters)
        {
            m_type = "Snake";
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 125, 570, 90, 0);
            m_player_collision = new BoundingBox(this, BoundingBox.BoxType.Hit, 109, 510, 95, 60);
            
            Weight = 0;
            
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Snake"));

            m_snake_hole = new GameObject("obj_Snake_Hole_" + sm_snake_count);
            m_snake_hole.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Snake_Hole"));
            m_snake_hole.Enabled = false;
            
            m_max_shadow_scale = .6f;
            m_explosion_size = 1;

            m_hurt_alarm = Alarms.New("Snake_Hurt_" + sm_snake_count, 0, 0, 150, false);
            m_explode = SoundManager.Get("sfx_Snake_Explode");

            m_points = 4000;

            m_children.Add(m_snake_hole);
            CurrentAnimation.Layer = -2;
            m_snake_hole.CurrentAnimation.Layer = 15;
            sm_snake_count++;
        }

        public override void Step(GameTime gameTime)
        {
            // Handle Flash
            if (!m_hurt_alarm.IsDone && !m_dying)
            {
                ToggleFlash(m_hurt_alarm.Remaining.TotalMilliseconds);
            }
            else if (m_flashing)
            {
                ToggleFlash(0);
            }

            if (m_dying)
            {
                // Do Death Explosions

                Vector2 _center = Center;

                // The death timer counts up one a frame and runs a segment at 0, 10 and 20. A
                // segment still out of the hole crumbles; one already inside it jumps the timer to
                // the frame before the next segment. The offsets are 470, 375 and 205 from the top.
                if (m_death_explosion_time == 0)
                {
                    
                    float _y = Y + 470;
                    bool _explode = false;

                    // Whether a segment is still outside depends on direction: a downward snake's
                    // segment is out when it is below the hole, an upward snake's when it is above
                    // it.
                    if (m_snake_direction == 1)
                    {
                        _explode = _y > m_snake_hole.Y;
                    }
                    else
                    {
                        _explode = _y < m_snake_hole.Y;
                    }

                    if (_explode)
                    {
                        EffectsHandler.Create(_center.X, _y, 1, EffectsHandler.EffectType.Snake_Crumble);
                    }
                    else
                    {
                        // The increment below moves it to 10 on the next frame.
                        m_death_explosion_time = 9;
                    }

                    
                }
                else if (m_death_explosion_time == 10)
                {
                    float _y = Y + 375;
                    bool _explode = false;

                    if (m_snake_direction == 1)
                    {
                        _explode = _y > m_snake_hole.Y;
                    }
                    else
                    {
                        _explode = _y < m_snake_hole.Y;
                    }

                    if (_explode)
                    {
                        EffectsHandler.Create(_center.X, _y, 1, EffectsHandler.EffectType.Snake_Crumble);
                    }
                    else
                    {
                        // The increment below moves it to 20 on the next frame.
                        m_death_explosion_time = 19;
                    }                    
                }
                else if (m_death_explosion_time == 20)
                {
                    float _y = Y + 205;
                    bool _explode = false;

                    if (m_snake_direction == 1)
                    {
                        _explode = _y > m_snake_hole.Y;
                    }
                    else
                    {
                        _explode = _y < m_snake_hole.Y;
                    }

                    if (_explode)
                    {
                        EffectsHandler.Create(_center.X, _y, 1, EffectsHandler.EffectType.Snake_Crumble);
                    }
                    else
                    {
                        m_death_explosion_time = 29;
                    }     
                    
                }
                else if (m_death_explosion_time == 30)
                {
                    float _y = Y;

                    if (m_snake_direction == 1)
                    {
                        _y = Y + 500;
                    }

                    // At 30 the final blast, soul and score happen, at the body's Y for an upward
                    // snake or 500 below it for a downward one. They run once, because the counter
                    // only passes 30 once.
                    EffectsHandler.Create(_center.X, _y, 1, EffectsHandler.EffectType.Green_Blood_Explosion_1);
                    DropSoul(new Vector2(_center.X, _y));
                    EffectsHandler.Create(_center.X, _y, m_explosion_size, EffectsHandler.EffectType.Explosion);
                    AwardScore();
                }

                // Blood bursts fire at the multiples of 6 below 30 that the counter actually
                // reaches. A jump from 0 to 10 misses 6, and a jump from 10 to 20 misses 12 and
                // 18.
                if (m_death_explosion_time < 30 && m_death_explosion_time % 6 == 0)
                {
                    EffectsHandler.Create(_center.X, m_snake_hole.Y + m_blood_line, 2, EffectsHandler.EffectType.Green_Blood_Explosion_1);
                    m_blood_line += 40 * m_snake_direction;
                }

                // The counter keeps counting past 30, so no branch above fires again during this
                // death.
                m_death_explosion_time++;

            }
            else if (m_attacking)
            {
                // Handle Attack

                bool _attack = false;

                // An upward snake moves while Y is at least 20; a downward one moves while its
                // bottom stays at least 20 above the buffer height. Past these limits it stops
                // rather than reversing.
                if (m_snake_direction == -1)
                {
                    _attack = Y >= 20;
                }
                else
                {
                    _attack = Y + CurrentAnimation.Height <= Renderer.BufferHeight - 20;
                }

                if (_attack)
                {
                    m_direction.Y = m_snake_direction;
                    m_speed.Y = 4;
                }
                else
                {
                    m_direction.Y = 0;
                    m_speed.Y = 0;
                }

            }
            else
            {
                // The difference is not made absolute, so a player already to the right of the
                // snake, giving a negative distance, also starts the attack.
                float _dist = X - m_player_ref.X;
                if (_dist < 250)
                {
                    m_attacking = true;
                    CurrentAnimation.Play();
                }

            }

            base.Step(gameTime);
        }

        public override void Initialise(string Parameters)
        {
            ParseInitParams(Parameters);

            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Snake"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.Rotation = 0;
            // Held still on the last frame until the attack begins, when Step calls Play.
            CurrentAnimation.Stop();
            CurrentAnimation.CurrentFrame = CurrentAnimation.FrameCount - 1;
            CurrentAnimation.Visible = true;

            Enabled = true;            
            HitBox.Enabled = true;

            
            if (m_player_ref == null)
            {
                // Get a reference to the player for the attack alarm.
                m_player_ref = (Player)ObjectManager.GetObject("obj_Player");
            }

            // 20 health. Because of the hurt window, at most one hit per window counts.
            m_health = 20;
            m_death_explosion_time = 0;
            m_blood_line = 0;
            
            if (m_snake_direction == 1)
            {
                m_snake_hole.Enabled = true;
                // A downward snake's hole sits 340 above the sprite's bottom, an upward snake's 40
                // below its top. The hole then copies the body's flip.
                m_snake_hole.Location = new Vector2(X, Y + CurrentAnimation.Height - 340);

                CurrentAnimation.Flip = SpriteEffects.FlipVertically;
                
                m_blood_line = 200;
            }
            else
            {
                m_snake_hole.Enabled = true;
                m_snake_hole.Location = new Vector2(X, Y + 40);
                
                CurrentAnimation.Flip = SpriteEffects.None;
            }

            m_snake_hole.CurrentAnimation.Flip = CurrentAnimation.Flip;

            m_dying = false;
            m_attacking = false;

            base.Initialise(Parameters);
        }

        public override void ParseInitParams(string Params)
        {
            string[] _params = Params.Split(',');
            m_game_pos.X = float.Parse(_params[0]);
            m_game_pos.Y = float.Parse(_params[1]);

            if (_params.Length > 2)
            {
                // int.Parse throws on a non-integer third field. Initialise treats any value other
                // than 1 like -1 when placing the hole.
                m_snake_direction = int.Parse(_params[2]);

            }
            else
            {
                m_snake_direction = -1;
            }

            base.ParseInitParams(Params);
        }

        /// <summary>
        /// Sets the health and checks if has been destoryed. Destory if not.
        /// </summary>
        /// <param name="Damage">Damage to take</param>
        /// <param name="Location">Direction of attack</param>
        public override void TakeHit(float Damage, Vector2 Location)
        {
            // Hits inside the hurt window or after death change nothing here, but base.TakeHit
            // still runs for every call.
            if (m_hurt_alarm.IsDone && !m_dying)
            {
                m_hurt_alarm.ReStart();

                m_health -= Damage;
                if (m_health <= 0)
                {
                    // Clearing speed and m_attacking stops the attack movement. The death branch
                    // in Step takes over on the next frame, starting from timer 0.
                    m_speed = Vector2.Zero;
                    m_attacking = false;
                    m_dying = true;

                    HitBox.Enabled = false;

                    CurrentAnimation.SetSprite(SpriteManager.Get("spr_Snake_Dead"));
                    CurrentAnimation.OnFinish = Animation.Finish.Disappear;
                    CurrentAnimation.Play();

                    SoundManager.Play(m_explode);

                    m_hurt_alarm.ReStart();
                }
            }

            base.TakeHit(Damage, Location);
        }
    }
}
