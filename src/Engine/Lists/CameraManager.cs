using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Engine.Objects;
using Engine.Graphics;

namespace Engine.Lists
{
    /// <summary>
    /// Manages camera controls and provides an additional layer of abstraction between the graphics
    /// and list classes.
    /// </summary>
    public class CameraManager
    {
        /// <summary>
        /// Structure for holding information about cameras.
        /// </summary>
        public class Camera
        {
            /// <summary>
            /// Id assigned from sm_id_count; unique among cameras created during this run.
            /// </summary>
            public int m_id;
            public string m_name;
            
            public Vector2 m_location;

            public int m_width,
                       m_height;

            public float m_offset_x,
                         m_offset_y;

            /// <summary>
            /// A zero in any min or max component turns that clamp off in Update.
            /// </summary>
            public Vector2 m_min_location,
                            m_max_location,
                            m_old_pos,
                            m_delta;
            
            /// <summary>
            /// When non-null, Update recentres the camera on this object every frame.
            /// </summary>
            public GameObject m_subject;
            
            //THIS IS FOR FUTURE USE
            public float m_zoom,
                         m_rotation;
        }
#region Members
        // container for camera objects
        protected static List<Camera> m_cameras = new List<Camera>();
        
        /// <summary>
        /// Declared before m_default so the counter is already zero when the default camera is
        /// created.
        /// </summary>
        protected static int sm_id_count = 0;
        
        /// <summary>
        /// Static fields initialise in order, so m_cameras exists before this call adds the default
        /// camera, which gets id 0.
        /// </summary>
        protected static Camera m_default = CameraManager.New("Default", 0, 0);
        
        /// <summary>
        /// Starts on the default camera, so Update has a camera before any SetActive call.
        /// </summary>
        public static Camera m_active = m_default;
#endregion

#region Methods
        /// <summary>
        /// Returns a static camera.
        /// </summary>
        /// <param name="Name">Name to associate with the camera.</param>
        /// <param name="X">Static X location</param>
        /// <param name="Y">Static Y location.</param>
        /// <returns>A new camera.</returns>
        public static Camera New(string Name, float X, float Y)
        {
            // Static cameras take no name check, so duplicate names are possible; name lookups
            // then find the first one.
            Camera cam = new Camera();

            cam.m_name = Name;
            cam.m_id = sm_id_count++;

            cam.m_location.X = X;
            cam.m_location.Y = Y;
            cam.m_zoom = 1.0f;
            cam.m_rotation = 0;
            cam.m_subject = null;

            // Static cameras use the buffer size, while tracking cameras use the screen size.
            cam.m_width = Renderer.BufferWidth;
            cam.m_height = Renderer.BufferHeight;

            cam.m_offset_x = 0;
            cam.m_offset_y = 0;

            cam.m_min_location = Vector2.Zero;
            cam.m_max_location = Vector2.Zero;

            cam.m_old_pos = Vector2.Zero;

            m_cameras.Add(cam);

            return cam;
        }

        /// <summary>
        /// Returns a tracking camera based on a subject object.
        /// </summary>
        /// <param name="Name">Name to associate with the camera.</param>
        /// <param name="Subject">The subject object to follow.</param>
        /// <param name="OffsetX">X offset from the subject.</param>
        /// <param name="OffsetY">Y offset from the subject.</param>
        /// <returns>A new camera.</returns>
        public static Camera New(string Name, GameObject Subject, float OffsetX,
                                 float OffsetY)
        {
            //see if this camera already exists
            foreach (Camera cam in m_cameras)
            {
                // An existing camera with this name is returned unchanged, and the new subject and
                // offsets are ignored.
                if (Name == cam.m_name)
                {
                    return cam;
                }
            }

            Camera c = new Camera();

            c.m_name = Name;
            c.m_id = sm_id_count++;

            // A null Subject throws here.
            c.m_location.X = Subject.X;
            c.m_location.Y = Subject.Y;

            c.m_zoom = 1.0f;
            c.m_rotation = 0;
            c.m_subject = Subject;

            c.m_width = Renderer.ScreenWidth;
            c.m_height = Renderer.ScreenHeight;

            c.m_offset_x = OffsetX;
            c.m_offset_y = OffsetY;

            c.m_min_location = Vector2.Zero;
            c.m_max_location = Vector2.Zero;

            c.m_old_pos = Vector2.Zero;
            c.m_delta = Vector2.Zero;

            m_cameras.Add(c);
            return c;

        }

        /// <summary>
        /// Remove a camera from the list.
        /// </summary>
        /// <param name="Name"></param>
        public static void Remove(string Name)
        {
            for (int i = 0; i < m_cameras.Count; i++)
            {
                if (Name == m_cameras[i].m_name)
                {
                    // Only the first camera with the name is removed. If it is the active camera,
                    // m_active still points to it.
                    m_cameras.Remove(m_cameras[i]);
                    return;
                }
            }
        }

