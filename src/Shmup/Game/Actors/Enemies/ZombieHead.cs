/*
 * The head of a Zombie, created by its owner and tied to it. While attached it follows the body at
 * a fixed offset with a small periodic tilt; when shot it bursts off, spinning and trailing green
 * blood. A player bullet hitting the attached head asks the owner for a headshot, and player hits
 * are also passed on to the owner's collision handling. Reset restores the attached state; the
 * constructor and the owner's Initialise both call it.
 */
using Engine.Graphics;
using Engine.Lists;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Utilities;
using Engine.Physics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Shmup.Game.Actors.Enemies
{
    class ZombieHead : Enemy
    {
        /// <summary>
        /// Detached heads spin 35 degrees per frame. The 2-degree bob is the tilt used while
        /// attached.
        /// </summary>
        protected static float sm_head_spin = MathHelper.ToRadians(35);
        protected static float sm_head_bob = MathHelper.ToRadians(2);

        protected const float m_head_offset_x = 10;

        protected Zombie m_owner;
        protected bool m_attached;

        protected Alarms.Alarm m_head_tick_alarm;

        protected int m_trail_interval;
        

        public ZombieHead(Zombie Owner) : base(null)
        {
            m_owner = Owner;
            Weight = 0;

            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 85, 59, 37, 36);
            m_player_collision = new BoundingBox(this, BoundingBox.BoxType.Hit, 78, 59, 41, 48);
            
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Zombie_Head"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.Pivot = new Vector2(CurrentAnimation.Width / 2, CurrentAnimation.Height / 2);
            
            Reset();

            // Named from the owner's ID so each head has its own alarm. The head's own name is the
            // owner's name with Zombie replaced by ZombieHead.
            m_head_tick_alarm = Alarms.New("Zombie_Head_Tick_" + Owner.ID, 0, 0, 200, false);
            m_name = Owner.Name.Replace("Zombie", "ZombieHead");
        }

        public override void Initialise(string Parameters)
        {
            ScoreKeeper.MaxEnemies--;
            base.Initialise(Parameters);
        }

        public override void HandleCollision(Collision Collision)
        {
            // Attempt to call headshot functio on zombie.
            if (Collision.Subject.GetType() == typeof(PlayerBullet) && m_attached && m_owner.HeadShot(true))
            {
                // Reached only when the owner accepted the headshot. Burst has already cleared
                // both of these.
                m_attached = false;
                m_hit_box.Enabled = false;
                
                // Condition was met a headshot has been made.
            }

            // Forwarding means a player hit on the head also reaches the body's collision
            // handling.
            if (m_hit_by_player)
            {
                m_owner.HandleCollision(Collision);
            }
            
            


            base.HandleCollision(Collision);
        }

        public override void Step(GameTime gameTime)
        {
            if (m_attached)
            {
                // m_head_offset_x (10) is the head's X offset behind the body; 15 is the Y offset.
                X = m_owner.X - m_head_offset_x;
                Y = m_owner.Y + 15;

                if (m_head_tick_alarm.IsDone)
                {
                    // Each time the tick alarm finishes, rotation switches between 0 and the bob
                    // angle and the alarm restarts, which gives a steady nod.
                    if (CurrentAnimation.Rotation == 0)
                    {
                        CurrentAnimation.Rotation = sm_head_bob;
                    }
                    else
                    {
                        CurrentAnimation.Rotation = 0;
                    }

                    m_head_tick_alarm.ReStart();
                }
            }
            else
            {
                CurrentAnimation.Rotation += sm_head_spin;
                Vector2 _center = Center;

                // Pre-increment counts 1 to 4; on 4 a blood trail is emitted and the count resets,
                // so there is one burst every 4 frames.
                if (++m_trail_interval > 3)
                {
                    
                    EffectsHandler.Create(_center.X, _center.Y, 1, EffectsHandler.EffectType.Green_Blood_Explosion_1, 5);
                    m_trail_interval = 0;
                }
            }                

            base.Step(gameTime);
        }

        public void Reset()
        {
            m_attached = true;
            m_hit_box.Enabled = true;
            // Same offset as in Step, so the head is in place before its first Step.
            X = m_owner.X - m_head_offset_x;
            Y = m_owner.Y + 15;

            CurrentAnimation.CurrentFrame = 0;
            CurrentAnimation.Rotation = 0;
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Zombie_Head"));
            CurrentAnimation.FrameDelay = 13;
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;            

            Weight = 0;
        }

        public void Burst(bool SpinClockwise)
        {
            SaveLoadHelper.Stats.ZombieHeads++;

            m_attached = false;
            m_hit_box.Enabled = false;
            CurrentAnimation.CurrentFrame = 1;
            // Pushed 25 sideways, with the sign taken from SpinClockwise, and 30 upward, and
            // Weight changes from 0 to 25. The burst is also counted in
            // SaveLoadHelper.Stats.ZombieHeads.
            Force = new Vector2(SpinClockwise ? 25 : -25, -30);
            Weight = 25;
        }

        public bool Attached
        {
            get { return m_attached; }
        }
    }
}
