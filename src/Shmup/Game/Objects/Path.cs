using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Shmup.Game.Objects
{
    /// <summary>
    /// Moves a point along a list of waypoints at a given speed, forwards or backwards, with
    /// optional looping, smoothed turning and mirroring on either axis.
    /// </summary>
    class Path
    {
        protected List<Vector2> m_waypoints;
        protected int m_current_waypoint_index;
        protected Vector2 m_current_pos;
        protected Vector2 m_next_waypoint;
        private Vector2 m_old_direction;

        private bool m_mirrored_x;
        private bool m_mirrored_y;

        private bool m_loop;
        private bool m_reverse;
        private bool m_active;
        private float m_turn_rate;

        public Path()
        {
            m_current_waypoint_index = 0;
            m_current_pos = Vector2.Zero;
            m_old_direction = Vector2.Zero;

            m_waypoints = new List<Vector2>();

            Active = false;
            m_turn_rate = 1.0f;

            m_mirrored_x = false;
            m_mirrored_y = false;

            // Slot 0 always holds Vector2.Zero, so waypoints passed in or added start at index 1.
            // Start going forwards begins at the origin.
            m_waypoints.Add(Vector2.Zero);
        }
        public Path(Vector2[] Waypoints) : this()
        {
            m_waypoints.AddRange(Waypoints);
        }

        #region METHODS

        public void AddWaypoint(Vector2 Position)
        {
            m_waypoints.Add(Position);
        }

        public void RemoveWaypoint(int Index)
        {
        }

        public void ClearWaypoints()
        {
            // Re-adds the origin slot so index 0 stays valid after a clear.
            m_waypoints.Clear();
            m_waypoints.Add(Vector2.Zero);
            
            m_current_waypoint_index = 0;
            m_next_waypoint = Vector2.Zero;
        }

        public void Step(Vector2 Speed)
        {
            if (Active == true)
            {
                bool can_move = false;

                // In reverse, movement stops once index 1 is reached, so the origin slot at index
                // 0 is never walked to backwards.
                if (Reverse == true)    can_move = m_current_waypoint_index > 1;
                else                    can_move = m_current_waypoint_index < m_waypoints.Count - 1;

                if (can_move == true)
                {
                    Vector2 direction;

                    direction = m_next_waypoint - m_current_pos;
                    // If the target equals the current position, Normalize yields NaN components,
                    // which then carry into the position.
                    direction.Normalize();

                    // A TurnRate of 1 turns instantly. Smaller values blend with the last heading.
                    // Because the blend isn't renormalised, the step can be shorter than Speed.
                    direction = Vector2.Lerp(m_old_direction, direction, m_turn_rate);

                    m_current_pos += direction * Speed;

                    // Switches target once within one step's length of it, so the point isn't
                    // snapped onto the waypoint and can overshoot slightly.
                    if (Math.Abs((m_next_waypoint - m_current_pos).Length()) < Speed.Length())
                        SetNextWaypoint();

                    m_old_direction = direction;
                }
                else
                {
                    if (Loop == true)
                    {
                        // Only resets the index, one step behind where Start puts it in either
                        // direction, so the next waypoint reached loads the first target again.
                        // Start is not called, so the position and next target stay as they were.
                        m_current_waypoint_index = Reverse == true ? m_waypoints.Count : -1;
                    }
                    else
                    {
                        Active = false;
                        m_current_pos = Vector2.Zero;
                        m_current_waypoint_index = 0;
                    }
                }
            }
        }

        public void Start()
        {
            if (Reverse == true)
            {
                m_current_waypoint_index = m_waypoints.Count - 1;
                // Needs at least two waypoints, counting the origin slot. Otherwise the index is
                // out of range.
                m_next_waypoint = m_waypoints[m_current_waypoint_index - 1];
            }
            else
            {
                m_current_waypoint_index = 0;
                m_next_waypoint = m_waypoints[1];
            }

            m_current_pos = m_waypoints[m_current_waypoint_index];

            // The start position is mirrored along with the target.
            if (m_mirrored_x == true) m_next_waypoint.X = -m_next_waypoint.X;
            if (m_mirrored_y == true) m_next_waypoint.Y = -m_next_waypoint.Y;
            if (m_mirrored_x == true) m_current_pos.X = -m_current_pos.X;
            if (m_mirrored_y == true) m_current_pos.Y = -m_current_pos.Y;

            m_old_direction = Vector2.Zero;
            Active = true;
        }

        #endregion

        /// <summary>
        /// Set the next waypoint in whichever direction the path object is going
        /// </summary>
        private void SetNextWaypoint()
        {
            if (Reverse == true)
            {
                m_current_waypoint_index--;

                // When no further target exists, m_next_waypoint keeps its last value, already
                // mirrored, so it is not negated again below.
                if (m_current_waypoint_index > 1)
                    m_next_waypoint = m_waypoints[m_current_waypoint_index - 1];
                else
                    return;
            }
            else
            {
                m_current_waypoint_index++;

                if (m_current_waypoint_index < m_waypoints.Count - 1)
                    m_next_waypoint = m_waypoints[m_current_waypoint_index + 1];
                else
                    return;
            }

            if (m_mirrored_x == true) m_next_waypoint.X = -m_next_waypoint.X;
            if (m_mirrored_y == true) m_next_waypoint.Y = -m_next_waypoint.Y;
        }

        #region PROPERTIES

        /// <summary>
        /// Gets the list of waypoints
        /// </summary>
        public List<Vector2> Waypoints
        {
            get { return m_waypoints; }
        }
        /// <summary>
        /// Gets or sets the current target waypoint
        /// </summary>
        public int CurrentWaypoint
        {
            get { return m_current_waypoint_index; }
            set { m_current_waypoint_index = value; }
        }
        /// <summary>
        /// Gets the current position of the path object
        /// </summary>
        public Vector2 CurrentPos
        {
            get { return m_current_pos; }
        }

        /// <summary>
        /// Gets or sets whether the path restarts once complete
        /// </summary>
        public bool Loop
        {
            get { return m_loop; }
            set { m_loop = value; }
        }
        /// <summary>
        /// Gets or sets whether the path moves backwards through its waypoints
        /// </summary>
        public bool Reverse
        {
            get { return m_reverse; }
            set { m_reverse = value; }
        }
        /// <summary>
        /// Gets or sets whether the path is active
        /// </summary>
        public bool Active
        {
            get { return m_active; }
            set { m_active = value; }
        }
        /// <summary>
        /// Gets or sets the rate at which the path object turns from one heading to another
        /// </summary>
        public float TurnRate
        {
            get { return m_turn_rate; }
            set { m_turn_rate = value; }
        }

        public bool MirrorX
        {
            get { return m_mirrored_x; }
            set
            {
                // Negates the current target only on a real change, so setting the same value
                // twice doesn't flip it back.
                if (value != m_mirrored_x)
                    m_next_waypoint.X = -m_next_waypoint.X;

                m_mirrored_x = value;
            }
        }
        public bool MirrorY
        {
            get { return m_mirrored_y; }
            set
            {
                if (value != m_mirrored_y)
                    m_next_waypoint.Y = -m_next_waypoint.Y;

                m_mirrored_y = value;
            }
        }

        #endregion
    }
}
