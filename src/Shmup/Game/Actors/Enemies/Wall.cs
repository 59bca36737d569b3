/*
 * Builds a scrolling wall from a collision Surface plus two pairs of blocks that tile vertically.
 * Initialise reads x, y and scroll speed from Parameters, places the surface and stacks each pair
 * one sprite height apart, mirroring the blocks when the wall lies on the right half of the
 * screen. Each Step shifts everything by the camera's X delta and moves the front pair down at the
 * scroll speed and the back pair at 0.7 of it. Any block that passes one sprite height is wrapped
 * back above its partner, so the pairs loop.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Engine.Input;
using Engine.Graphics;
using Engine.Lists;
using Engine.Physics;
using Engine.Objects;


namespace Shmup.Game.Actors.Enemies
{
    class Wall : Enemy
    {
        //-----------------------------------------------
        // Attached
        protected Surface m_surface;
        /// <summary>
        /// There are two front blocks on layer 18 and two back blocks on layer -3. Each pair is
        /// stacked one sprite height apart and loops vertically.
        /// </summary>
        protected GameObject[] m_walls_1;
        protected GameObject[] m_walls_2;

        // Scroll speed
        protected float m_scroll_speed;

        // Depth
        protected float m_depth;

        // Old pos
        protected Vector2 m_old_pos;


        /// <summary>
        /// Constructor.
        /// </summary>

        public Wall(string Parameters)
            :base(Parameters)
        {
            // Get surface
            m_surface = new Surface();
            m_children.Add(m_surface);

            // These are defaults: Initialise's third parameter replaces the speed, and m_depth
            // scales how far the back pair moves.
            m_scroll_speed = 10;
            m_depth = 0.7f;

            // Create objects
            m_walls_1 = new GameObject[2];
            for (int i = 0; i < m_walls_1.Length; ++i)
            {
                m_walls_1[i] = new GameObject("obj_SGWall_Block_" + i.ToString());
                m_walls_1[i].CurrentAnimation.SetSprite(SpriteManager.Get("spr_tile1"));
                m_walls_1[i].CurrentAnimation.Layer = 18;
                m_walls_1[i].CurrentAnimation.Play();
                m_children.Add(m_walls_1[i]);
            }

            m_walls_2 = new GameObject[2];
            for (int i = 0; i < m_walls_1.Length; ++i)
            {
                m_walls_2[i] = new GameObject("obj_SGWall_Block2_" + i.ToString());
                m_walls_2[i].CurrentAnimation.SetSprite(SpriteManager.Get("spr_tile2"));
                m_walls_2[i].CurrentAnimation.Layer = -3;
                m_walls_2[i].CurrentAnimation.Play();
                m_children.Add(m_walls_2[i]);
            }

            m_type = "SGWall";
            m_name = m_type;
            m_weight = 0;
        }
        

        /// <summary>
        /// Scroll.
        /// </summary>
        
        public override void Step(GameTime gameTime)
        {
            // Scroll
            m_game_pos.X += CameraManager.m_active.m_delta.X;
            m_surface.X += CameraManager.m_active.m_delta.X;

            // The blocks take the camera's X delta but their own Y step, m_scroll_speed; for
            // example, 10 per step for the front pair.
            Vector2 walldelta = CameraManager.m_active.m_delta;
            walldelta.Y = m_scroll_speed;

            m_walls_1[0].Location += walldelta;
            m_walls_1[1].Location += walldelta;

            // The back pair moves at 0.7 of that (7 per step at speed 10), which gives a parallax
            // effect.
            walldelta.Y *= m_depth;

            m_walls_2[0].Location += walldelta;
            m_walls_2[1].Location += walldelta;

            // Positioning
            for (int i = 0; i < m_walls_1.Length; ++i)
            {
                // A block that passes one sprite height is moved up by two heights, above its
                // partner. With a height of 100, Y 105 becomes -95.
                if (m_walls_1[i].Y > m_walls_1[i].CurrentAnimation.Height)
                {
                    m_walls_1[i].Y -= m_walls_1[i].CurrentAnimation.Height * 2;
                }

                if (m_walls_2[i].Y > m_walls_2[i].CurrentAnimation.Height)
                {
                    m_walls_2[i].Y -= m_walls_2[i].CurrentAnimation.Height * 2;
                }
            }

            m_old_pos = m_game_pos;

            // Update
            base.Step(gameTime);
        }


        /// <summary>
        /// Initialise.
        /// </summary>

        public override void Initialise(string Parameters)
        {
            // Enable
            Enabled = true;

            // Parse params
            string[] split = Parameters.Split(',');
            // Parameters must hold at least three comma-separated fields: x, y and scroll speed. A
            // field that fails to parse leaves 0.
            float.TryParse(split[0], out m_game_pos.X);
            float.TryParse(split[1], out m_game_pos.Y);
            float.TryParse(split[2], out m_scroll_speed);

            m_speed.X = 0;
            // m_speed and m_direction are set to straight down at the scroll speed.
            m_speed.Y = m_scroll_speed;
            m_direction.Y = 1;

            m_surface.Initialise(m_game_pos, 80, 760);

            m_walls_1[0].Location = m_game_pos;
            m_walls_2[0].Location = m_game_pos;
            m_walls_1[1].Location = m_game_pos;
            m_walls_2[1].Location = m_game_pos;

            // The second block of each pair starts one sprite height above the first.
            m_walls_1[1].Y -= m_walls_1[1].CurrentAnimation.Height;
            m_walls_2[1].Y -= m_walls_2[1].CurrentAnimation.Height;

            // On the right half of the screen, the blocks are mirrored, the surface shifts 45
            // right and the back blocks shift 45 left. Otherwise, the back blocks shift 50 right.
            if (ScreenPos.X > 480 )
            {
                m_surface.X += 45;
                m_walls_1[0].CurrentAnimation.Flip = SpriteEffects.FlipHorizontally;
                m_walls_1[1].CurrentAnimation.Flip = SpriteEffects.FlipHorizontally;
                m_walls_2[0].CurrentAnimation.Flip = SpriteEffects.FlipHorizontally;
                m_walls_2[1].CurrentAnimation.Flip = SpriteEffects.FlipHorizontally;
                m_walls_2[0].X -= 45;
                m_walls_2[1].X -= 45;
            }
            else
            {
                m_walls_1[0].CurrentAnimation.Flip = SpriteEffects.None;
                m_walls_1[1].CurrentAnimation.Flip = SpriteEffects.None;
                m_walls_2[0].CurrentAnimation.Flip = SpriteEffects.None;
                m_walls_2[1].CurrentAnimation.Flip = SpriteEffects.None;
                m_walls_2[0].X += 50;
                m_walls_2[1].X += 50;
            }

            // Call base
            base.Initialise(Parameters);
        }
    } // End of class
} // End of namespace
