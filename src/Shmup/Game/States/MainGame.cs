/*
 * Runs one level of play as a State. Load creates the world, loads sprite sheets and named sounds,
 * and builds the GUIs. Init parses the world and level, registers those GUIs, and prepares the
 * HUD, world and effects and the background colour. GetInput passes every input device to the
 * world, and Step advances world, effects and HUD. Init uses the GUI objects Load creates, so Load
 * has to come first. Dispose stops music and releases, by the same names, what Load and Init
 * added.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Engine.Lists;
using Engine.Physics;
using Engine.Objects;
using Engine.Graphics;
using Shmup.Game.Objects;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Engine.Utilities;

namespace Shmup.Game.States
{
    class MainGame : State
    {
        #region Attributes
        // Used Objects
        protected World m_active_world;
        /// <summary>
        /// Raw Init argument, kept as given.
        /// </summary>
        protected string m_params;

        // GUI
        protected GUI m_letterboxes;
        protected GUI m_pause_gui;
        protected GUI m_end_gui;
        protected GUI m_intro_gui;
        protected GUI m_hud;
        protected GUI m_tutorial_gui;
        protected GUI m_options_gui;
        protected GUI m_danger;
        protected bool m_playing_video;

        // Background level colours
        protected static Color m_bright_bg = new Color(225, 0, 0);
        protected static Color m_dark_bg = new Color(115, 0, 0);
        protected static bool m_bg_colour_toggle = true;
        #endregion

        #region Methods
        public MainGame(string Name) : base(Name) { }

        /// <summary>
        /// Creates a new World on each call and loads the resources Dispose releases; every sound
        /// key added here, such as "sfx_Player_Shot_1", needs a matching Remove in Dispose.
        /// </summary>
        public override int Load()
        {
            // Load Objects
            m_active_world = new World();

            // Load Spritesheets
            {
                // Level Constants
                SpriteManager.LoadSheet("Level Constants", "Level_Constants");

                // Player
                SpriteManager.LoadSheet("Player", "Player");
            }

            // Load Sounds
            {
                // Player
                SoundManager.New("Audio/Sounds/Player/Shots/shot1", "sfx_Player_Shot_1");
                SoundManager.New("Audio/Sounds/Player/Shots/shot2", "sfx_Player_Shot_2");
                SoundManager.New("Audio/Sounds/Player/Fly_In", "sfx_Player_Fly_In");
                SoundManager.New("Audio/Sounds/Player/Death", "sfx_Player_Death");
                
                // Enemy
                SoundManager.New("Audio/Sounds/Enemies/Death", "sfx_Enemy_Death");

                // Bullet
                SoundManager.New("Audio/Sounds/Bullet/Impact_1", "sfx_Bullet_Impact_1");
                SoundManager.New("Audio/Sounds/Bullet/Impact_2", "sfx_Bullet_Impact_2");
                SoundManager.New("Audio/Sounds/Bullet/Impact_3", "sfx_Bullet_Impact_3");

                // Power-ups
                SoundManager.New("Audio/Sounds/Coin/Collect", "sfx_Coin_Collect");
                SoundManager.New("Audio/Sounds/Soul/Collect", "sfx_Soul_Collect");

                // Misc.
                SoundManager.New("Audio/Sounds/DangerWarning/Warning", "sfx_Danger_Warning");
                SoundManager.New("Audio/Sounds/GUI/ScoreChime", "sfx_Score_Chime");
                SoundManager.New("Audio/Sounds/GUI/MedalChime", "sfx_Medal_Chime");
                SoundManager.New("Audio/Sounds/Ready/Ready", "sfx_Ready");
                SoundManager.New("Audio/Sounds/Go/Go", "sfx_Go");
            }

            // GUIs
            m_danger = new GUI("Content/GUIs/Danger.gui");
            m_hud = new GUI("Content/GUIs/GameHUD.gui");
            m_pause_gui = new GUI("Content/GUIs/LevelPause.gui");
            m_end_gui = new GUI("Content/GUIs/LevelEnd.gui");
            m_intro_gui = new GUI("Content/GUIs/LevelIntro.gui");
            m_tutorial_gui = new GUI("Content/GUIs/Tutorial.gui");
            m_options_gui = new GUI("Content/GUIs/Options/Options.gui");

            // Letterbox if needed
            if (Renderer.Offset.X > 0)
            {
                m_letterboxes = new GUI("Content/GUIs/Letterbox.gui");
            }

            m_playing_video = false;

            return 1;
        }

        /// <summary>
        /// Params is "world,level". Null keeps both at 0. A string with no comma makes
        /// param[1] throw, and unparseable parts become 0.
        /// </summary>
        public override int Init(string Params)
        {
            // For "2,1" the world is 2 and the level 1, which selects the Bronze colour in the
            // switch below.
            m_params = Params;

            // Remove physics effects
            Physics.GameSpeed = 1f;

            int current_world = 0;
            int current_level = 0;

            if (Params != null)
            {
                string[] param = Params.Split(',');

                int.TryParse(param[0], out current_world);
                int.TryParse(param[1], out current_level);
            }

            // These GUIs are added on every Init and removed by Name in Dispose, so a second Init
            // without a Dispose calls Add on them again.
            GuiManager.Add(m_danger);
            GuiManager.Add(m_hud);
            GuiManager.Add(m_pause_gui);
            GuiManager.Add(m_end_gui);
            GuiManager.Add(m_intro_gui);
            GuiManager.Add(m_tutorial_gui);
            GuiManager.Add(m_options_gui);

            if (m_letterboxes != null)
            {
                GuiManager.Add(m_letterboxes);
            }

            // Prepare HUD
            HudManager.Initialise();

            // Only world 3, level 0 sets the flag passed to EffectsHandler for the background
            // effects.
            bool background_effects = (current_world == 3 && current_level == 0);

            // Prepare the World
            m_active_world.Initialise(current_world, current_level);

            // Preload Effects
            EffectsHandler.Initialise(background_effects);

            // Worlds outside 0 to 3 keep the previous buffer colour.
            switch (current_world)
            {
                case 0: // Stone - Normal
                    Renderer.BufferColor = new Color(0, 0, 193);
                    break;
                case 1: // Iron - Hard
                    Renderer.BufferColor = new Color(214, 54, 37);
                    break;
                case 2: // Bronze - Brutal
                    Renderer.BufferColor = new Color(30, 169, 204);
                    break;
                case 3: // World Select
                    // World 3 starts at the bright red, from which Step begins pulsing the colour;
                    // the other worlds keep their colour after this.
                    Renderer.BufferColor = m_bright_bg;
                    break;
            }

            // Toggle off the pause gui and the end gui
            m_pause_gui.Enabled = false;
            // The pause, end and danger GUIs start hidden on each entry; the HUD, intro, tutorial
            // and options GUIs are not changed here.
            m_end_gui.Enabled = false;
            m_danger.Enabled = false;
            
            return 1;
        }

        /// <summary>
        /// Every device in the engine's input list is handed to the world in turn, rather than one
        /// chosen device.
        /// </summary>
        public override void GetInput()
        {
            foreach (Engine.Input.InputDevice Device in Engine.Core.GameRef.Inputs)
            {
                m_active_world.GetInput(Device);
            }
        }

        /// <summary>
        /// World, effects and HUD are updated in that order; only world 3 has an extra effect in
        /// the switch.
        /// </summary>
        public override void Step(GameTime gameTime)
        {
            m_active_world.Step(gameTime);

            EffectsHandler.Update();

            HudManager.Update(gameTime);

            // Extra special effects!!!
            switch (m_active_world.ID)
            {
                case 3: // World Select
                    if (m_bg_colour_toggle)
                    {
                        // Each call moves the colour a tenth of the way toward the target, and
                        // Lerp nears the target without settling on it, so the direction flips
                        // once red is within 10 of it. From red 225 toward 115, red goes to about
                        // 214, 204, 195 and so on, and turns back at 125 or less; on the way up it
                        // turns again at 215 or more.
                        Renderer.BufferColor = Color.Lerp(Renderer.BufferColor, m_dark_bg, 0.1f);
                        if (Renderer.BufferColor.R <= m_dark_bg.R + 10)
                            m_bg_colour_toggle = false;
                    }
                    else
                    {
                        Renderer.BufferColor = Color.Lerp(Renderer.BufferColor, m_bright_bg, 0.1f);
                        if (Renderer.BufferColor.R >= m_bright_bg.R - 10)
                            m_bg_colour_toggle = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Releases in roughly the reverse of setup. Sprite sheets and sounds go by the same names
        /// Load used, GUIs leave the manager by Name, Alarms.Dispose clears timers, and
        /// base.Dispose runs last.
        /// </summary>
        public override void Dispose()
        {
            // Stop the playing music
            MediaPlayer.Stop();

            // Free World Items
            m_active_world.Unload();

            // Unload Spritesheets
            {
                // Level Constants
                SpriteManager.UnloadSheet("Level Constants", "Level_Constants");

                // Player
                SpriteManager.UnloadSheet("Player", "Player");
            }

            // Unload Sounds
            {
                // Player
                SoundManager.Remove("sfx_Player_Shot_1");
                SoundManager.Remove("sfx_Player_Shot_2");
                SoundManager.Remove("sfx_Player_Fly_In");
                SoundManager.Remove("sfx_Player_Death");
                
                // Enemy
                SoundManager.Remove("sfx_Enemy_Death");

                // Bullet
                SoundManager.Remove("sfx_Bullet_Impact_1");
                SoundManager.Remove("sfx_Bullet_Impact_2");
                SoundManager.Remove("sfx_Bullet_Impact_3");

                // Power-ups
                SoundManager.Remove("sfx_Coin_Collect");
                SoundManager.Remove("sfx_Soul_Collect");

                // Misc.
                SoundManager.Remove("sfx_Danger_Warning");
                SoundManager.Remove("sfx_Score_Chime");
                SoundManager.Remove("sfx_Medal_Chime");
                SoundManager.Remove("sfx_Ready");
                SoundManager.Remove("sfx_Go");
            }

            // Free Effects
            EffectsHandler.Dispose();

            // Reset HUD
            HudManager.Dispose();

            // Remove GUIs            
            GuiManager.Remove(m_danger.Name);
            GuiManager.Remove(m_hud.Name);
            GuiManager.Remove(m_pause_gui.Name);
            GuiManager.Remove(m_end_gui.Name);
            GuiManager.Remove(m_intro_gui.Name);
            GuiManager.Remove(m_tutorial_gui.Name);
            GuiManager.Remove(m_options_gui.Name);
            if (m_letterboxes != null)
            {
                GuiManager.Remove(m_letterboxes.Name);
            }

            // Remove timers
            Alarms.Dispose();

            // Free GUIs
            m_hud = null;
            m_pause_gui = null;
            m_end_gui = null;
            m_intro_gui = null;

            // Free the state
            base.Dispose();
        }
        #endregion
    }
}
