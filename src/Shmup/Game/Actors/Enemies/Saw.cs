/*
 * Saw is a spinning hazard that either stays still or slides back and forth between a start point
 * and a destination, pausing at each end. Built with the parameter "move", it gets ten track
 * pieces, and Initialise then parses the route and lays out as many of them as the route needs.
 * Step waits out m_wait, then compares the distance to the current target with the speed to decide
 * when to turn round. It does not stop bullets, passes through surfaces, and has its soul removed
 * in the constructor.
 */
using Engine.Graphics;
using Engine.Lists;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Physics;
using Engine.Utilities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Shmup.Game.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shmup.Game.Actors.Enemies
{
    class Saw : Enemy
    {
        #region Field Region

        protected Vector2 m_destination;
        protected Vector2 m_start_pos;
        /// <summary>
        /// True while heading for m_destination, false while heading back to m_start_pos.
        /// </summary>
        protected bool m_to_fro;
        /// <summary>
        /// Steps left in the pause at an end; motion resumes once it drops below 0, so a pause of
        /// 30 resumes on the 31st step.
        /// </summary>
        protected int m_wait;
        protected static int sm_wait_time = 30;
        private static int sm_saws_count = 0;
        /// <summary>
        /// Speed used while moving; 0 means the saw stays still.
        /// </summary>
        protected float m_saw_speed;
        protected int m_spark_interval;
        /// <summary>
        /// Only built when the constructor's parameter is exactly "move"; otherwise null and no
        /// track is drawn.
        /// </summary>
        protected GameObject[] m_track;

        #endregion Field Region

        #region Constructor Region

        public Saw(string Parameters) : base(Parameters)
        {
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 85, 85, 37, 37);
            m_type = "Saw";
            m_stop_bullet = false;
            MoveThroughSurfaces = true;
            CurrentAnimation.Layer = -1;
            if (Parameters == "move")
            {
                Sprite s = SpriteManager.Get("spr_saw_track");
                const int max_new_objs = 10;
                m_track = new GameObject[max_new_objs];
                for (int i = 0; i < m_track.Count(); i++)
                {
                    m_track[i] = new GameObject("obj_saw_track_" + sm_saws_count.ToString() + "_" + i.ToString());
                    m_track[i].CurrentAnimation.SetSprite(s);
                    m_track[i].CurrentAnimation.Stop();
                    m_track[i].Enabled = false;
                    // Track pieces sit one layer below the saw.
                    m_track[i].CurrentAnimation.Layer = CurrentAnimation.Layer - 1;
                    m_track[i].CurrentAnimation.Pivot = new Vector2(m_track[i].CurrentAnimation.Width / 2, m_track[i].CurrentAnimation.Height / 2);
                    m_children.Add(m_track[i]);
                }
            }

            m_weight = 0;
            m_basic_type = BasicTypes.Actor;
            sm_saws_count++;

            // The soul from the base enemy is taken out of ObjectManager and dropped.
            ObjectManager.Remove(m_soul);
            m_soul = null;
        }
        #endregion Constructor Region

        #region Method Region
        public override void Step(GameTime gameTime)
        {
           
            // m_speed.X holds the saw's speed on any route, so sparks come every 7th step while it
            // moves and stop during pauses.
            if (m_speed.X != 0)
            {
                if (++m_spark_interval > 6)
                {
                    var p = Center;
                    EffectsHandler.Create(p.X, p.Y, 1, EffectsHandler.EffectType.Spark);
                    m_spark_interval = 0;
                }
            }

            // During a pause m_speed stays 0; once m_wait is below 0 the speed is restored every
            // step.
            if (--m_wait < 0)
            {
                m_speed.X = m_saw_speed;
                m_speed.Y = m_saw_speed;
                if (m_to_fro)
                {
                    Vector2 dist = m_destination - m_game_pos;
                    // Turn round when the target is closer than one step's speed. Example: at
                    // speed 5 with 3 units left, direction flips, a 30-step pause starts and the
                    // saw stops there, not on the exact point. With speed 0 this never fires.
                    if (dist.Length() < m_speed.X)
                    {
                        m_direction = -m_direction;
                        m_to_fro = false;
                        m_wait = sm_wait_time;
                        m_speed.X = 0;
                        m_speed.Y = 0;
                    }
                }
                else
                {
                    Vector2 dist = m_start_pos - m_game_pos;
                    if (dist.Length() < m_speed.X)
                    {
                        m_direction = -m_direction;
                        m_to_fro = true;
                        m_wait = sm_wait_time;
                        m_speed.X = 0;
                        m_speed.Y = 0;
                    }
                }
            }
            base.Step(gameTime);
        }

        /// <summary>
        /// Parameters are "x,y[,destX,destY[,speed]]", and fields that fail to parse become 0. With
        /// a destination the direction is the unit vector toward it and the speed defaults to 5; a
        /// fifth field overrides the speed.
        /// </summary>
        public override void Initialise(string Parameters)
        {
            HitBox.Enabled = true;
            Enabled = true;
            m_to_fro = true;
            m_wait = 0;
            float pos_x = 0.0f;
            float pos_y = 0.0f;

            string[] strargs = Parameters.Split(',');
            float.TryParse(strargs[0], out pos_x);
            float.TryParse(strargs[1], out pos_y);
            m_game_pos.X = pos_x;
            m_game_pos.Y = pos_y;
            m_start_pos = m_game_pos;
            m_saw_speed = 0;

            // Without a destination the route has zero length and speed 0, so the saw stays put
            // and no track is laid.
            m_destination = m_game_pos;
            if (strargs.Length > 2)
            {
                float.TryParse(strargs[2], out pos_x);
                float.TryParse(strargs[3], out pos_y);
                m_destination.X = pos_x;
                m_destination.Y = pos_y;

                m_direction = m_destination - m_game_pos;
                m_direction.Normalize();
                m_saw_speed = 5;
            }

            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Saw"));
            CurrentAnimation.Pivot = new Vector2(CurrentAnimation.Width / 2, CurrentAnimation.Height / 2);
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.FrameDelay = 2.0f;
            CurrentAnimation.Visible = true;
            // Random start frame and angle vary the look between saws.
            CurrentAnimation.CurrentFrame = RandomNumber.GetInt(0, CurrentAnimation.FrameCount);
            CurrentAnimation.Rotation = MathHelper.ToRadians(RandomNumber.GetInt(0, 365));
            CurrentAnimation.Play();

            if (m_track != null)
            {
                int tracks_created = 0;
                int distance_moved_for_track = 80;
                // One track piece per 80 units of route, plus one extra to cover both ends.
                // Example: a route of 400 gives 5 + 1 = 6 pieces. A route of 800 or more is held to
                // the 10 pieces that exist, so its track stops short of the far end.
                int tracks_needed = (int)(m_destination - m_start_pos).Length() / distance_moved_for_track;
                if (tracks_needed > 0)
                {
                    tracks_needed = Math.Min(tracks_needed + 1, m_track.Length);
                    
                    int i = 0;
                    while (i < tracks_needed)
                    {
                        // Routes with a Y change lay pieces 80 apart in Y from the start, offset
                        // by 39, and 40 to the right. Example: start (100,200) to (100,440) is 240
                        // long, giving 4 pieces at Y 239, 319, 399, 479 and X 140.
                        if (m_destination.Y != m_start_pos.Y) //Vertical
                        {
                            m_track[i].CurrentAnimation.Rotation = 0;
                            if (m_destination.Y > m_start_pos.Y)
                            {
                                m_track[i].Y = m_start_pos.Y + (i * distance_moved_for_track) + (distance_moved_for_track / 2 - 1);
                            }
                            else
                            {
                                m_track[i].Y = m_start_pos.Y - (i * distance_moved_for_track) + (distance_moved_for_track / 2 - 1);
                            }
                        }
                        else //Horizontal
                        {
                            m_track[i].Y = m_start_pos.Y + distance_moved_for_track / 2;
                        }

                        // Routes with an X change do the same along X and turn pieces 90 degrees;
                        // on a diagonal both branches run, so pieces step in both axes and end up
                        // turned.
                        if (m_destination.X != m_start_pos.X) //horizontal
                        {
                            m_track[i].CurrentAnimation.Rotation = MathHelper.ToRadians(90);
                            if (m_destination.X > m_start_pos.X)
                            {
                                m_track[i].X = m_start_pos.X + (i * distance_moved_for_track) + (distance_moved_for_track / 2 - 1);
                            }
                            else
                            {
                                m_track[i].X = m_start_pos.X - (i * distance_moved_for_track) + (distance_moved_for_track / 2 - 1);
                            }
                        }
                        else //vertical
                        {
                            m_track[i].X = m_start_pos.X + distance_moved_for_track / 2;
                        }

                        m_track[i].Enabled = true;
                        // End pieces use frame 0 and middle pieces frame 1.
                        if (i == 0 || i == tracks_needed - 1)
                        {
                            m_track[i].CurrentAnimation.CurrentFrame = 0;
                        }
                        else
                        {
                            m_track[i].CurrentAnimation.CurrentFrame = 1;
                        }
                        i++;
                    }
                    tracks_created = tracks_needed;

                    // The first or last end piece is flipped vertically depending on whether the
                    // route goes down in Y; a flat route takes the else branch.
                    if (m_destination.Y > m_start_pos.Y) //Going down
                    {
                        m_track[0].CurrentAnimation.Flip = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically;
                        m_track[tracks_needed - 1].CurrentAnimation.Flip = Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
                    }
                    else //Going Up
                    {
                        m_track[0].CurrentAnimation.Flip = Microsoft.Xna.Framework.Graphics.SpriteEffects.None;
                        m_track[tracks_needed - 1].CurrentAnimation.Flip = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically;
                    }
                }
                
                // Pieces past those used are disabled, which covers all ten when the route is
                // shorter than 80.
                for (int i = tracks_created; i < m_track.Count(); i++)
                {
                    m_track[i].Enabled = false;
                }
            }

            if (strargs.Length > 4)
            {
                // A fifth field that fails to parse leaves the speed at 0, since TryParse writes 0
                // on failure.
                float.TryParse(strargs[4], out m_saw_speed);
            }

            m_speed.X = m_saw_speed;
            m_speed.Y = m_saw_speed;
            // Each call lowers ScoreKeeper.MaxEnemies by one.
            ScoreKeeper.MaxEnemies--;
             base.Initialise(Parameters);
        }
        #endregion Method Region
    }
}
