using Microsoft.Xna.Framework;
using Engine.Lists;
using Engine.Utilities;

namespace Engine
{
    /// <summary> Provides access to the program </summary>
    public class  Core
    {
        #region getters
        static protected XnaGame m_game;
        static protected bool m_running;
        #endregion

        #region functions
        /// <summary>
        /// Performs one time initialisation
        /// </summary>
        public static int Init(XnaGame game)
        {
            // Every static manager reaches the game through GameRef, so Init must run before any
            // of them use it.
            m_game = game;
            m_running = true;

            return 1;
        }

        /// <summary>
        /// Calls all processes that need to run everyframe
        /// </summary>
        /// <param name="gameTime"></param>
        public static void Run(GameTime gameTime)
        {
            SoundManager.Update();

            // While a state is loading, input is not read, so a tap during loading cannot drive
            // the next state.
            if (!StateManager.DoLoad)
                StateManager.GetInput();
            StateManager.Step(gameTime);

            // When paused, alarms, the active state, the camera and objects all freeze, but sound,
            // state switching and the GUI still update so menus stay responsive.
            if (m_running)
            {
                // Update Alarms
                Alarms.Update(gameTime);

                // Update active game state
                if (StateManager.Active != null)
                    StateManager.Active.Step(gameTime);

                // update camera
                CameraManager.Update(gameTime);

                // update entities
                ObjectManager.Update(gameTime);
            }

            // update GUI
            GuiManager.GetInput();
            // GUI input is read before its update on every frame, pause or not.
            GuiManager.Update(gameTime);
        }

        /// <summary>
        /// Releases the engine to be closed
        /// </summary>
        public static int Close()
        {
            // Dispose of the Camera Manager
            CameraManager.Dispose();

            // Dispose of the GameObject Manager
            ObjectManager.Dispose();

            // Dispose of the Sprite Manger
            SpriteManager.Dispose();

            // Disposal order mirrors creation: camera, objects, sprites, then GUI.
            GuiManager.Dispose();

            return 1;
        }

        #endregion
        #region accessors
        /// <summary>References the already active Game</summary>
        public static XnaGame GameRef
        {
            get { return m_game; }
        }

        /// <summary>References whether the game is paused</summary>
        public static bool Pause
        {
            // Pause is stored inverted as m_running, so Pause = true stops the guarded part of
            // Run.
            get { return !m_running; }

            set { m_running = !value; }
        }
        #endregion
    }
}
