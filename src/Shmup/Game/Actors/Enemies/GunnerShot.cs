/*
 * A spinning shot fired by a Gunner. Initialise places it at the gunner's centre with a direction
 * read from an "x,y" string. Step counts down its life, reveals it after a few steps and spins the
 * sprite, and Pop ends it with a flash effect. Hitting the player reports the owning gunner as the
 * source and pops the shot, while hitting a surface cuts its life so it pops almost at once.
 */
using System;
using Microsoft.Xna.Framework;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Lists;
using Engine.Graphics;
using Microsoft.Xna.Framework.Audio;
using Engine.Physics;
using static Engine.Utilities.Alarms;
using Engine.Utilities;

namespace Shmup.Game.Actors.Enemies
{
    class GunnerShot : Actor
    {
        /// <summary>
        /// Gives each shot a unique object name.
        /// </summary>
        static protected int sm_gunner_blast_count = 0;

        protected Gunner m_parent;
        /// <summary>
        /// Steps left before the shot pops itself.
        /// </summary>
        protected int m_life;

        public GunnerShot(Gunner Parent) : base("obj_Gunner_Shot_" + sm_gunner_blast_count)
        {
            m_parent = Parent;

            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 45, 45, 0, 0);
            Weight = 0;
            Enabled = false;

            CurrentAnimation.SetSprite(SpriteManager.Get("spr_imro_laser"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.Pivot = new Vector2(CurrentAnimation.Width / 2, CurrentAnimation.Height / 2);
            CurrentAnimation.Layer = 99;
            sm_gunner_blast_count++;
        }

        public override void HandleCollision(Collision Collision)
        {
            if (Collision.Subject.Name == "obj_Player")
            {
                ((Player)Collision.Subject).HitEnemy(m_parent, Collision.Intersection, Collision.ApproachDirection);
                Pop(Center.X, Center.Y);
            }
            else if (Collision.Subject.BasicType == GameObject.BasicTypes.Surface && m_life > 1)
            {
                // A life of 1 makes Step pop the shot two steps later (1 to 0, then -1). The check
                // for more than 1 keeps a shot already at 1 or 0 from being pushed back.
                m_life = 1;
            }
            base.HandleCollision(Collision);
        }

        public override void Initialise(string Parameters)
        {
            Center = m_parent.Center;
            // Updates the hit box right after the move, so it does not keep the old position.
            HitBox.Update();
            Enabled = true;

            CurrentAnimation.Rotation = 0;
            CurrentAnimation.Play();
            // Hidden at first; Step shows it once life drops below 91, which is on the tenth step.
            CurrentAnimation.Visible = false;
            HitBox.Enabled = true;

            string[] p = Parameters.Split(',');
            float x = float.Parse(p[0]);
            float y = float.Parse(p[1]);

            m_direction.X = x;
            m_direction.Y = y;
            // Both axes use speed 10, so a diagonal shot covers 10 on each axis per unit of
            // movement.
            m_speed.X = 10;
            m_speed.Y = m_speed.X;
            m_life = 100;

            base.Initialise(Parameters);
        }

        public override void Step(GameTime gameTime)
        {
            if (--m_life < 0)
            {
                Pop(Center.X, Center.Y);
            }
            else
            {
                if (m_life < 91) { CurrentAnimation.Visible = true; }

                // Turns by a fixed amount each step and subtracts 6.3 radians when it goes past
                // that, which keeps the angle near one full turn.
                if ((CurrentAnimation.Rotation += 0.61086524f) > 6.3f)
                {
                    CurrentAnimation.Rotation -= 6.3f;
                }
            }

            base.Step(gameTime);
        }
        public void Pop(float PopX, float PopY)
        {
            // Disabling the shot makes it ready for the gunner's next Initialise call on it.
            Enabled = false;
            EffectsHandler.Create(Center.X, Center.Y, 1, EffectsHandler.EffectType.Bullet_Flash);
        }
    }
}
