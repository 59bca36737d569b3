#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using Engine.Physics;
#endregion

namespace Engine.Objects
{
    #region Actor
    /// <summary>
    /// A class that describes any object with a position, that doesn't live in a tile grid (e.g; generally, non-static objects).
    /// </summary>
    public class Actor : GameObject
    {
        #region Field Region
        protected Vector2 m_force;
        protected BoundingBox m_bounding_box;
        protected BoundingBox m_hit_box;
        protected List<Collision> m_collisions = new List<Collision>();
        public bool m_get_collisions;
        protected float m_weight;
        protected Vector2 m_direction;
        protected Vector2 m_speed;
        protected bool m_move_through_surfaces;
        #endregion

        #region Constructors
        public Actor(string Params)
            : base(null)
        {
            //parse useful information out of 'params'...
            ParseContructParams(Params);

            m_basic_type = BasicTypes.Actor;

            m_hit_box = null;
            m_bounding_box = null;
            m_move_through_surfaces = false;

            // Actors start disabled and stay inert until something enables them.
            Enabled = false;

            m_get_collisions = true;
            m_weight = 10.0f;
            m_direction = Vector2.Zero;
        }

        public Actor()
            : this(null)
        {
            m_basic_type = BasicTypes.Actor;
        }

        ~Actor()
        {

        }
        #endregion

        #region Methods

        public virtual void Initialise(string Parameters)
        {
			// Pending collisions are released the same way DoCollisions does, so a re-initialised
			// actor never services hits from before.
			for(int i = 0; i < m_collisions.Count; i++)
			{
				m_collisions[i].Subject = null;
				m_collisions[i].Alive = false;
			}

			m_collisions.Clear();
        }

        public virtual void ParseContructParams(string Params)
        {
            if (Params != null)
            {
                // Only the first comma-separated field is used, as the name. A null string leaves
                // the name unchanged.
                string[] p = Params.Split(','); //parse on commas
                m_name = p[0];
            }
        }

        public virtual void ParseInitParams(string Params)
        {
            //not anyone's business outside of this class.
        }
        #endregion

        #region Properties

        public Vector2 Force
        {
            get { return m_force; }
            set { m_force = value; }
        }

        public BoundingBox BoundingBox { get { return m_bounding_box; } }

        public BoundingBox HitBox
        {
            get { return m_hit_box; }
            set { m_hit_box = value; }
        }

        public void AddCollision(Collision Collision)
        {
            //log a Collision 'Collision' to be serviced by the object
            if (!m_collisions.Contains(Collision))
            {
                // The same collision instance logged twice is serviced only once.
                m_collisions.Add(Collision);
            }
        }

        public void DoCollisions()
        {
            //handle all logged m_collisions for this object...

            for (int c = 0; c < m_collisions.Count; c++)
            {
                // HandleCollision reads Subject, so it must run before Subject is cleared and the
                // entry is marked dead.
                Collision cl = m_collisions[c];
                HandleCollision(cl);
                cl.Alive = false;
                cl.Subject = null;
            }

            m_collisions.Clear(); //all pending collisions have been serviced.
        }

        public virtual void HandleCollision(Collision Collision)
        {
            //handle a collision with another entity (GameObject, Collider, etc).
            //this method can be overridden by descendant classes if desired

            //For example, say 'this' object is a 
            //player entity (Actor subclass) that was colliding with a Surface (collider) entity. 
            //If we didn't handle the collision, the player would fall through the ground as gravity is applied each frame.
            //However, we don't want the player to move with a force applied to itself to the Surface, as the player is a solid object.
            //Thus, we will call this method with the specific collision in question, which we can then interpret
            //and sove accordingly...

            //unless told otherwise, an Actor colliding with a surface is BAD...
            if (Collision.Subject.BasicType == BasicTypes.Surface &&
               BasicType != BasicTypes.Surface && !MoveThroughSurfaces)
            {
                //...so lets stop it by preventing penetration
                m_game_pos -= Collision.Intersection;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Step(GameTime gameTime)
        {
            #region set accel relative to gravity
            //update position, respecting 'GameSpeed'
            float step_size = Physics.Physics.GameSpeed;
            Vector2 gcalc = Physics.Physics.Gravity * Weight;
            // Force moves the actor at full strength before it decays, so a push set this frame
            // counts once undiminished.
            m_game_pos += (gcalc + m_force) * step_size;
            #endregion

            // Vector2 multiplication is per component, so Speed holds a separate rate for each
            // axis of Direction.
            m_game_pos += (m_direction * m_speed) * step_size;

            #region slide force backwards to 0 (like friction)
            // Each axis of the force shrinks toward zero by one unit per GameSpeed step and is
            // clamped so it never flips sign. For example, X = 2.5 at GameSpeed 1 goes 1.5, 0.5,
            // then 0, not -0.5.
            if (m_force.X > 0)
            {
                m_force.X -= 1 * step_size;

                if (m_force.X < 0)
                    m_force.X = 0;
            }
            else if (m_force.X < 0)
            {
                m_force.X += 1 * step_size;

                if (m_force.X > 0)
                    m_force.X = 0;
            }

            if (m_force.Y > 0)
            {
                m_force.Y -= 1 * step_size;

                if (m_force.Y < 0)
                    m_force.Y = 0;
            }
            else if (m_force.Y < 0)
            {
                m_force.Y += 1 * step_size;

                if (m_force.Y > 0)
                    m_force.Y = 0;
            }
            #endregion

            float w = 0;
            float h = 0;

            // The boxes are updated after the position changes so they match this frame's
            // position. Without a bounding box, w and h stay 0 and the bounds test uses the
            // position alone.
            if (BoundingBox != null)
            {
                BoundingBox.Update();
                w = BoundingBox.Width;
                h = BoundingBox.Height;
            }
            if (HitBox != null)
                HitBox.Update();

            //disable <self> if out of bounds...
            if(Positioning == ObjectPositioning.Relative)
            {
                // Only one edge is tested per step. The left check runs whenever X direction is
                // zero or negative, so the vertical checks run only for actors moving right.
                if (m_direction.X <= 0)
                {
                    // Adding the width means the right edge must pass the margin, so the actor is
                    // fully off to the left before it is disabled.
                    if (m_game_pos.X + w < Lists.CameraManager.m_active.m_location.X - 960)
                    {
                        Enabled = false;
                    }
                }
                else if(m_direction.Y <= 0)
                {
                    if (m_game_pos.Y + h < Lists.CameraManager.m_active.m_location.Y - 640)
                    {
                        Enabled = false;
                    }
                }
                else if (m_direction.Y > 0)
                {
                    // Testing the top edge without the height means the whole actor is below the
                    // margin.
                    if (m_game_pos.Y > Lists.CameraManager.m_active.m_location.Y + 1280)
                    {
                        Enabled = false;
                    }
                }
            }

            base.Step(gameTime);
        }

        public float Weight
        {
            get { return m_weight; }
            set { m_weight = value; }
        }

        public Vector2 Direction
        {
            get { return m_direction; }
            set { m_direction = value; }
        }

        public bool MoveThroughSurfaces
        {
            get { return m_move_through_surfaces; }
            set { m_move_through_surfaces = value; }
        }

        public Vector2 Speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        }
        #endregion
    }
    #endregion
}
