using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using Engine.Lists;
using Engine.Objects;
using Microsoft.Xna.Framework;
using Shmup.Game;
using Shmup.Game.Actors;
using Xunit;

namespace Shmup.Tests
{
    /// <summary>
    /// Runs the one real Game1 of the test process frame by frame under Xvfb, with the
    /// controller stand-in plugged in and the saves in a folder of its own.
    /// </summary>
    public static class GameDriver
    {
        #region members
        private static Game1 m_game;
        private static MethodInfo m_pump;
        private static object m_platform;
        private static readonly FieldInfo m_accumulated = typeof(Microsoft.Xna.Framework.Game).GetField("_accumulatedElapsedTime", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly FieldInfo m_previous_ticks = typeof(Microsoft.Xna.Framework.Game).GetField("_previousTicks", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly FieldInfo m_timer = typeof(Microsoft.Xna.Framework.Game).GetField("_gameTimer", BindingFlags.Instance | BindingFlags.NonPublic);
        #endregion

        #region setup
        /// <summary>The running game, started on first use as Program.Main starts it.</summary>
        public static Game1 Game
        {
            get
            {
                if (m_game == null)
                {
                    CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-GB");
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", SaveRoot);
                    Directory.SetCurrentDirectory(AppContext.BaseDirectory);

                    m_game = new Game1();
                    OuyaController.Attach(m_game);

                    // RunOneFrame does not read SDL's events, which is where the controller is
                    // seen: the platform's own loop step does that before each frame.
                    m_platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m_game);
                    m_pump = m_platform.GetType().GetMethod("SdlRunLoop", BindingFlags.Instance | BindingFlags.NonPublic);

                    // Whichever test comes first, the start is watched through the splash.
                    Until(() => ObjectManager.GetObject("obj_Evnedor_Dino") != null, 300, "the splash");
                    GameObject dino = ObjectManager.GetObject("obj_Evnedor_Dino");
                    for (int i = 0; i < 300 && ShownGuiWith("btn_Go") == null; i++)
                    {
                        DinoWalked |= dino.CurrentAnimation.CurrentFrame > 0;
                        Frame();
                    }
                }
                return m_game;
            }
        }

        /// <summary>Whether the splash's dino stepped through its frames at the start.</summary>
        public static bool DinoWalked;

        /// <summary>Where this process keeps its saves: $XDG_DATA_HOME/SoulGrinder.</summary>
        public static readonly string SaveRoot = Path.Combine(Path.GetTempPath(), "shmup-tests-" + Environment.ProcessId);

        public static string SaveFolder { get { return Path.Combine(SaveRoot, "SoulGrinder"); } }
        #endregion

        #region stepping
        /// <summary>
        /// One update (and draw) of 1/60 s of game time, run at once: the game's clock is told a
        /// whole frame has passed, so it does not wait for it as a real frame would.
        /// </summary>
        public static void Frame()
        {
            Game1 game = Game;
            m_pump.Invoke(m_platform, null);
            // Tick adds the real time since the last frame: without it, a slow frame runs more
            // updates. The timer starts at the first frame.
            System.Diagnostics.Stopwatch timer = (System.Diagnostics.Stopwatch)m_timer.GetValue(game);
            if (timer != null)
                m_previous_ticks.SetValue(game, timer.Elapsed.Ticks);
            m_accumulated.SetValue(game, game.TargetElapsedTime);
            game.RunOneFrame();
        }

        public static void Frames(int Count)
        {
            for (int i = 0; i < Count; i++)
                Frame();
        }

        /// <summary>Steps until the condition holds; fails after MaxFrames.</summary>
        public static void Until(Func<bool> Condition, int MaxFrames, string What)
        {
            for (int i = 0; i < MaxFrames; i++)
            {
                if (Condition())
                    return;
                Frame();
            }
            Assert.Fail("Not reached in " + MaxFrames + " frames: " + What);
        }

        /// <summary>Holds a controller button for a few frames, then lets it go.</summary>
        public static void Press(int Button)
        {
            OuyaController.SetButton(Button, true);
            Frames(4);
            OuyaController.SetButton(Button, false);
            Frames(4);
        }
        #endregion

        #region title
        /// <summary>Brings up the title screen as the game's states do when they go back to it.</summary>
        public static void ToTitle()
        {
            // The first frame starts the game, which runs on to the title.
            Frame();
            if (ShownGuiWith("btn_Go") == null)
            {
                State left = StateManager.Active;
                StateManager.LoadNew(new Shmup.Game.States.Menus("Menus"), "Title");
                Until(() => StateManager.Active != left && ShownGuiWith("btn_Go") != null, 600, "the title screen");
            }
            // The transitions of the screens run on after the title shows.
            Frames(30);
        }

        /// <summary>Go on the title, then the level select once its shutters have opened.</summary>
        public static void ToLevelSelect()
        {
            Choose("btn_Go");
            Until(() => ShownGuiWith("txt_World_Name") != null, 300, "the level select");
            Frames(60);
        }
        #endregion

        #region playing
        /// <summary>From the title, Go, then the level select's first open level.</summary>
        public static void StartLevel(string Button)
        {
            ToTitle();
            ToLevelSelect();
            Choose(Button);
            Until(() => GuiManager.Get("gui_HUD") != null && GuiManager.Get("gui_HUD").Enabled, 600, "the level's HUD");
        }

        /// <summary>Flies on, shooting, until the condition holds.</summary>
        public static void PlayUntil(System.Func<bool> Condition, int MaxFrames, string What)
        {
            OuyaController.SetButton(OuyaController.ButtonA, true);
            try
            {
                Until(() => Condition() || ((Player)ObjectManager.GetObject("obj_Player")).Dead, MaxFrames, What);
            }
            finally
            {
                OuyaController.SetButton(OuyaController.ButtonA, false);
                OuyaController.SetButton(OuyaController.DPadUp, false);
                OuyaController.SetButton(OuyaController.DPadDown, false);
                OuyaController.SetAxis(OuyaController.AxisLeftY, 0);
                Frames(4);
            }
            Assert.False(((Player)ObjectManager.GetObject("obj_Player")).Dead, "the player died before " + What);
        }

        /// <summary>
        /// Steers the player for one frame towards the height of the middle of the target's hit
        /// box, or of RestY when there is no target; level with it, up and down are let go.
        /// </summary>
        public static void LineUp(Player Player, Engine.Objects.Actor Target, float RestY)
        {
            float dy = (Target == null ? RestY : Target.HitBox.m_corners[0].Y + Target.HitBox.Height / 2) - Player.Center.Y;
            int direction = dy < -10 ? -1 : dy > 10 ? 1 : 0;
            OuyaController.SetButton(OuyaController.DPadUp, direction < 0);
            OuyaController.SetButton(OuyaController.DPadDown, direction > 0);
            OuyaController.SetAxis(OuyaController.AxisLeftY, (short)(-direction * 32767));
        }

        /// <summary>The level being played, as the world holds it.</summary>
        public static Shmup.Game.Objects.SGLevel Level()
        {
            System.Reflection.BindingFlags hidden = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            object world = typeof(Shmup.Game.States.MainGame).GetField("m_active_world", hidden).GetValue(StateManager.Active);
            return (Shmup.Game.Objects.SGLevel)typeof(World).GetField("m_active_level", hidden).GetValue(world);
        }
        #endregion

        #region saves
        /// <summary>Writes a mode's save as the game writes it.</summary>
        public static void WriteSave(string Mode, SaveGameData Data)
        {
            Directory.CreateDirectory(SaveFolder);
            using (Stream stream = File.Create(Path.Combine(SaveFolder, Mode + ".sav")))
                new XmlSerializer(typeof(SaveGameData)).Serialize(stream, Data);
        }

        /// <summary>A save with these worlds open, each with the given number of levels.</summary>
        public static SaveGameData MakeSave(params int[] LevelsPerWorld)
        {
            SaveGameData data = new SaveGameData(0);
            for (int w = 0; w < LevelsPerWorld.Length; w++)
            {
                SaveGameData.World world = new SaveGameData.World();
                world.world_index = w;
                world.levels = new System.Collections.Generic.List<SaveGameData.Level>();
                for (int l = 0; l < LevelsPerWorld[w]; l++)
                {
                    SaveGameData.Level level = new SaveGameData.Level();
                    level.world_index = (short)w;
                    level.level_index = (short)l;
                    world.levels.Add(level);
                }
                data.worlds.Add(world);
            }
            return data;
        }

        public static T ReadSave<T>(string File)
        {
            using (Stream stream = System.IO.File.OpenRead(Path.Combine(SaveFolder, File)))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
        #endregion

        #region looking
        /// <summary>The enabled GUI that holds the named element, or null.</summary>
        public static GUI ShownGuiWith(string Element)
        {
            for (int i = 0; i < GuiManager.Count; i++)
            {
                GUI gui = GuiManager.Get(i);
                if (gui.Enabled && (gui.GetButton(Element) != null || gui.GetText(Element) != null))
                    return gui;
            }
            return null;
        }

        /// <summary>Moves the selection to the button and presses A, as a player does.</summary>
        public static void Choose(string ButtonName)
        {
            GUI gui = ShownGuiWith(ButtonName);
            Assert.NotNull(gui);
            GUI.Button button = gui.GetButton(ButtonName);
            Until(() => { Step(gui, button); return gui.NavID == button.NavIndex; }, 200, "select " + ButtonName);
            Press(OuyaController.ButtonA);
        }

        private static void Step(GUI Gui, GUI.Button Button)
        {
            if (Gui.NavID == Button.NavIndex)
                return;
            int button = Gui.NavID < Button.NavIndex ? OuyaController.DPadRight : OuyaController.DPadLeft;
            Press(button);
        }
        #endregion
    }

    /// <summary>One game per process: every test that drives it runs in this one collection.</summary>
    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection
    {
    }
}
