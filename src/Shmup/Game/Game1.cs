/*
 * Sets up the game. Initialize loads settings and save data, starts the renderer at the configured
 * resolution, builds a player-one input device from a mapping file and loads the menu state. It
 * then applies the saved music and sound options. LoadContent and UnloadContent handle the few
 * assets shared by every state, while Update and Draw hand everything to the engine base class.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;
using Engine;
using Engine.Input;
using Engine.Graphics;
using Shmup.Game;
using Shmup.Game.States;
using Engine.Lists;
using System.Xml.Linq;

namespace Shmup.Game
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : XnaGame
    {
        public Game1()
        {
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Settings must be loaded first, because the window size and the renderer resolution
            // below are read from them.
            VariableSettings.LoadData();
            int w, h;

            // Windowed mode uses the saved window size. Full screen takes the size of the
            // display's current mode instead.
            if (!VariableSettings.FullScreen)
            {
                w = VariableSettings.Window.Width;
                h = VariableSettings.Window.Height;
            }
            else
            {
                w = Microsoft.Xna.Framework.Graphics.GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
                h = Microsoft.Xna.Framework.Graphics.GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
            }

            // The renderer gets two sizes: the fixed resolution from settings and the output size
            // w by h chosen above.
            Renderer.Init(
                graphics,
                VariableSettings.Resolution.Width,
                VariableSettings.Resolution.Height,
                VariableSettings.FullScreen,
                w, h);

            SaveLoadHelper.Init();
            // Generic save data has to be loaded before the music and sound flags are read further
            // down.
            SaveLoadHelper.LoadGenericData();

            XDocument xDoc = null;

            // The mapping file is read as XML and applied to a single input device for player one,
            // which is then added to the engine's input list.
            using (Stream stream = TitleContainer.OpenStream(@"Content/ouya_input.inp"))
            {
                xDoc = XDocument.Load(stream);
                stream.Close();
            }

            Engine.Input.InputDevice ouyaController = new Engine.Input.InputDevice(PlayerIndex.One);
            ouyaController.ApplyControlMappings(xDoc);
            Inputs.Add(ouyaController);

            StateManager.LoadingSprite = "spr_Loading";
            // The loading sprite is named before the first state is queued, so it can be shown
            // while Menus loads.
            StateManager.LoadNew(new Menus("Menus"), null);

            MediaPlayer.IsMuted = !SaveLoadHelper.MusicOn;
            SoundManager.PlaySounds = SaveLoadHelper.SoundEffectsOn;

            // The base call comes last. In XNA it also runs LoadContent, so the shared assets load
            // after all of the setup above.
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Unloading first means a repeated LoadContent replaces the shared font, sprite sheet
            // and button sound instead of adding them a second time.
            UnloadContent();

            FontManager.New("BitLow", "BitLow");
            SpriteManager.LoadSheet("Constants", "Constants");
            SoundManager.New("Audio/Sounds/GUI/ButtonPress", "sfx_Button_Press");
        }

        protected override void UnloadContent()
        {
            FontManager.Remove("default");
            SoundManager.Remove("sfx_Button_Press");
            SpriteManager.UnloadSheet("Constants", "Constants");
            FontManager.Remove("BitLow");
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
