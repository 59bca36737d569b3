/*
 * Holds the behaviour shared by enemies. Each enemy owns a Soul that is registered with
 * ObjectManager at construction and removed on Dispose, and each counts itself into
 * ScoreKeeper.MaxEnemies on Initialise. HandleCollision sends player bullets and falling Hanger
 * contact into the virtual TakeHit, which does nothing here and is overridden by subclasses to
 * apply damage. Player contact is checked again against a player-specific box before the player is
 * hurt. ToggleFlash swaps a sprite with its _White counterpart, AwardScore and DropSoul report a
 * kill, and Step keeps the player box moving with the enemy.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Engine.Graphics;
using static Engine.Core;
using Engine.Physics;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using static Engine.Utilities.Alarms;
using Engine.Lists;
using Engine.Utilities;
using Shmup.Game;
using Shmup.Game.Actors;

namespace Shmup.Game.Actors.Enemies
{
    public abstract class Enemy : Actor
    {
        protected float m_flash_rate;
        protected bool m_flashing;

        protected float m_health;
        protected float m_explosion_size;
        
        protected float m_max_shadow_scale;
        
        protected int m_points;
        protected bool m_hit_by_player;

        /// <summary>
        /// When true, a bullet that hits is popped; false lets bullets carry on through.
        /// </summary>
        protected bool m_stop_bullet;

        protected Vector2 m_soul_pos;
        protected string m_type;

        /// <summary>
        /// Optional separate box for touching the player; when null, the hit box is used.
        /// </summary>
        protected BoundingBox m_player_collision;

        /// <summary>
        /// Subclasses can remove and null it, which is why Dispose checks for null.
        /// </summary>
        public Soul m_soul;

        protected SoundEffect m_death_sound;

        public Enemy(string Parameters)
            : base(Parameters)
        {   
            m_soul = new Soul("obj_Soul_" + ID);

            CurrentAnimation.Layer = 10;

            m_max_shadow_scale = 1.0f;

            m_flashing = false;
            m_hit_by_player = false;

            m_stop_bullet = true;

            m_death_sound = SoundManager.Get("sfx_Enemy_Death");

            m_basic_type = BasicTypes.Actor;

            ObjectManager.Add(m_soul);

            m_points = 0;
        }

        public override void Initialise(string Parameters)
        {
            m_hit_by_player = false;
            // A subclass that should not count can undo this before calling down, as Flames does.
            ScoreKeeper.MaxEnemies++;
            
            base.Initialise(Parameters);
        }

        #region Disposal

        public override void Dispose()
        {
            // Null when a subclass has already removed its soul.
            if (m_soul != null)
                ObjectManager.Remove(m_soul);

            base.Dispose();
        }

        #endregion

        #region Attributes

        public void ToggleFlash(double ticks)
        {
            // Acts only when the rounded ticks are a multiple of FlashDelay: with a delay of 4,
            // 8.4 rounds to 8 and toggles, while 9.6 rounds to 10 and does not.
            if (Math.Round( ticks) % VariableSettings.FlashDelay == 0)
            {
                Sprite temp_spr = null;

                if (m_flashing)
                {
                    // Unflash by removing _White from the current sprite name.
                    temp_spr = SpriteManager.Get(CurrentAnimation.Sprite.Name.Replace("_White", ""));
                    m_flashing = false;
                }
                else
                {
                    temp_spr = SpriteManager.Get(CurrentAnimation.Sprite.Name + "_White");
                    m_flashing = true;
                }

                // A missing sprite hides the animation but leaves the sprite unchanged while the
                // flag still flips, so the next toggle looks up the original name again and shows
                // it.
                if (temp_spr == null)
                    CurrentAnimation.Visible = false;
                else
                {
                    CurrentAnimation.Visible = true;
                    CurrentAnimation.Sprite = temp_spr;
                }
            }
        }

        public override void HandleCollision(Collision Collision)
        {
            // Cleared on every collision, so it is true only when the latest collision was a
            // player bullet.
            m_hit_by_player = false;

            if (Collision.Subject.Name == "obj_Player_Bullet")
            {
                PlayerBullet bullet = (PlayerBullet)Collision.Subject;

                if (m_stop_bullet)
                    bullet.Pop(Collision.Subject.HitBox.m_corners[0].X, bullet.Center.Y);
                
                // 5 damage, or 10 while powerup 1 is active.
                int damage = (SaveLoadHelper.ActivePowerup == 1 ? 10 : 5);
                TakeHit(damage, Collision.Intersection);

                // Bouncing when hit enemy
                if (Type == "Bike")
                {
                    // A Bike deflects the bullet up-left if it struck above 50 pixels below center
                    // and down-left otherwise; the bullet is halved in speed, cannot hit again,
                    // and its Life is capped at 15.
                    if (bullet.Center.Y < Center.Y + 50)
                        Collision.Subject.Direction = new Vector2(-1, -1);
                    else
                        Collision.Subject.Direction = new Vector2(-1, 1);

                    Collision.Subject.Speed /= 2;
                    Collision.Subject.HitBox.Enabled = false;

                    if (bullet.Life > 15)
                        bullet.Life = 15;
                }

                m_hit_by_player = true;
            }
            else if (Collision.Subject.Name == "obj_Player")
            {
                // Re-test against the player-specific box, because the incoming collision need not
                // involve that box.
                BoundingBox player_bb = m_player_collision == null ? m_hit_box : m_player_collision;
                Collision temp_col = Physics.CheckBoundingBoxes(Collision.Subject.HitBox, player_bb);
                if (temp_col != null)
                {
                    ((Player)Collision.Subject).HitEnemy(this, Collision.Intersection, Collision.ApproachDirection);
                    // The re-test collision is retired after use.
                    temp_col.Alive = false;
                    temp_col.Subject = null;
                }
            }
            else if (Collision.Subject.Name == "Hanger" && Collision.ApproachDirection.Y > 0)
                TakeHit(100.0f, Collision.Intersection);

            base.HandleCollision(Collision);
        }

        #endregion
        #region Score / Soul

        public void AwardScore()
        {
            // The alert is placed at the sprite's horizontal middle, at Location.Y.
            HudManager.AddAlert(m_points, new Vector2(Location.X + CurrentAnimation.Width / 2, Location.Y), null);
            ScoreKeeper.AddToScore(m_points);
            ScoreKeeper.Enemies++;
        }

        public void DropSoul(Vector2 Position)
        {
            // The soul is given an "x,y" string such as "320,180"; m_soul must be non-null here.
            m_soul.Initialise(Position.X + "," + Position.Y);
            SoundManager.Play(m_death_sound);
        }

        #endregion

        /// <summary>
        /// Empty here, so damage only applies in subclasses that override it.
        /// </summary>
        public virtual void TakeHit(float Damage, Vector2 Location) { }

        #region Accessors

        public string Type
        {
            get { return m_type; }
        }

        #endregion

        public override void Step(GameTime gameTime)
        {
            // Updated before base.Step so the player box follows the enemy.
            if (m_player_collision != null)
                m_player_collision.Update();

            base.Step(gameTime);
        }
    }
}
