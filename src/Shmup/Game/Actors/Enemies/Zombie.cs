/*
 * A walking zombie enemy with a detachable head child. It plays an entry animation, then walks
 * left at a fixed speed until it is killed or left behind by the camera. TakeHit damages the body
 * only after the entry finishes and outside its hurt window, while a player bullet on the head
 * calls HeadShot, which sets health to zero at once. Step sees health at or below zero and runs
 * the death once. It disables the zombie when the body animation ends, or, after a headshot, when
 * the flying head falls below the buffer height. Initialise reads the spawn position and resets
 * both body and head.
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
    class Zombie : Enemy
    {
        protected const float m_enemy_weight = 10;
        protected Alarms.Alarm m_hurt_alarm;
        /// <summary>
        /// Created once in the constructor and added as a child. Initialise resets it but never
        /// replaces it.
        /// </summary>
        protected ZombieHead m_head;
        protected bool m_dead;
        protected bool m_entered;
        private static int sm_zombie_count = 0;
        /// <summary>
        /// Walking speed shared by all zombies. TakeHit also adds it to X on every call.
        /// </summary>
        private static int sm_zombie_speed = 1;
        private Alarms.Alarm m_death_alarm;

        private SoundEffect m_sfx_decapitate;

        public Zombie(string Parameters) : base(Parameters)
        {
            m_bounding_box = new BoundingBox(this, BoundingBox.BoxType.Bounding, 65, 90, 60, 121);
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 65, 80, 60, 131);
            m_player_collision = new BoundingBox(this, BoundingBox.BoxType.Hit, 40, 70, 73, 131);
            m_death_alarm = Alarms.New("Zombie_Death_" + sm_zombie_count, 0, 3);
            
            m_type = "Zombie";
            Weight = m_enemy_weight;

            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Zombie"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.FrameDelay = 13;

            m_max_shadow_scale = .6f;

            m_explosion_size = .7f;


            m_hurt_alarm = Alarms.New("Zombie_Hurt_" + sm_zombie_count, 0, 0, 200, false);

            m_head = new ZombieHead(this);
            m_children.Add(m_head);
            m_head.CurrentAnimation.Layer = 31;

            m_sfx_decapitate = SoundManager.Get("sfx_Zombie_Decapitate");

            m_points = 2000;
            
            sm_zombie_count++;
        }


        /// <summary>
        /// Refused, returning false, before the entry animation has finished or while the hurt
        /// alarm runs; the head then stays attached. On success the head bursts and the body stops,
        /// and the next Step handles the death because health is now 0.
        /// </summary>
        public bool HeadShot(bool SpinClockwise)
        {
            if (m_entered && m_hurt_alarm.IsDone)
            {
                m_head.Burst(SpinClockwise);

                EffectsHandler.Create(m_head.Center.X, m_head.Center.Y, 1, EffectsHandler.EffectType.Green_Blood_Explosion_2);

                m_health = 0;

                m_speed = Vector2.Zero;
                m_direction = Vector2.Zero;

                SoundManager.Play(m_sfx_decapitate);

                return true;
            }

            return false;
        }

        public override void Step(GameTime gameTime)
        {
            // Health reaches 0 or below either through TakeHit damage or through HeadShot.
            if (m_health <= 0)
            {
                // Handle Death
                if (!m_dead)
                {
                    DropSoul(Center);

                    AwardScore();

                    m_dead = true;
                    HitBox.Enabled = false;
                    m_head.HitBox.Enabled = false;
                    CurrentAnimation.SetSprite(SpriteManager.Get("spr_Zombie_Die"));
                    CurrentAnimation.FrameDelay = 5;
                    CurrentAnimation.OnFinish = Animation.Finish.Disappear;

                    // An attached head means the body was killed, so explosions and a head death
                    // animation play here. After a headshot the head is already flying and keeps
                    // its own motion.
                    if (m_head.Attached)
                    {
                        EffectsHandler.Create(Location.X, Location.Y, m_explosion_size, EffectsHandler.EffectType.Explosion);
                        EffectsHandler.Create(X + 50, Y, 1, EffectsHandler.EffectType.Green_Blood_Explosion_1);
                        EffectsHandler.Create(X + 50, Y + 100, 1, EffectsHandler.EffectType.Green_Blood_Explosion_2);

                        m_head.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Zombie_Head_Die"));
                        m_head.CurrentAnimation.FrameDelay = 5;
                        m_head.CurrentAnimation.OnFinish = Animation.Finish.Disappear;
                        m_head.CurrentAnimation.Play();                        
                    }
                }

                // A body kill ends when the body's Disappear animation stops. A headshot ends once
                // the head drops past the bottom of the buffer.
                if (m_head.Attached)
                {
                    if (!CurrentAnimation.IsPlaying)
                    {
                        
                        Enabled = false;
                    }
                }
                else
                {
                    if (m_head.Location.Y > Renderer.BufferHeight)
                    {
                        Enabled = false;
                    }
                }

            }
            else if (!m_dead)
            {
                // Zombie Enter

                if (m_entered)
                {
                    // Speed stays 0 from Initialise until the entry animation has finished.
                    m_speed.X = sm_zombie_speed;
                }

                // Handle Flash
                if (!m_hurt_alarm.IsDone)
                {                    
                    ToggleFlash(m_hurt_alarm.Remaining.TotalMilliseconds);
                    m_head.ToggleFlash(m_hurt_alarm.Remaining.TotalMilliseconds);
                }
                else if (m_flashing)
                {                    
                    ToggleFlash(0);
                    m_head.ToggleFlash(0);
                }

                float _right_edge = X + CurrentAnimation.Width;
                // Disabled once its right edge is 33 or more to the left of the camera's left
                // edge.
                if (_right_edge <= CameraManager.m_active.m_location.X - 33)
                {
                    Enabled = false;
                }
                else
                {
                    if (!m_entered)
                    {
                        // The entry sprite uses OnFinish None. Reaching its last frame swaps in
                        // the walking sprite and enables the head, which can only be shot from
                        // then on.
                        if (CurrentAnimation.CurrentFrame == CurrentAnimation.FrameCount - 1)
                        {
                            CurrentAnimation.FrameDelay = 13;
                            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
                            m_entered = true;
                            m_head.Enabled = true;

                            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Zombie"));
                            m_head.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Zombie_Head"));
                        }   
                    }
                    
                }
            }

            base.Step(gameTime);
        }

        public override void Initialise(string Parameters)
        {
            HitBox.Enabled = true;
            Enabled = true;
            m_death_alarm.ReStart();

            m_dead = false;
            m_entered = false;

            float _x = 0;
            float _y =  0;

            string[] _params = Parameters.Split(',');

            // A non-numeric X spawns the zombie at the camera's right edge, and a non-numeric Y
            // uses 0. Fewer than two fields throws.
            if (!float.TryParse(_params[0], out _x))
            {
                _x = CameraManager.m_active.m_location.X + CameraManager.ActiveWidth;
            }

            if (!float.TryParse(_params[1], out _y))
            {
                _y = 0;
            }

            X = _x;
            Y = _y;

            m_direction.X = -1;
            m_speed = Vector2.Zero;
                
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Zombie_Enter"));
            CurrentAnimation.OnFinish = Animation.Finish.None;
            CurrentAnimation.Rotation = 0;
            CurrentAnimation.ActiveModifier = Animation.Modifier.None;
            CurrentAnimation.FrameDelay = 7;


            m_head.Reset();
            m_head.Enabled = false;
            // The hurt alarm is restarted and m_flashing is set, so the zombie flashes during its
            // entry. TakeHit ignores damage until m_entered is set.
            m_flashing = true;
            m_dead = false;
            m_entered = false;
            m_health = 30;
            m_hurt_alarm.ReStart();
            m_head.Enabled = false;
            CurrentAnimation.Play();

            base.Initialise(Parameters);
        }

        /// <summary>
        /// Sets the health and checks if has been destoryed. Destory if not.
        /// </summary>
        /// <param name="Damage">Damage to take</param>
        /// <param name="Location">Direction of attack</param>
        public override void TakeHit(float Damage, Vector2 Location)
        {
            if (m_hurt_alarm.IsDone && m_entered)
            {
                m_hurt_alarm.ReStart();

                m_health -= Damage;
            }

            // This is a quick fix for the magnetism from the head.
            X += sm_zombie_speed;

            base.TakeHit(Damage, Location);
            
        }
    }
}
