/*
 * Records one collision: the actor that owns the other bounding box, the intersection on each
 * axis, the approach direction and the edge that was hit. It also holds an alive flag, which the
 * constructor sets to false and Init sets to true.
 */
using Microsoft.Xna.Framework;

namespace Engine.Physics
{
    using Engine.Objects;

	public class Collision
	{
        protected Actor m_subject;
		protected Vector2 m_intersection;
		protected Vector2 m_approach_vec;
		protected bool m_alive;
        protected Objects.BoundingBox.Edges m_collided_edge;

        public Collision()
        {
            m_alive = false;
        }

        public void Init(BoundingBox Box, float XIntersection, float YIntersection, Vector2 ApproachDirection, BoundingBox.Edges Edge )
        {
            this.m_intersection.X = XIntersection;
            this.m_intersection.Y = YIntersection;
            m_approach_vec = ApproachDirection;
            m_subject = Box.Owner;
            m_collided_edge = Edge;

            m_alive = true;
        }

        public Actor Subject
        {
            get { return m_subject; }
            set { m_subject = value; }
        }

        public Vector2 Intersection
        {
            get { return m_intersection; }
            set { m_intersection = value; }
        }

        public Vector2 ApproachDirection
        {
            get { return m_approach_vec; }
            set { m_approach_vec = value; }
        }
        
        /// <summary>
        /// Assigning Alive, to either value, also clears Subject, so Subject stays null until the
        /// next Init.
        /// </summary>
        public bool Alive
        {
            get { return m_alive; }
            set 
            {
                m_alive = value; 
                m_subject = null; 
            }
        }

        public Objects.BoundingBox.Edges CollidedEdge
        {
            get { return m_collided_edge; }
        }
	}
}
