using System;
using Microsoft.Xna.Framework;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;

namespace Engine.Physics
{
    /// <summary>
    /// World settings and the overlap tests that turn touching boxes into logged collisions.
    /// </summary>
    public static class Physics
    {
        #region members
        private static float m_game_speed = 1f;
        private static Vector2 m_gravity = new Vector2(0, 1);
        #endregion

        #region methods
        /// <summary>
        /// Logs a collision on Check when its box overlaps Other's: bounding boxes against a
        /// surface, hit boxes against any other actor. When both actors collect collisions the
        /// pair is logged once, on the one with the lower ID, so a hit is serviced once. Actors of
        /// one kind share a name and pass each other by.
        /// </summary>
        public static void GetActorCollisions(Actor Check, Actor Other)
        {
            if (Check.Name == Other.Name || !Check.Enabled || !Other.Enabled)
                return;

            if (Other.m_get_collisions && Other.ID < Check.ID)
                return;

            bool surface = Other.BasicType == GameObject.BasicTypes.Surface;
            BoundingBox own_box = surface ? Check.BoundingBox : Check.HitBox;
            BoundingBox other_box = surface ? Other.BoundingBox : Other.HitBox;

            Collision collision = CheckBoundingBoxes(own_box, other_box);
            if (collision == null)
                return;

            // Between two actors the intersection is where they meet: the centre of the overlap.
            if (!surface)
            {
                collision.Intersection = new Vector2(
                    (Math.Max(own_box.m_corners[0].X, other_box.m_corners[0].X) + Math.Min(own_box.m_corners[3].X, other_box.m_corners[3].X)) / 2,
                    (Math.Max(own_box.m_corners[0].Y, other_box.m_corners[0].Y) + Math.Min(own_box.m_corners[3].Y, other_box.m_corners[3].Y)) / 2);
            }

            Check.AddCollision(collision);
        }

        /// <summary>
        /// Returns a collision whose subject is B's owner when the boxes overlap, else null. The
        /// intersection is how far A must move back out of B through the nearest of B's active
        /// edges; the approach direction points from B's centre to A's.
        /// </summary>
        public static Collision CheckBoundingBoxes(BoundingBox A, BoundingBox B)
        {
            if (A == null || B == null || !A.Enabled || !B.Enabled)
                return null;

            Vector2 a_min = A.m_corners[0], a_max = A.m_corners[3];
            Vector2 b_min = B.m_corners[0], b_max = B.m_corners[3];

            if (a_min.X >= b_max.X || a_max.X <= b_min.X || a_min.Y >= b_max.Y || a_max.Y <= b_min.Y)
                return null;

            // The depth through each of B's edges; the shallowest active one is the way out.
            float[] depth = { a_max.X - b_min.X, b_max.X - a_min.X, a_max.Y - b_min.Y, b_max.Y - a_min.Y };
            BoundingBox.Edges[] edges = { BoundingBox.Edges.Left, BoundingBox.Edges.Right, BoundingBox.Edges.Top, BoundingBox.Edges.Bottom };
            int best = -1;
            for (int i = 0; i < 4; i++)
            {
                if ((B.ActiveEdges & edges[i]) != 0 && (best < 0 || depth[i] < depth[best]))
                    best = i;
            }

            if (best < 0)
                return null;

            Vector2 push = Vector2.Zero;
            switch (edges[best])
            {
                case BoundingBox.Edges.Left: push.X = depth[best]; break;
                case BoundingBox.Edges.Right: push.X = -depth[best]; break;
                case BoundingBox.Edges.Top: push.Y = depth[best]; break;
                case BoundingBox.Edges.Bottom: push.Y = -depth[best]; break;
            }

            Vector2 approach = (a_min + a_max) / 2 - (b_min + b_max) / 2;
            if (approach != Vector2.Zero)
                approach.Normalize();

            Collision collision = new Collision();
            collision.Init(B, push.X, push.Y, approach, edges[best]);
            return collision;
        }
        #endregion

        #region properties
        /// <summary>Scales every step: 1 is normal speed</summary>
        public static float GameSpeed
        {
            get { return m_game_speed; }
            set { m_game_speed = value; }
        }

        /// <summary>Added to an actor's position each step, times its weight</summary>
        public static Vector2 Gravity
        {
            get { return m_gravity; }
            set { m_gravity = value; }
        }
        #endregion
    }
}
