/*
 * Keeps an axis-aligned rectangle of four corners tied to an owning Actor and offset from its
 * Location. The constructor and Update place the top-left corner at Location plus the offsets,
 * build the other three corners from width and height, and then refresh a normalised diagonal. The
 * Width and Height setters move only the right or bottom corners, and offset changes take effect
 * at the next Update.
 */
using System;
using Engine.Lists;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Engine.Objects
{
    public class BoundingBox
    {
        public enum BoxType
        {
            Bounding,
            Hit
        }
        public enum Edges
        {
            /// <summary>
            /// The values are powers of two so edges combine as bit flags; the constructor sets all
            /// four, giving 15.
            /// </summary>
            Left = 1,
            Right = 2,
            Top = 4,
            Bottom = 8
        }
        /// <summary>
        /// Index order is 0 top-left, 1 top-right, 2 bottom-left, 3 bottom-right, and Width and
        /// Height are read from this order.
        /// </summary>
        public Vector2[] m_corners;
        protected int[] m_cornerRegionIDs;
        protected float m_offset_x;
        protected float m_offset_y;
        protected Actor m_owner;
        protected Edges m_active_edges;
        private bool m_enabled;
        protected Vector2 m_cross_gradiant;
        protected BoxType m_box_type; 

        public BoundingBox(Actor Owner, BoxType Type, float Width, float Height, float OffsetX, float OffsetY)
        {
            m_active_edges = Edges.Left | Edges.Right | Edges.Top | Edges.Bottom;

            m_owner = Owner;

            m_enabled = true;

            m_box_type = Type;

            // Create a set of storage points for corners.
                m_corners = new Vector2[4];
                m_cornerRegionIDs = new int[4];


                // Top Left
                m_offset_x = OffsetX;
                m_offset_y = OffsetY;
                m_corners[0].X = m_owner.Location.X + m_offset_x;
                m_corners[0].Y = m_owner.Location.Y + m_offset_y;

                // Top Right
                m_corners[1].X = m_corners[0].X + Width;
                m_corners[1].Y = m_corners[0].Y;

                // Bottom Left
                m_corners[2].X = m_corners[0].X;
                m_corners[2].Y = m_corners[0].Y + Height;

                // Bottom Right
                m_corners[3].X = m_corners[0].X + Width;
                m_corners[3].Y = m_corners[0].Y + Height;

                CalcGradiant();
        }

        public float Width
        {
            get
            {
                return m_corners[1].X - m_corners[0].X;
            }
            set
            {
                m_corners[1].X = m_corners[0].X + value;
                m_corners[3].X = m_corners[2].X + value;
            }
        }
        public float Height { get { return m_corners[2].Y - m_corners[0].Y; } set { m_corners[2].Y = m_corners[0].Y + value; m_corners[3].Y = m_corners[1].Y + value; } }
        public float OffsetX { get { return m_offset_x; } set { m_offset_x = value; } }
        public float OffsetY { get { return m_offset_y; } set { m_offset_y = value; } }
        public Actor Owner { get { return m_owner; } }
        public BoxType Type { get { return m_box_type; } }

        /// <summary>
        /// Width and Height are read before corner 0 moves because both come from the current
        /// corners. For example, a 32 by 48 box at Location (100, 50) with offsets (-16, -48) ends
        /// with corners from (84, 2) to (116, 50).
        /// </summary>
        public void Update()
        {
            float width = Width;
            float height = Height;
            m_corners[0].X = m_owner.Location.X + m_offset_x;
            m_corners[0].Y = m_owner.Location.Y + m_offset_y;

            // Top Right
            m_corners[1].X = m_corners[0].X + width;
            m_corners[1].Y = m_corners[0].Y;

            // Bottom Left
            m_corners[2].X = m_corners[0].X;
            m_corners[2].Y = m_corners[0].Y + height;

            // Bottom Right
            m_corners[3].X = m_corners[0].X + width;
            m_corners[3].Y = m_corners[0].Y + height;

            CalcGradiant();
        }

        /// <summary>
        /// This is the unit vector along the top-left to bottom-right diagonal, so a 30 by 40 box
        /// gives (0.6, 0.8). The Width and Height setters don't call it, so it stays out of date
        /// until the next Update.
        /// </summary>
        protected void CalcGradiant()
        {
            m_cross_gradiant.X = Width;
            m_cross_gradiant.Y = Height;
            m_cross_gradiant.Normalize();
        }
        public Vector2 CrossGradiant
        {
            get { return m_cross_gradiant; }
        }

        public Edges ActiveEdges
        {
            get { return m_active_edges; }
            set { m_active_edges = value; }
        }

        public bool Enabled { get { return m_enabled; } set { m_enabled = value; } }
    }
}
