/*
 * Moves the game between states as a phased machine advanced once per frame by Step. LoadNew only
 * queues the next state; Step then raises Renderer.Fade until the screen is covered, disposes the
 * old state and shows the loading image, waits for Draw, then lowers Fade, loads and initialises
 * the queued state and fades back in. The static fields are the shared phase flags: a pending
 * m_next marks fade-out, m_loading the load phase and m_fade_in the reveal.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Engine.Objects;
using Engine.Graphics;
using Microsoft.Xna.Framework;

namespace Engine.Lists
{
    public class StateManager
    {
        protected static State m_active = null;
        protected static State m_next = null;
        protected static bool m_loading = false;
        protected static string m_new_state_params = null;
        protected static GameObject m_loading_image = null;

        /// <summary>
        /// Whether or not the next state is being loaded.
        /// </summary>
        internal static bool DoLoad { get { return m_loading; } }



        protected static int m_load_wait = 0;
        protected static bool m_drawn = false;
        protected static bool m_fade_in = false;

        /// <summary>
        /// Calling this again before the load phase starts just replaces the queued state and
        /// parameters and restarts the wait counter; the old state is disposed later in Step.
        /// </summary>
        public static void LoadNew(State NewState, string Params)
        {
            m_next = NewState;
            m_new_state_params = Params;
            m_load_wait = 0;
            Renderer.ScreenShake(0); 
            if (m_loading_image != null)
            {
                m_loading_image.Enabled = false;
            }
        }

        public static State Active { get { return m_active; } }

        /// <summary>
        /// The first set creates the loading object centred in the back buffer and adds it to
        /// ObjectManager; later sets only swap its sprite, and an unknown name passes the null from
        /// SpriteManager.Get.
        /// </summary>
        public static string LoadingSprite
        {
            set
            {
                if (m_loading_image == null)
                {
                    m_loading_image = new GameObject("obj_Loading");
                    m_loading_image.Location = new Vector2(Renderer.BufferWidth / 2, Renderer.BufferHeight / 2);
                    m_loading_image.CurrentAnimation.Positioning = Animation.AnimationPositioning.Center;
                    m_loading_image.Positioning = GameObject.ObjectPositioning.Absolute;
                    ObjectManager.Add(m_loading_image);
                }
                m_loading_image.CurrentAnimation.SetSprite(SpriteManager.Get(value));
            }
        }
        public static void Step(GameTime gameTime)
        {
            if (m_loading)
            {
                Renderer.Fade -= .06f;

                if (Renderer.Fade <= 0)
                {
                    // The new state becomes active before Load, so Content, and with it
                    // SpriteManager.LoadSheet, resolves to the new state's content manager.
                    m_active = m_next;
                    m_next = null;

                    System.GC.Collect();
                    Renderer.Clean();
                    Renderer.ScreenShake(0);

                    if (m_active.Load() != -1)
                    {
                        if (m_active.Init(m_new_state_params) != -1)
                        {
                            Renderer.Fade = 1.0f;
                            m_loading = false;
                            m_drawn = false;
                            m_fade_in = true;
                            if (m_loading_image != null)
                            {
                                m_loading_image.Enabled = false;
                            }
                        }
                    }
                }
            }
            else if (m_next != null)
            {
                Renderer.Fade += .06f;

                // From 0 at .06 per step, Fade first reaches 1.0 on the 17th step (0.96, then
                // 1.02).
                if (Renderer.Fade >= 1.0f)
                {
                    Core.Pause = false;
                    if (m_loading_image != null)
                    {
                        Renderer.BufferColor = Color.Black;
                        m_loading_image.Enabled = true;
                    }
                    if (m_active != null)
                    {
                        m_active.Dispose();
                        m_active = null;
                    }
                    // The post-increment means the check sees 0, 1, 2 and so on, so loading starts
                    // no earlier than the twelfth step at full fade, and only once Draw has set
                    // m_drawn, which is cleared only after a successful load.
                    if (m_load_wait++ > 10 && m_drawn)
                    {
                        m_loading = true;
                    }
                }
            }
            else if (m_fade_in)
            {
                Renderer.Fade -= .06f;
                if (Renderer.Fade < 0.0f)
                {
                    Renderer.Fade = 0.0f;
                    m_fade_in = false;
                }
            }
        }

        public static void GetInput()
        {
            if (m_active != null)
            {
                m_active.GetInput();
            }
        }

        public static ContentManager Content
        {
            get
            {
                if (m_active != null)
                {
                    return m_active.Content;
                }
                else return Core.GameRef.Content;
            }
        }

        /// <summary>
        /// Step holds back the load phase until this flag is set.
        /// </summary>
        public static void Draw()
        {
            m_drawn = true;   
        }
    }
}
