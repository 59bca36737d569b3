/*
 * Defines a rectangular trigger that, once its condition holds, passes each of its events in order
 * to its owning Level's HandleEvent. Level reuses triggers from a pool, so Initialise resets the
 * condition to Camera and clears the events and the fired flag before new events and a condition
 * are added. A Camera condition is tested on every Step against the active camera's rectangle. An
 * ActorName condition is tested only in HandleCollision, against the name of the colliding actor.
 * With FireOnce set, the trigger runs its events once and then ignores both paths.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Engine.Graphics;
using Engine.Lists;

namespace Engine.Objects
{
    public class Trigger : Actor
    {
        /// <summary>
        /// Value type, so each copy added with AddEvent is independent of the one the loader
        /// filled.
        /// </summary>
        public struct Event
        {
            public int TriggerID;
            public string ActorName;
            public string Type;
            public string Params;
        }

        protected enum ConditionType
        {
            Camera,
            ActorName,
        }

        protected List<Event> m_events;

        protected Level m_level;

        protected int m_trigger_id;
        protected bool m_has_fired;
        protected bool m_fire_once;

        protected ConditionType m_trigger_condition_type;
        protected string m_trigger_condition_value;

        public Trigger()
        {
            m_basic_type = BasicTypes.Trigger;

            m_events = new List<Event>();

            Enabled = false;

            // The hit box starts at 10 by 10 and is resized from the data in Initialise.
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 10, 10, 0, 0);
        }

        ~Trigger()
        {
            m_events.Clear();
        }

        public void Initialise( Level Parent,
                                int TriggerID,                               
                                string TriggerName,
                                float X,
                                float Y,
                                float Width,
                                float Height,
                                bool FireOnce)
        {
            m_level = Parent;

            m_trigger_id = TriggerID;
            m_name = TriggerName;
            m_has_fired = false;
            m_fire_once = FireOnce;
            m_trigger_condition_type = ConditionType.Camera;
            m_trigger_condition_value = null;
            m_weight = 0f;

            m_events.Clear();

            m_game_pos.X = X;
            m_game_pos.Y = Y;

            m_hit_box.Width = Width;
            m_hit_box.Height = Height;

            Enabled = true;
        }

        /// <summary>
        /// Only an ActorName condition fires here, and only when the colliding subject's name
        /// equals the stored value; an empty or null value never matches.
        /// </summary>
        public override void HandleCollision(Physics.Collision Collision)
        {
            if (m_has_fired && m_fire_once)
            {
                return;
            }

            bool fire_trigger = false;
         
            if (m_trigger_condition_type == ConditionType.ActorName)
            {
                if (!String.IsNullOrEmpty( m_trigger_condition_value ) 
                    && m_trigger_condition_value == Collision.Subject.Name)
                {
                    fire_trigger = true;
                }
            }

            if (fire_trigger)
            {
                // run events..
                for (int i = 0; i < m_events.Count; i++)
                {
                    m_level.HandleEvent( m_events[i] );
                }
                m_has_fired = true;
            }
        }

        public int TriggerID { get { return m_trigger_id; } }

        public void AddEvent( Event NewEvent )
        {
            m_events.Add( NewEvent );
        }

        /// <summary>
        /// Unknown type strings leave the current condition unchanged, and a later call overwrites
        /// an earlier one.
        /// </summary>
        public void AddCondition( string Type, string Value)
        {
            switch( Type )
            {
                case "actor_name":
                {
                    m_trigger_condition_value = Value;
                    m_trigger_condition_type = ConditionType.ActorName;
                    break;
                }
                case "camera":
                {
                    m_trigger_condition_value = Value;
                    m_trigger_condition_type = ConditionType.Camera;
                    break;
                }
            }
        }

        // Fires trigger events when the trigger comes inside the camera bounds.
        public override void Step( GameTime gameTime )
        {
            // Once a fire-once trigger has fired, Step returns before base.Step, so the base step
            // no longer runs for it.
            if (m_has_fired && m_fire_once)
            {
                return;
            }

            bool fire_trigger = false;

            // An ActorName condition has no case here, so such triggers fire only through
            // HandleCollision.
            switch (m_trigger_condition_type)
            {
                case ConditionType.Camera:
                    float camera_width = CameraManager.m_active.m_width;
                    float camera_height = CameraManager.m_active.m_height;

                    float c_L = CameraManager.m_active.m_location.X;
                    float c_R = c_L+camera_width;    
            
                    float c_T = CameraManager.m_active.m_location.Y;
                    float c_B = c_T+camera_height;  

                    // Tests whether the camera and the hit box overlap. Touching at the camera's
                    // left or top edge counts, but the right and bottom edges must overlap
                    // strictly. For example, a camera spanning x 0 to 800 fires for a trigger
                    // whose left edge is 799 but not for one whose left edge is 800.
                    if (c_L <= HitBox.m_corners[2].X && // and trigger right greater than camera left
                        c_T <= HitBox.m_corners[3].Y && // and trigger bottom is greater than camera top
                        c_R > HitBox.m_corners[0].X && // and camera right is greater than trigger left
                        c_B > HitBox.m_corners[0].Y) // and camera bottom is greater than trigger top
                    {			
                        fire_trigger = true;
                    }                   
                    break;
            }

            if (fire_trigger)
            {
                // run events..
                for (int i = 0; i < m_events.Count; i++)
                {
                    m_level.HandleEvent( m_events[i] );
                }
                m_has_fired = true;
            }

            base.Step( gameTime );
        }
    }
}