        /// <summary>
        /// Set the active camera by name.
        /// </summary>
        /// <param name="Name"></param>
        public static int SetActive(string Name)
        {
            for (int i = 0; i < m_cameras.Count; i++)
            {
                Camera cam = m_cameras[i];
                
                if (Name == cam.m_name)
                {
                    m_active = cam;
                    // Clearing the delta, and the old position it is taken from, keeps the switch
                    // itself from counting as movement on this frame.
                    m_active.m_delta = Vector2.Zero;
                    m_active.m_old_pos = Vector2.Zero;

                    // Returns 1 if found, -1 otherwise.
                    return 1;
                }
            }

            return -1;
        }

        /// <summary>
        /// Set the active camera by index.
        /// </summary>
        /// <param name="Index"></param>
        public static int SetActive(int Index)
        {
            if (Index >= 0 && Index < m_cameras.Count)
            {
                // The index is the list position, which shifts after Remove, so it is not the
                // camera id.
                m_active = m_cameras[Index];
                m_active.m_delta = Vector2.Zero;
                m_active.m_old_pos = Vector2.Zero;


                return 1;
            }

            return -1;
        }

        /// <summary>
        /// Update cameras.
        /// </summary>
        /// <param name="gameTime"></param>
        public static void Update(GameTime gameTime)
        {
            if (m_active != null)
            {
                if (m_active.m_subject != null)
                {
                    // Requires the subject to have a current animation.
                    int subjectWidth = m_active.m_subject.CurrentAnimation.Width;

                    int subjectHeight = m_active.m_subject.CurrentAnimation.Height;

                    float subjectScale = m_active.m_subject.CurrentAnimation.Scale;

                    // Centres the view on the subject. Example: X 100, width 32, view 320, offset
                    // 0 gives 100 + 16 - 160 = -44. The integer half of the width drops .5.
                    m_active.m_location.X = m_active.m_subject.X + subjectWidth / 2 -
                                            (m_active.m_width / 2f) + m_active.m_offset_x;

                    m_active.m_location.Y = m_active.m_subject.Y + subjectHeight / 2 -
                                            (m_active.m_height / 2f) + m_active.m_offset_y;
                }

                // The min clamps run first, so the max clamp wins when the view is wider than the
                // allowed range.
                if (m_active.m_min_location.X != 0 && m_active.m_location.X < m_active.m_min_location.X)
                {
                    m_active.m_location.X = m_active.m_min_location.X;
                }

                if (m_active.m_min_location.Y != 0 && m_active.m_location.Y < m_active.m_min_location.Y)
                {
                    m_active.m_location.Y = m_active.m_min_location.Y;
                }

                // The max is the right edge of the view. Example: max 1000 and width 320 give
                // location 680 at most.
                if (m_active.m_max_location.X != 0 && m_active.m_location.X +
                    m_active.m_width > m_active.m_max_location.X)
                {
                    m_active.m_location.X = m_active.m_max_location.X -
                                            m_active.m_width;
                }

                if (m_active.m_max_location.Y != 0 && m_active.m_location.Y +
                    m_active.m_height > m_active.m_max_location.Y)
                {
                    m_active.m_location.Y = m_active.m_max_location.Y -
                                            m_active.m_height;
                }

                // A zero old position means no earlier frame, so the delta keeps its previous
                // value. A camera sitting exactly at the origin also skips this.
                if (m_active.m_old_pos != Vector2.Zero)
                {
                    m_active.m_delta = m_active.m_location - m_active.m_old_pos;
                }

                // Only the active camera updates its position history each frame.
                m_active.m_old_pos = m_active.m_location;
            }
        }
#endregion

#region Properties
        /// <summary>
        /// Falls back to the screen size if no camera is active.
        /// </summary>
        public static int ActiveWidth
        {
            get
            {
                if (m_active != null)
                {
                    return m_active.m_width;
                }
                else
                {
                    return Renderer.ScreenWidth;
                }
            }
        }

        public static int ActiveHeight
        {
            get
            {
                if (m_active != null)
                {
                    return m_active.m_height;
                }
                else
                {
                    return Renderer.ScreenHeight;
                }
            }
        }

        /// <summary>
        /// Returns the amount the Camera moved this step.
        /// </summary>
        public static Vector2 ActiveDelta
        {
            get
            {
                if (m_active != null)
                {
                    return m_active.m_delta;
                }
                else
                {
                    return Vector2.Zero;
                }
            }
        }
#endregion

#region Cleanup
        /// <summary>
        /// Dispose of the container when done.
        /// </summary>
        public static void Dispose()
        {
            // After this the list is null, so any later New, Remove or SetActive call throws.
            m_cameras.Clear();
            m_cameras = null;
        }
#endregion
    }
}
