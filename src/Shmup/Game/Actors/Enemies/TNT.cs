/*
 * A destructible explosive block. Initialise reads "x,y", shifts both by -40, and resets health to
 * 5 and the 80-unit hit box. The first TakeHit that brings health to zero marks it exploded, grows
 * the hit box to 400 units and plays the blast sound. Step then counts m_boom_time: at 0 it hides
 * the block and spawns one explosion, and at sm_boom_time it disables the block. While exploded,
 * overlapping Bricks take a hit on each collision. Player contact always skips the base handling,
 * and player bullets skip it once the blast is under way.
 */
using System.Collections.Generic;
using Engine;
using Engine.Graphics;
using Engine.Lists;
using Engine.Utilities;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using static Engine.Utilities.Alarms;
using Engine.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;


namespace Shmup.Game.Actors.Enemies
{
    class TNT : Enemy
    {
        private static int sm_tnt_count = 0;
        /// <summary>
        /// Number of steps the blast lasts before the block disables itself.
        /// </summary>
        protected static int sm_boom_time = 60;
        protected const int m_block_dim = 80;
        protected const int m_block_offset_x = -40;
        protected const int m_block_offset_y = -40;
        protected int m_boom_time;
        /// <summary>
        /// Blast step at which a random point was last drawn.
        /// </summary>
        protected int m_last_boom = 0;
        protected bool m_exploded;
        private SoundEffect m_sfx_explode;


        public bool Exploded
        {
            get { return m_exploded; }
        }


        public TNT(string Parameters)
            : base(Parameters)
        {
            // Clears any children created by the base constructor.
            m_children.Clear();

            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit,
                m_block_dim,
                m_block_dim,
                m_block_dim/2,
                m_block_dim/2);

            this.MoveThroughSurfaces = true;
            sm_tnt_count++;

            CurrentAnimation.SetSprite(SpriteManager.Get("spr_explosive"));
            CurrentAnimation.FrameDelay = 7.0f;
            CurrentAnimation.Stop();
            CurrentAnimation.Layer = 26;
            m_stop_bullet = true;

            m_sfx_explode = SoundManager.Get("sfx_tnt_explode");

            m_type = "TNT";
            m_name = m_type;
            m_weight = 0;

            // The soul is removed and nulled, so this enemy has no soul.
            ObjectManager.Remove(m_soul);
            m_soul = null;

        }


        public override void Step(GameTime gameTime)
        {

            if (m_exploded)
            {
                if (m_boom_time < sm_boom_time)
                {
                    // The first exploded step hides the block and spawns one explosion at its
                    // centre.
                    if (m_boom_time == 0)
                    {
                        CurrentAnimation.Visible = false;
                        EffectsHandler.Create(Center.X, Center.Y, 1.0f, EffectsHandler.EffectType.Explosion);
                    }
                    else
                    {
                        // Starting from m_last_boom 0, a new random point is drawn at steps 5, 10,
                        // 15 and onward.
                        if (m_boom_time - m_last_boom > 4)
                        {
                            float boom_x = RandomNumber.GetFloat(X + m_hit_box.OffsetX - 150,
                                X + m_block_dim - m_hit_box.OffsetX - 150);
                            float boom_y = RandomNumber.GetFloat(Y + m_hit_box.OffsetY - 150,
                                Y + m_block_dim - m_hit_box.OffsetY - 150);

                            m_last_boom = m_boom_time;
                        }
                    }
                }
                else
                {
                    Enabled = false;
                }


                m_boom_time++;
            }

            base.Step(gameTime);
        }


        public override void HandleCollision(Collision Collision)
        {



            // A Hanger deals 10 damage, which is enough to set off the block's 5 health in one
            // contact.
            if (Collision.Subject.Name == "Hanger")
            {
                TakeHit(10, Collision.Intersection);
            }


            else if (Exploded && Collision.Subject.Name == "Brick")
            {
                Brick brick = (Brick)Collision.Subject;
                brick.TakeHit(1, Collision.Intersection);
            }

            else if (Collision.Subject.Name == "obj_Player_Bullet" && m_boom_time > 0)
            {
                return;
            }

            else if (Collision.Subject.Name == "obj_Player")
            {
                return;
            }



            base.HandleCollision(Collision);
        }


        public override void TakeHit(float Damage, Vector2 Location)
        {
            m_health -= Damage;

            // The !m_exploded check makes the explosion trigger only once. Later hits only lower
            // health further.
            if (m_health <= 0 && !m_exploded)
            {
                m_exploded = true;

                m_hit_box.OffsetX = -160;
                m_hit_box.OffsetY = -160;
                // 5 × 80 gives a 400-unit square with offsets of -160.
                m_hit_box.Width = m_block_dim * 5;
                m_hit_box.Height = m_block_dim * 5;
                
                SoundManager.Play(m_sfx_explode);
            }

            base.TakeHit(Damage, Location);
        }


        public override void Initialise(string Parameters)
        {
            Enabled = true;


            CurrentAnimation.Visible = true;
            string[] str_pos = Parameters.Split(',');
            // A failed parse leaves that coordinate at 0, which the -40 shift then applies to.
            float.TryParse(str_pos[0], out m_game_pos.X);
            float.TryParse(str_pos[1], out m_game_pos.Y);

            m_game_pos.X += m_block_offset_x;
            m_game_pos.Y += m_block_offset_y;

            CurrentAnimation.Play();

            // Restores the 80-unit box, since a previous explosion may have enlarged it.
            m_hit_box.OffsetX = m_block_dim / 2;
            m_hit_box.OffsetY = m_block_dim / 2;

            m_hit_box.Width = m_block_dim;
            m_hit_box.Height = m_block_dim;
            m_hit_box.Enabled = true;

            m_last_boom = 0;
            m_boom_time = 0;

            m_health = 5.0f;

            m_exploded = false;


            // MaxEnemies is lowered by one on every Initialise.
            ScoreKeeper.MaxEnemies--;

            base.Initialise(Parameters);

        }
    }
}
