using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Engine.Graphics;
using Engine.Input;
using Engine.Lists;

namespace Engine
{
    /// <summary>
    /// The framework game that the engine runs inside: it owns the device manager and the input
    /// devices, and drives the engine's update and draw every frame.
    /// </summary>
    public class XnaGame : Microsoft.Xna.Framework.Game
    {
        #region members
        public GraphicsDeviceManager graphics;
        public List<InputDevice> Inputs = new List<InputDevice>();
        #endregion

        #region setup
        public XnaGame()
        {
            // The renderer draws its 960x640 play area at offset (160, 40), so the back buffer is
            // the 1280x720 canvas around it.
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";

            // The managers reach the game through Core.GameRef, which Initialize already needs.
            Core.Init(this);
        }
        #endregion

        #region run
        protected override void Update(GameTime gameTime)
        {
            for (int i = 0; i < Inputs.Count; i++)
                Inputs[i].Update();

            Core.Run(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            Renderer.Render(graphics, gameTime);

            // A pending state change is carried out once its loading frame has been drawn.
            StateManager.Draw();
            base.Draw(gameTime);
        }
        #endregion
    }
}
