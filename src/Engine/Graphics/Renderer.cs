using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Engine.Lists;
using Engine.Utilities;

namespace Engine.Graphics
{
    /// <summary>
    /// Controls drawing operations
    /// </summary>
    public class Renderer
    {
        #region members
        // stores active SpriteBatch object
        protected static SpriteBatch spriteBatch;
        #endregion
        #region setup
        /// <summary>
        /// Performs one-time initialisation
        /// </summary>
        public static int Init(GraphicsDeviceManager Graphics, int BufferWidth, int BufferHeight, bool FullScreen, int ScreenWidth, int ScreenHeight)
        {
            // Full screen follows the settings; the ScreenWidth and ScreenHeight arguments are not
            // used, and screen size is taken from the buffer size.
            Graphics.IsFullScreen = FullScreen;
            // creates a spriteBatch for drawing operations
            spriteBatch = new SpriteBatch(Graphics.GraphicsDevice);

            m_need_clean = false;



            Graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;
            // The SpriteBatch is created before the orientations are applied, on the same graphics
            // device.
            Graphics.ApplyChanges();
            
            m_screen_w = BufferWidth;
            m_screen_h = BufferHeight;
            m_buffer_w = BufferWidth;
            m_buffer_h = BufferHeight;
            // A 1080-pixel back buffer renders at 1.5 times scale, which maps a 720-high layout
            // onto it; every other height renders at 1.
            if (Graphics.PreferredBackBufferHeight == 1080)
            {
                m_render_scale = 1.5f;
            }
            else
            {
                m_render_scale = 1f;
            }


            // This fixed offset is added to every draw position through the camera matrix, in
            // world units before scaling.
            m_offset.X = 160f;
            m_offset.Y = 40f;

            m_fade = 0f;

            m_initialised = true;
            return 1;
        }
        #endregion
        #region run
        /// <summary>
        /// Responsible for all rendering operations at a frame level
        /// </summary>
        /// <param name="Graphics">The GraphicsDevice to render to</param>
        /// <param name="gameTime">Used for frame timing</param>
        public static void Render(GraphicsDeviceManager Graphics, GameTime gameTime)
        {
            // Clear the graphics device ready for a new set of Render calls - fade it out if needed
            byte prevAlpha = m_buffer_color.A;
            // Fade darkens the clear colour by scaling RGB by (1 - Fade); the original alpha is
            // put back so the clear stays opaque. Fade 0.25 turns a colour of 200 into 150.
            Color clearColor = Color.Multiply(m_buffer_color, (1.0f - Fade));
            clearColor.A = prevAlpha;
            Graphics.GraphicsDevice.Clear(clearColor);


            // A new random shake of up to plus or minus m_shake_screen on each axis is taken every
            // frame; a shake of 0 gives no movement.
            ScreenShake(m_shake_screen);



            // Calculate positional offset
            Vector2 translation = -1f * Lists.CameraManager.m_active.m_location + m_offset + m_screen_shake;
            // The camera translation is the negated camera location plus offset and shake,
            // multiplied by Scale and floored to whole pixels so sprites do not shimmer between
            // pixels.
            Matrix camMatrix = Matrix.CreateTranslation((float)(Math.Floor(translation.X * Scale)), (float)(Math.Floor(translation.Y * Scale)), 0);

            if (m_need_clean)
            {
                m_need_clean = false;
            }
            // Prepare to draw operations
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, camMatrix);

            #region object rendering
            int i = 0;
            if (ObjectManager.Background != null)
                ObjectManager.Background.Draw(spriteBatch, gameTime);

            while (i < ObjectManager.Objects.Count)
            {
                ObjectManager.Objects[i].Draw(spriteBatch, gameTime);

                i++;
            }

            if (ObjectManager.Foreground != null)
                ObjectManager.Foreground.Draw(spriteBatch, gameTime);

            int j = 0;
            while (j < GuiManager.Count)
            {
                Objects.GUI g = GuiManager.Get(j);
                g.Draw(spriteBatch, gameTime);

                j++;
            }
            #endregion

            // Clean up and return
            spriteBatch.End();
        }
        #endregion
        #region getters

        /// <summary>Gets the referenced game's GraphicsDevice</summary>
        public static GraphicsDevice Device
        {
            get { return Core.GameRef.GraphicsDevice; }
        }

        protected static int m_screen_w = -1;
        protected static int m_screen_h = -1;
        protected static int m_buffer_w = -1;
        protected static int m_buffer_h = -1;
        protected static Color m_buffer_color = Color.Black;
        protected static bool m_initialised = false;


        private static float m_render_scale = 1.0f;
        private static float m_load_scale = 1.0f;

        /// <summary>Gets the screen width as passed to Init</summary>
        public static int ScreenWidth
        {
            get { return m_screen_w; }
        }
        /// <summary>Gets the screen height as passed to Init</summary>
        public static int ScreenHeight
        {
            get { return m_screen_h; }
        }
        /// <summary>
        /// Gets the buffer width as passed to Init
        /// </summary>
        public static int BufferWidth
        {
            get { return m_buffer_w; }
        }
        /// <summary>
        /// Gets the buffer height as passed to Init
        /// </summary>
        public static int BufferHeight
        {
            get { return m_buffer_h; }
        }
        /// <summary>
        /// Gets the current scale of the renderer (i.e. combined Rendering and Loading Scale values.)
        /// </summary>
        public static float Scale
        {
            get
            {
                // Total scale is render scale times load scale; at 1.5 and 1 this gives 1.5.
                return m_render_scale * m_load_scale;
            }
        }
        /// <summary>
        /// Gets the current scale of the renderer in Rendering
        /// </summary>
        public static float RenderScale
        {
            get
            {
                return m_render_scale;
            }
        }
        /// <summary>
        /// Gets the current scale of the renderer in loading
        /// </summary>
        public static float LoadScale
        {
            get
            {
                return m_load_scale;
            }
        }

        /// <summary>Gets/sets the amount of fade applied to graphics</summary>
        public static float Fade
        {
            get { return m_fade; }
            set { m_fade = value; }
        }
        /// <summary>
        /// Determines whether this render has been initialised yet
        /// </summary>
        public static bool Initialised
        {
            get { return m_initialised; }
        }

        public static Color BufferColor
        {
            get
            {
                return m_buffer_color;
            }
            set
            {
                m_buffer_color = value;
            }
        }

        public static Vector2 Offset
        {
            get
            {
                return m_offset;
            }
        }
        #endregion

        private static float m_fade = 0.0f;
        private static float m_shake_screen = 0.0f;
        private static Vector2 m_screen_shake;
        private static bool m_need_clean = false;
        private static Vector2 m_offset;

        public static void Clean()
        {
        }

        public static void ScreenShake(float Shake)
        {
            m_shake_screen = Shake;
            // RandomNumber.GetFloat with a zero range is given equal bounds when Shake is 0.
            m_screen_shake.X = RandomNumber.GetFloat(-Shake, Shake);
            m_screen_shake.Y = RandomNumber.GetFloat(-Shake, Shake);
        }
    }
}
