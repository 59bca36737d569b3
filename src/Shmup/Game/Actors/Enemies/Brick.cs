/*
 * Models a breakable block that carries a solid Surface child, shows damage through its sprite
 * frame and crumbles into dust when its health runs out. Initialise places the block and its
 * surface from a centre point in the parameter string. TakeHit lowers health and either moves to
 * the next damage frame through UpdateBlock or breaks the block. Step flashes the sprite while the
 * hurt alarm runs. Breaking disables the hit box and surface, and Initialise turns them back on,
 * so the same object can be reused.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Utilities;
using static Engine.Utilities.Alarms;
using Engine.Lists;
using Engine.Graphics;
using Engine.Physics;

namespace Shmup.Game.Actors.Enemies
{
    class Brick : Enemy
    {
        /// <summary>
        /// Side length of the square block. The offsets are minus half of it, so the stored
        /// position is the top-left corner while the parsed point is the centre.
        /// </summary>
        protected const int m_block_dim = 80;
        protected const int m_block_offset_x = -(m_block_dim / 2);
        protected const int m_block_offset_y = -(m_block_dim / 2);
        /// <summary>
        /// Gives each brick's hurt alarm its own name; it is increased right after each alarm is
        /// made.
        /// </summary>
        static private int sm_brick_count = 0;

        protected Surface m_surface;

        protected Alarm m_hurt_alarm;
        SoundEffect m_sfx_brick;

        public Brick(string Parameters) : base(Parameters)
        {
            // Clears the children set up by the base constructor, so the surface added below is
            // the only child.
            m_children.Clear();

            m_get_collisions = false;
            
            // The hit box offset of +40 on each axis cancels the -40 that Initialise applies to
            // the position, so the box starts at the parsed point.
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, m_block_dim, m_block_dim, -m_block_offset_x, -m_block_offset_y);

            m_surface = new Surface();
            m_children.Add(m_surface);
            m_surface.HitBox = null;
            MoveThroughSurfaces = true;
            m_hurt_alarm = Alarms.New("Brick_Hurt_" + sm_brick_count, 0, 0, 600, false);

            sm_brick_count++;

            CurrentAnimation.SetSprite(SpriteManager.Get("spr_block"));
            CurrentAnimation.Stop();
            CurrentAnimation.Layer = 26;

            m_sfx_brick = SoundManager.Get("sfx_Brick_Crumble");

            m_stop_bullet = true;

            m_type = "Brick";
            m_name = m_type;

            m_weight = 0;

            //no souls for this one
            ObjectManager.Remove(m_soul);
            m_soul = null;
        }

        public override void Step(GameTime gameTime)
        {
            // Flashing runs only while the hurt alarm counts down and the brick is alive;
            // otherwise a flash still showing is turned off with 0.
            if (!m_hurt_alarm.IsDone && m_health > 0)
            {
                ToggleFlash(m_hurt_alarm.Remaining.TotalMilliseconds);
            }
            else if(m_flashing)
            {
                ToggleFlash(0);
            }

            base.Step(gameTime);
        }

        public override void TakeHit(float Damage, Vector2 Location)
        {
            // A hit on a broken brick changes nothing here, but base.TakeHit below still runs for
            // it.
            if (m_health > 0)
            {
                m_health -= Damage;
                
                if (m_health > 0)
                {
                    UpdateBlock();
                }
                else
                {
                    SaveLoadHelper.Stats.BricksBroken++;

                    // Disabling both the hit box and the surface stops the rubble from being hit
                    // or used as a surface.
                    m_hit_box.Enabled = false;
                    m_surface.Enabled = false;

                    // Moves the position 80 left and 30 up before the dust sprite, which is drawn
                    // from that position, replaces the block.
                    m_game_pos.X -= m_block_dim;
                    m_game_pos.Y -= 30;
                    CurrentAnimation.SetSprite(SpriteManager.Get("spr_block_dust"));
                    // When GetInt returns 0, the dust starts one frame further on.
                    if (RandomNumber.GetInt(0, 2) == 0)
                    {
                        CurrentAnimation.CurrentFrame = 1;
                    }
                    CurrentAnimation.OnFinish = Animation.Finish.Disappear;
                    CurrentAnimation.Visible = true;
                    CurrentAnimation.FrameDelay = 4;
                    CurrentAnimation.Play();
                    // The crumble sound plays unless the damage is exactly 1.
                    if (Damage != 1)
                    {
                        SoundManager.Play(m_sfx_brick);
                    }
                    EffectsHandler.Create(Center.X, Center.Y, 1, EffectsHandler.EffectType.Stone_Crumble);

                }
                // Restarts the flash timer on every hit, breaking hits included; Step stops
                // flashing once health is 0.
                m_hurt_alarm.ReStart();
            }

            base.TakeHit(Damage, Location);
        }
        private void UpdateBlock()
        {
            // Frame follows lost health against the starting 10, e.g. health 5 of a 4-frame
            // sprite: 4 - ceil(0.5*4) = 2.
            CurrentAnimation.CurrentFrame = CurrentAnimation.FrameCount - (int)Math.Ceiling(((m_health / 10) * CurrentAnimation.FrameCount));
        }

        public override void HandleCollision(Collision Collision)
        {
            // Player contacts are dropped here and never reach the base handler.
            if (Collision.Subject.Name == "obj_Player")
            {
                return;
            }
            base.HandleCollision(Collision);
        }

        public override void Initialise(string Parameters)
        {
            Enabled = true;
            // Re-enabling the hit box and surface undoes any earlier break.
            m_hit_box.Enabled = true;
            m_surface.Enabled = true;

            string[] Pars = Parameters.Split(',');

            // TryParse leaves 0 in any coordinate it cannot read.
            float.TryParse(Pars[0], out m_game_pos.X);
            float.TryParse(Pars[1], out m_game_pos.Y);

            // For example, a centre of (400, 300) gives a position of (360, 260), and the surface
            // below is set back at (400, 300).
            m_game_pos.X += m_block_offset_x;
            m_game_pos.Y += m_block_offset_y;

            Vector2 Pos = m_game_pos;
            Pos.X -= m_block_offset_x;
            Pos.Y -= m_block_offset_y;
            m_surface.Initialise(Pos, m_block_dim, m_block_dim);
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_block"));
            // Clears the Disappear setting that the dust animation left behind.
            CurrentAnimation.OnFinish = Animation.Finish.None;
            CurrentAnimation.Stop();

            // 10 is the full-health value that UpdateBlock divides by.
            m_health = 10;

            ScoreKeeper.MaxEnemies--;

            base.Initialise(Parameters);
        }
    }
}
