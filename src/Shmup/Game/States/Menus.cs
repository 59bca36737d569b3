/*
 * Runs the game's front-end menus as one state: a timed splash with a walking dinosaur and a logo,
 * a title screen, a level select, and an options screen with credits and stats subpages. Load
 * builds the splash objects and an alarm, and Init reads a comma-separated parameter string to
 * pick the first screen, loading the heavier GUI content on demand. Each turn of the game loop,
 * GetInput and Step switch on m_current_screen, and every change of screen goes through
 * ChangeScreen, which calls UnsetScreen on the old screen before setting up the new one. Level
 * select and options share a shutter animation and a sliding side-frame animation, driven by the
 * integer phases m_world_transition and m_menu_transition, and content is swapped only while the
 * shutters are shut. Dispose tears down the current screen, the content and the splash objects
 * before the base state disposes.
 */
using System;

using static Engine.Core;
using Engine.Graphics;
using Engine.Input;
using Engine.Lists;
using Engine.Objects;
using Engine.Utilities;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Shmup.Game.Objects;

namespace Shmup.Game.States
{
    /// <summary>
    /// All screens are GUIs that are registered once and then toggled with Enabled. Several fields,
    /// such as m_menu_button, m_menu_name, the shutters, the blocks and the side frames, are shared
    /// by level select and options. They are rebound to whichever GUI was last set up, so Step only
    /// uses them for the screen that is current.
    /// </summary>
    internal class Menus : State
    {
        //************************************VARIABLES************************************

        #region Enumerations and Subclasses

            //These are the possible screens
            public enum Screen { Evnedor, Title, LevelSelect, Options}
        #endregion

        #region Object Lists and Current Objects

            //This is the current screen that we are on.
            protected Screen m_current_screen;
        #endregion

        #region Timers and Alarms

            //This is the alarm for changing screens automatically, mostly for the Evnedor screen.
            private Alarms.Alarm m_screen_alarm;
        #endregion

        #region General Variables

            /// <summary>
            /// Pixels per frame that both shutters move in phases 1 and 3. The top shutter travels
            /// from -41 to 247, which is 288 pixels, so at 25 it takes 12 frames. The bottom
            /// shutter covers its 213 pixels in 9, but the check waits for both.
            /// </summary>
            protected static int sm_world_transition_speed = 25;

            /// <summary>
            /// Number of frames the shutters stay shut in phase 2. The counter is pre-incremented
            /// and compared with &gt;=, so 5 means exactly five Step calls.
            /// </summary>
            protected static int sm_world_transition_wait = 5;
            /// <summary>
            /// Pixels per frame for the side frames. Sliding in, the left frame goes from -391 to
            /// at least 10, which is 401 pixels and so 21 frames at 20. The right frame goes from
            /// 960 to 569 in 20 frames, so the slide ends after 21 frames, when both are snapped
            /// into place.
            /// </summary>
            protected static int sm_menu_transition_speed = 20;

            //The walking dinosaur on the Evnedor screen.
            protected GameObject m_dino;

            //The Evnedor logo image
            protected GameObject m_logo;

            //Toggle that shows whether the dino has finished walking
            protected bool m_animation_done;

            //This is just so we can switch to a test state to check things.
            public static bool m_goto_test;

            //Whether the menu content has been loaded.
            public bool m_loaded = false;
        #endregion

        #region States

            //The music for the main menu.
            protected Song m_title_music;

            /// <summary>
            /// Loaded in LoadGameContent. ChangeScreen starts it at zero volume, and Step raises
            /// the volume each frame while level select is shown.
            /// </summary>
            protected Song m_level_select_music;
        #endregion

        #region GUIs

            /// <summary>
            /// Letterbox overlay, created only when Renderer.Offset.X is positive. It stays null
            /// otherwise, which is why UnloadGameContent checks it before removing it.
            /// </summary>
            protected GUI m_letterboxes;

            /// <summary>
            /// Created disabled by LoadGameContent. Only ChangeScreen(Screen.Title) enables it and
            /// only UnsetScreen disables it.
            /// </summary>
            protected GUI m_title_screen;

            /// <summary>
            /// Starts play in GameMode 1 with the "Console" save slot and control set. GetInput
            /// handles it.
            /// </summary>
            protected GUI.Button m_title_go_button;

            /// <summary>
            /// Works like the go button but uses the "Classic" save slot, the classic mapping file
            /// and GameMode 0.
            /// </summary>
            protected GUI.Button m_title_classic_button;

            /// <summary>
            /// Opens the Options screen, which starts with its own frame and shutter intro.
            /// </summary>
            protected GUI.Button m_title_options_button;

            /// <summary>
            /// Level select GUI. InitialiseLevelSelect fetches its child elements into the fields
            /// below every time the screen is entered.
            /// </summary>
            protected GUI m_level_select_screen;

            /// <summary>
            /// Main options page. It is handed to m_options.Initialise once per content load and
            /// shown or hidden by SetOptionsScreen.
            /// </summary>
            protected GUI m_options_screen;
            
            /// <summary>
            /// Credits page. Its texts and icons are captured into m_credits and m_ats the first
            /// time it is shown.
            /// </summary>
            protected GUI m_credits_screen;

            /// <summary>
            /// Stats page. Its texts are captured into m_stats on the first visit, and its named
            /// values are rewritten on every visit.
            /// </summary>
            protected GUI m_stats_screen;

            /// <summary>
            /// Overlay shared by every options subpage, carrying the shutters, side frames, header
            /// text and navigation buttons.
            /// </summary>
            protected GUI m_options_frame;

            /// <summary>
            /// Shared field. ChangeScreen(Options) binds it to the frame's btn_Menu and
            /// InitialiseLevelSelect binds it to the level select's btn_Menu, so it refers to
            /// whichever screen was set up last. On both screens a tap returns to the title.
            /// </summary>
            protected GUI.Button m_menu_button;

            /// <summary>
            /// Enabled only on the Credits and Stats subpages. A tap closes the shutters and brings
            /// back the main options page.
            /// </summary>
            protected GUI.Button m_options_back;

            /// <summary>
            /// Enabled only on the main options page. A tap closes the shutters and switches to the
            /// credits roll.
            /// </summary>
            protected GUI.Button m_options_credits;

            /// <summary>
            /// Enabled only on the main options page. A tap closes the shutters and switches to the
            /// stats list.
            /// </summary>
            protected GUI.Button m_options_stats;

            /// <summary>
            /// Opens the Shop state with "LevelSelect" as its parameter string, the same form Init
            /// accepts as a first field.
            /// </summary>
            protected GUI.Button m_level_select_shop_button;

            /// <summary>
            /// One button per level of the current world, and the array index is the level number
            /// passed to MainGame. SetLevelSelectWorld also counts up to eight when it looks for
            /// unlocked levels.
            /// </summary>
            protected GUI.Button[] m_level_select_buttons = new GUI.Button[8];

            /// <summary>
            /// Index 0 is btn_Back, for the previous world, and index 1 is btn_Next.
            /// SetLevelSelectWorld disables the first on world 0 and the second when the next world
            /// is not unlocked.
            /// </summary>
            protected GUI.Button[] m_level_select_arrows = new GUI.Button[2];

            /// <summary>
            /// Medal icon per level. It shows the medal or the no-medal sprite and is hidden while
            /// the level is locked.
            /// </summary>
            protected GameObject[] m_level_select_medals = new GameObject[8];

            /// <summary>
            /// Score frame per level, hidden together with its score while the level is locked.
            /// </summary>
            protected GameObject[] m_level_select_score_frames = new GameObject[8];

            protected GUI.Button m_btn_website;

            protected GUI.Button m_btn_facebook;

            /// <summary>
            /// Shown only when m_current_level_select is Boss, which happens on world 3. A tap
            /// launches level 0 of the current world.
            /// </summary>
            protected GUI.Button m_level_select_boss;
            protected Text m_level_select_boss_text;

            /// <summary>
            /// Header text, shared like m_menu_button. It shows the world name on level select and
            /// the page name on options, and is hidden while the shutters move.
            /// </summary>
            protected Text m_menu_name;

            /// <summary>
            /// The top shutter is shut at 247 and open at -41, and the bottom shutter is shut at
            /// 303 and open at 516. Step snaps them to these values at the end of each phase.
            /// </summary>
            protected GameObject m_menu_top_shutter;
            protected GameObject m_menu_bottom_shutter;

            /// <summary>
            /// Step repositions these blocks every frame at fixed offsets: the top block 630 above
            /// the top shutter and the bottom block 110 below the bottom shutter.
            /// </summary>
            protected GameObject m_menu_top_block;
            protected GameObject m_menu_bottom_block;

            /// <summary>
            /// The side frames sit off-screen at -391 and 960, and in place near 0 and 581. Buttons
            /// are placed relative to them every frame, so the buttons slide with them.
            /// </summary>
            protected GameObject m_menu_left_frame;
            protected GameObject m_menu_right_frame;

            /// <summary>
            /// Step's layout code gives this backdrop a sprite per world through
            /// SetLevelSelectWorld, and ResetButtonsPos sets it to X 20 and fully opaque.
            /// </summary>
            protected GameObject m_level_select_background;

            /// <summary>
            /// Boss medal icon. It uses the same two medal sprites as the levels, chosen by the
            /// medal state of level 0 of the world.
            /// </summary>
            protected GameObject m_level_select_boss_status;

            /// <summary>
            /// Current coin count, formatted "000,000". It is hidden together with its icon while
            /// the shutters move.
            /// </summary>
            protected Text m_level_select_coins_text;

            protected Text m_level_select_souls_text;

            /// <summary>
            /// Coin icon. Its animation is stopped when bound, and it is shown or hidden through
            /// CurrentAnimation.Visible rather than Enabled.
            /// </summary>
            protected GameObject m_level_select_coins;

            protected GameObject m_level_select_souls;

            /// <summary>
            /// Per-level labels of the form world-level counted from one, so world 0, level 2 reads
            /// "1-3".
            /// </summary>
            protected Text[] m_level_select_labels = new Text[8];

            /// <summary>
            /// Best score per level in "0,000,000" format, so 45000 shows as "0,045,000".
            /// </summary>
            protected Text[] m_level_select_scores = new Text[8];
        #endregion

        #region Options Screen

            /// <summary>
            /// Options subpage to show next. GetInput sets it together with m_world_transition = 1,
            /// but the visible page only changes when Step sees the shutters shut and calls
            /// SetOptionsScreen.
            /// </summary>
            protected OptionsScreens m_curr_option_screen;

            /// <summary>
            /// Options controller. It is initialised once per content load with the options GUI,
            /// and its GetInput runs every frame while the Options screen is current.
            /// </summary>
            protected Options m_options = new Options();

            /// <summary>
            /// Direction of the background pulse: true fades toward m_dark_bg and false toward
            /// m_bright_bg. Being static, it keeps its phase across instances of the state.
            /// </summary>
            protected static bool m_bg_colour_toggle = true;

            /// <summary>
            /// Bright end of the pulse, and also the background colour set when the title screen
            /// opens.
            /// </summary>
            protected static Color m_bright_bg = new Color(225, 0, 0);

            /// <summary>
            /// Dark end of the pulse. UpdateBackground turns back toward bright once the red
            /// channel comes within 10 of this value.
            /// </summary>
            protected static Color m_dark_bg = new Color(115, 0, 0);

            /// <summary>
            /// Subpages of the Options screen. SetOptionsScreen shows exactly one of them at a
            /// time.
            /// </summary>
            public enum OptionsScreens { Options, Credits, Stats }
        #endregion

        #region Credits

            /// <summary>
            /// Credits texts, in the order GetAllText returns them. The array stays null until the
            /// first Credits visit and is reused afterwards. SetOptionsScreen indexes it up to 25,
            /// so the credits GUI has to provide at least 26 texts.
            /// </summary>
            protected Text[] m_credits = null;

            /// <summary>
            /// Per-frame Y offsets added to every stats or credits line in Step. GetInput keeps
            /// them between -5 and 5 and resets them to -1 when the stick is centred, so by default
            /// the lines drift up one pixel per frame.
            /// </summary>
            protected float m_stats_scroll_speed;
            protected float m_credits_scroll_speed;
        #endregion

        #region Stats

            /// <summary>
            /// Stats texts, null until the first Stats visit. SetOptionsScreen indexes it from 0 to
            /// 31.
            /// </summary>
            protected Text[] m_stats = null;

            /// <summary>
            /// Icons of the credits GUI. They scroll and wrap together with m_credits, and
            /// SetOptionsScreen places the first four.
            /// </summary>
            protected GameObject[] m_ats = null;

        #endregion

        #region Misc Menu Lad

            /// <summary>
            /// Title shine element. With OnFinish set to Disappear it hides itself when done, and
            /// the Title branch of Step replays it.
            /// </summary>
            protected GameObject m_title_shine;
            /// <summary>
            /// Frames to wait between shine plays, counted down only while the shine is not
            /// playing. Being static, the countdown carries over between visits.
            /// </summary>
            protected static int m_shine_wait = 100;

            //Sprites for the level select screen.
            protected Sprite m_spr_locked;

            /// <summary>
            /// This sprite and the two below are looked up by InitialiseLevelSelect each time level
            /// select opens. SetLevelSelectIcons then swaps them onto the level buttons and medal
            /// icons.
            /// </summary>
            protected Sprite m_spr_not_locked;

            protected Sprite m_spr_no_medal;

            protected Sprite m_spr_medal;


            /// <summary>
            /// Layout that level select shows: Boss for world 3 and Levels for every other world.
            /// ResetButtonsPos and SetLevelSelectIcons both branch on it.
            /// </summary>
            protected LevelSelectType m_current_level_select = LevelSelectType.Levels;

            protected enum LevelSelectType { Levels, Boss }
        #endregion

        #region Transition & Animation Lad

            /// <summary>
            /// Shutter phase: 0 idle, 1 closing, 2 held shut, 3 opening. Step advances it only
            /// while m_menu_transition is 0, and level select input is ignored while it is nonzero.
            /// </summary>
            protected int m_world_transition = 0;

            /// <summary>
            /// Frames spent so far in phase 2. It is reset to 0 when phase 3 begins and whenever a
            /// screen sets up its intro.
            /// </summary>
            protected int m_current_transition_wait = 0;

            /// <summary>
            /// Side-frame phase: 0 idle, 1 sliding out to -391 and 960, 2 sliding in. The shutter
            /// phases wait until this is back to 0.
            /// </summary>
            protected int m_menu_transition = 0;

        #endregion
        //************************************FUNCTIONS************************************
        #region Constructors

            /// <summary>
            /// Menus Constructor
            /// </summary>
            /// <param name="Name">This is the name that the state will be stored under in the Hierarchy.</param>
            public Menus(string Name) : base(Name)
            {
            }
        #endregion

        #region Loading and Initialisation

            /// <summary>
            /// This is called on initialisation, and because it isnt a nullable function, must return an integer
            /// telling us whether it was successful, hasnt already been done, or failed to load.
            /// </summary>
            /// <returns></returns>
            public override int Load()
            {
                // Clearing the flag makes Init or the splash branch of Step load the title, level
                // select and options content again.
                m_loaded = false;
                //Always load the branding sprites when initialising this state.
                SpriteManager.LoadSheet("Branding", "Menus/Evnedor");

                // Load always starts on the splash screen, and Init may move to a different
                // screen.
                m_current_screen = Screen.Evnedor;

                //This is the timer that moves the program onto the next screen.
                m_screen_alarm = Alarms.New("Screen_Alarm", 0, 2, 0, false);


                // The dino's animation is stopped, with OnFinish set to None. The splash branch of
                // Step starts it and stops it on the last frame itself, which is how
                // m_animation_done becomes true.
                m_dino = new GameObject("obj_Evnedor_Dino");
                m_dino.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Evnedor_Dino"));
                m_dino.CurrentAnimation.OnFinish = Animation.Finish.None;
                m_dino.CurrentAnimation.FrameDelay = 5.0f;
                m_dino.CurrentAnimation.Stop();

                m_logo = new GameObject("obj_Evnedor_Logo");
                m_logo.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Evnedor_Logo"));
                m_logo.CurrentAnimation.OnFinish = Animation.Finish.None;
                // Centres the logo in the buffer, then shifts it left by half the dino's width so
                // that logo and dino together sit centred. The next line places the dino right
                // after the logo's right edge and 50 pixels higher.
                m_logo.Location = new Vector2(Renderer.BufferWidth / 2, Renderer.BufferHeight / 2) - new Vector2(m_logo.CurrentAnimation.Width / 2, m_logo.CurrentAnimation.Height / 2) - new Vector2(m_dino.CurrentAnimation.Width / 2, 0f);
                m_dino.Location = m_logo.Location + new Vector2(m_logo.CurrentAnimation.Width, -50);
                // Returns 1 to report a successful load.
                return 1;
            }

            /// <summary>
            /// This is called when the state is entered, to fully setup the state. It is a virtual function
            /// and MUST be overridden, given to us by the base class State.
            /// </summary>
            public override int Init(string Params)
            {
                //I have to do this because the engine will try to assume the evnedor loading screen is this game...
                StateManager.LoadingSprite = "spr_Loading";

                // The splash objects are added every time the state is entered. Dispose removes
                // them, while ChangeScreen and UnsetScreen only toggle Enabled.
                ObjectManager.Add(m_dino);
                ObjectManager.Add(m_logo);
                CameraManager.SetActive("Default");
                // Holding a single null entry lets Parameters[0] be read when Params is null,
                // which selects the splash branch.
                string[] Parameters = new string[] { null };

                if (Params != null)
                {
                    // Splits on commas, so "LevelSelect,Boss Alert" gives "LevelSelect" and "Boss
                    // Alert". A first field outside the three values tested below falls through
                    // every branch, so no screen is set up and m_current_screen keeps its earlier
                    // value.
                    Parameters = Params.Split(',');
                }

                //<MenuScreenName>,<Optional Param1>,<Optional Param2>
                if (Parameters[0] == null || Parameters[0] == "Evnedor")
                {
                    //Start by going the the first scene
                    m_current_screen = Screen.Evnedor;
                    // Restarting here makes the splash timing count from entry into the state
                    // rather than from Load. This path does not load content, and Step loads it
                    // during the splash instead.
                    m_screen_alarm.ReStart();

                    //Show the proper screen on the first pass
                    ChangeScreen(Screen.Evnedor, Params);
                }
                else if (Parameters[0] == "Title")
                {
                    //Skip straight to the title screen
                    if (!m_loaded)
                        LoadGameContent();
                    
                    // Content is loaded first because the Title setup uses m_title_screen and
                    // m_title_music. Params is passed through, but the Title case ignores Args.
                    ChangeScreen(Screen.Title, Params);
                }
                else if (Parameters[0] == "LevelSelect")
                {
                    //Skip straight to the level select screen
                    if (!m_loaded)
                        LoadGameContent();

                    // Only the second field is passed on. InitialiseLevelSelect acts on "Boss
                    // Alert" and ignores other values, and a missing field stays null.
                    string Message = null;
                    if (Parameters.Length > 1)
                        Message = Parameters[1];

                    ChangeScreen(Screen.LevelSelect, Message);
                }
                // Always reports success, whichever branch ran.
                return 1;
            }
        #endregion

        #region Game Loop

            /// <summary>
            /// This is called once per turn of the game loop, it is used to handle all input for the
            /// current menu screen.
            /// </summary>
            public override void GetInput()
            {
                //Use input from the controller to do stuff and toggle between menus.
                switch (m_current_screen)
                {
                    // The splash takes no input and advances on its alarm in Step.
                    case Screen.Evnedor:
                        break;
                    case Screen.Title:
                        {
                            if (m_title_go_button.WasTapped)
                            {
                                // Save data is loaded before ChangeScreen because
                                // InitialiseLevelSelect reads CurrentWorld and the unlock, medal
                                // and score data. LoadControls receives "Console", which is not
                                // "Classic", so it uses the default mapping file.
                                SaveLoadHelper.Init();
                                SaveLoadHelper.LoadGame("Console");
                                SaveLoadHelper.GameMode = 1;
                                LoadControls("Console");
                                ChangeScreen(Screen.LevelSelect, null);
                            }

                            // Same sequence as the go button, with the "Classic" save slot,
                            // GameMode 0 and the classic mapping file.
                            if (m_title_classic_button.WasTapped)
                            {
                                SaveLoadHelper.Init();
                                SaveLoadHelper.LoadGame("Classic");
                                SaveLoadHelper.GameMode = 0;
                                LoadControls("Classic");
                                ChangeScreen(Screen.LevelSelect, null);
                            }

                            if (m_title_options_button.WasTapped)
                            {
                                ChangeScreen(Screen.Options, null);
                            }

                        }
                        break;
                    case Screen.Options:
                        {
                            // The options controller gets input every frame, whichever subpage is
                            // showing.
                            m_options.GetInput();

                            if (m_options_credits.WasTapped)
                            {
                                // Only starts the shutters closing, and the page switch itself
                                // happens in Step. WasTapped is cleared by hand so the same tap is
                                // not read again on the next frame.
                                m_world_transition = 1;
                                m_curr_option_screen = OptionsScreens.Credits;
                                m_options_credits.WasTapped = false;
                            }

                            if (m_options_stats.WasTapped)
                            {
                                m_world_transition = 1;
                                m_curr_option_screen = OptionsScreens.Stats;
                                m_options_stats.WasTapped = false;
                            }

                            if (m_options_back.WasTapped)
                            {
                                // Returns to the main options page through the same shutter
                                // sequence.
                                m_world_transition = 1;
                                m_curr_option_screen = OptionsScreens.Options;
                                m_options_back.WasTapped = false;
                            }
                            // Declared once for both scroll cases. Credits and stats follow the
                            // same rules, each with its own speed field.
                            GamePadThumbSticks Sticks;
                            switch (m_curr_option_screen)
                            {
                                case OptionsScreens.Stats:
                                    Sticks = GameRef.Inputs[0].GetSticks();

                                    // Stick pushed down past the 0.1 dead zone. If the list was
                                    // moving down, the speed eases a quarter of the way toward
                                    // -0.5 each frame instead of reversing at once, so 4 becomes 4
                                    // + (-0.5 - 4) * 0.25 = 2.875. Otherwise the stick value is
                                    // added every frame and the speed is capped at -5.
                                    if(Sticks.Left.Y < -0.1f)
                                    {
                                        if (m_stats_scroll_speed > 0)
                                        {
                                            m_stats_scroll_speed = MathHelper.Lerp(m_stats_scroll_speed, -0.5f, 0.25f);
                                        }
                                        else
                                        {
                                            m_stats_scroll_speed += Sticks.Left.Y;
                                            if (m_stats_scroll_speed < -5.0f)
                                            {
                                                m_stats_scroll_speed = -5.0f;
                                            }
                                        }
                                    }
                                    else if(Sticks.Left.Y > 0.1f)
                                    {
                                        // Mirror of the case above for the stick pushed up: a
                                        // negative speed eases toward 0.5, otherwise the stick
                                        // value accumulates up to a cap of 5.
                                        if (m_stats_scroll_speed < 0)
                                        {
                                            m_stats_scroll_speed = MathHelper.Lerp(m_stats_scroll_speed, 0.5f, 0.25f);
                                        }
                                        else
                                        {
                                            m_stats_scroll_speed += Sticks.Left.Y;
                                            if (m_stats_scroll_speed > 5.0f)
                                            {
                                                m_stats_scroll_speed = 5.0f;
                                            }

                                            // Upward scrolling stops once the first stat line is
                                            // back at its starting height of 620 or lower down, so
                                            // the list cannot be pulled past its top. The list is
                                            // null until the shutters first close on this page.
                                            if (m_stats != null && m_stats[0].Location.Y >= 620f)
                                            {
                                                m_stats_scroll_speed = 0f;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Inside the dead zone the speed snaps back to -1, the
                                        // default upward drift.
                                        m_stats_scroll_speed = -1;
                                    }
              
                                    break;
                                case OptionsScreens.Credits:
                                    Sticks = GameRef.Inputs[0].GetSticks();

                                    // The credits roll uses the same braking, accumulation and
                                    // caps as the stats list, but on m_credits_scroll_speed.
                                    if (Sticks.Left.Y < -0.1f)
                                    {
                                        if (m_credits_scroll_speed > 0)
                                        {
                                            m_credits_scroll_speed = MathHelper.Lerp(m_credits_scroll_speed, -0.5f, 0.25f);
                                        }
                                        else
                                        {
                                            m_credits_scroll_speed += Sticks.Left.Y;
                                            if (m_credits_scroll_speed < -5.0f)
                                            {
                                                m_credits_scroll_speed = -5.0f;
                                            }
                                        }
                                    }
                                    else if (Sticks.Left.Y > 0.1f)
                                    {
                                        if (m_credits_scroll_speed < 0)
                                        {
                                            m_credits_scroll_speed = MathHelper.Lerp(m_credits_scroll_speed, 0.5f, 0.25f);
                                        }
                                        else
                                        {
                                            m_credits_scroll_speed += Sticks.Left.Y;
                                            if (m_credits_scroll_speed > 5.0f)
                                            {
                                                m_credits_scroll_speed = 5.0f;
                                            }

                                            // Same upper stop as the stats list, tested on the
                                            // first credits line.
                                            if (m_credits != null && m_credits[0].Location.Y >= 620f)
                                            {
                                                m_credits_scroll_speed = 0f;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Centred stick: back to the default drift of -1.
                                        m_credits_scroll_speed = -1;
                                    }

                                    break;
                                case OptionsScreens.Options:
                                    // Only reachable on the main options page, because
                                    // SetOptionsScreen disables the menu button on the subpages.
                                    if (m_menu_button.WasTapped)
                                    {
                                        ChangeScreen(Screen.Title, null);
                                    }
                                    break;
                            }

                        }
                        break;
                    case Screen.LevelSelect:
                        {
                            // While the shutters animate, including the intro that
                            // InitialiseLevelSelect starts, every level select button is ignored.
                            if(m_world_transition != 0)
                            {
                                break;
                            }

                            if (m_menu_button.WasTapped)
                            {
                                ChangeScreen(Screen.Title, null);
                            }

                            if (m_level_select_shop_button.WasTapped)
                            {
                                // Hands control to the Shop state and passes "LevelSelect" as its
                                // parameter string.
                                StateManager.LoadNew(new Shop("Shop"), "LevelSelect");
                            }

                            for (int i = 0; i < m_level_select_buttons.Length; i++)
                            {
                                // Only the first tapped button in index order is handled, and the
                                // loop ends even when that level is locked, in which case nothing
                                // is loaded.
                                if (m_level_select_buttons[i].WasTapped)
                                {
                                    int world = SaveLoadHelper.CurrentWorld;
                                    if (SaveLoadHelper.IsLevelUnlocked(world, i))
                                    {
                                        string level = i.ToString();
                                        // Parameters take the form world,level, so world 1, level
                                        // 3 gives "1,3".
                                        StateManager.LoadNew(new MainGame("MainGameState"), world + "," + level);
                                    }
                                    break;
                                }
                            }

                            // The boss button is checked first, and the arrows are only considered
                            // in a frame when it was not tapped. The boss entry is level 0 of the
                            // current world, for example "3,0".
                            if (m_level_select_boss.WasTapped)
                            {
                                int world = SaveLoadHelper.CurrentWorld;
                                if (SaveLoadHelper.IsLevelUnlocked(world, 0))
                                {
                                    StateManager.LoadNew(new MainGame("MainGameState"), world + ",0");
                                }
                            }
                            else if (m_level_select_arrows[0].WasTapped)
                            {
                                // The world index changes at once, but the screen is redrawn for
                                // it only when Step sees the shutters shut. IsPressed is cleared
                                // so the arrow does not stay held through the transition.
                                m_world_transition = 1;
                                SaveLoadHelper.CurrentWorld--;
                                m_level_select_arrows[0].IsPressed = false;
                            }
                            else if (m_level_select_arrows[1].WasTapped)
                            {
                                // Next world. This arrow is only enabled when SetLevelSelectWorld
                                // found the next world unlocked.
                                m_world_transition = 1;
                                SaveLoadHelper.CurrentWorld++;
                                m_level_select_arrows[1].IsPressed = false;
                            }


                        }
                        break;
                }
            }

            /// <summary>
            /// This is called once per state, once per turn of the game loop, after all objects and managers
            /// have been stepped.
            /// </summary>
            /// <param name="gameTime"></param>
            public override void Step(GameTime gameTime)
            {
                switch (m_current_screen)
                {
                    case Screen.Evnedor:
                        {
                            // Leaves the splash only once the alarm has finished and the content
                            // has loaded, so a slow load keeps the splash on screen.
                            if (m_screen_alarm.IsDone && m_loaded)
                            {
                                ChangeScreen(Screen.Title, null);
                            }
                            else if (m_screen_alarm.Remaining.TotalMilliseconds < m_screen_alarm.Total.TotalMilliseconds - 500 && !m_animation_done)
                            {
                                m_dino.CurrentAnimation.Play();

                                //Checks to see if the frame of the dinosaur animation is at the last
                                //frame in the sprite, and if so resets to the first frame and stops.
                                //This allows us to make sure the animation has played and finished before
                                //changing screens.
                                if (m_dino.CurrentAnimation.CurrentFrame == m_dino.CurrentAnimation.FrameCount - 1)
                                {
                                    m_dino.CurrentAnimation.CurrentFrame = 0;
                                    m_dino.CurrentAnimation.Stop();
                                    m_animation_done = true;
                                }
                            }
                            else if (!m_loaded)
                            {
                                // Reached before the first 500 ms have passed or after the
                                // animation is done. It loads the content once, since m_loaded
                                // then becomes true.
                                LoadGameContent();
                            }

                        }
                        break;
                    case Screen.Title:
                        {
                            // The title background pulses between the two reds.
                            UpdateBackground();

                            // The countdown runs only after the shine has stopped. Because it
                            // pre-decrements and tests below zero, 101 frames pass from 100. The
                            // shine is then restarted from its first frame and made visible again,
                            // since OnFinish Disappear hid it.
                            if (!m_title_shine.CurrentAnimation.IsPlaying)
                            {
                                if (--m_shine_wait < 0)
                                {
                                    m_shine_wait = 100;
                                    m_title_shine.CurrentAnimation.Stop();
                                    m_title_shine.CurrentAnimation.Play();
                                    m_title_shine.CurrentAnimation.Visible = true;
                                }
                            }
                        }
                        break;
                    case Screen.Options:
                        {


                            UpdateBackground();

                            // Phase 1 runs only after the side frames have finished sliding, so on
                            // entering Options the frames arrive before the shutters move. The
                            // header stays hidden while the shutters travel.
                            if (m_world_transition == 1 && m_menu_transition == 0)
                            {
                                m_menu_name.Enabled = false;

                                m_menu_top_shutter.Y += sm_world_transition_speed;
                                m_menu_bottom_shutter.Y -= sm_world_transition_speed;

                                // Both shutters must reach their shut positions, and the 25-pixel
                                // overshoot is then snapped away. The page is swapped here, while
                                // it is covered.
                                if (m_menu_top_shutter.Y >= 247f && m_menu_bottom_shutter.Y <= 303f)
                                {
                                    m_world_transition = 2;
                                    m_menu_top_shutter.Y = 247f;
                                    m_menu_bottom_shutter.Y = 303f;

                                    SetOptionsScreen(m_curr_option_screen);
                                }
                            }
                            else if (m_world_transition == 2 && m_menu_transition == 0)
                            {
                                // Holds the shutters shut for sm_world_transition_wait frames.
                                if (++m_current_transition_wait >= sm_world_transition_wait)
                                {
                                    m_world_transition = 3;
                                    m_current_transition_wait = 0;
                                }
                            }
                            else if (m_world_transition == 3 && m_menu_transition == 0)
                            {
                                m_menu_top_shutter.Y -= sm_world_transition_speed;
                                m_menu_bottom_shutter.Y += sm_world_transition_speed;

                                // Open positions. From 247 the top shutter needs 12 steps,
                                // reaching -53, and is then snapped to -41 before the header
                                // reappears.
                                if (m_menu_top_shutter.Y <= -41 && m_menu_bottom_shutter.Y >= 516)
                                {
                                    m_world_transition = 0;
                                    m_menu_top_shutter.Y = -41f;
                                    m_menu_bottom_shutter.Y = 516;

                                    m_menu_name.Enabled = true;
                                }
                            }


                            // Blocks are recomputed every frame from the shutters. With the
                            // shutters shut, the top block sits at 247 - 630 = -383 and the bottom
                            // block at 303 + 110 = 413.
                            m_menu_top_block.Y = m_menu_top_shutter.Y - 630;
                            m_menu_bottom_block.Y = m_menu_bottom_shutter.Y + 110;

                            //Sets menu button and back button to the proper horizontal place.
                            m_menu_button.X = m_menu_right_frame.X + 311;
                            // The stats button shares the menu button's X, and the credits and
                            // back buttons share the left X. Back is never enabled at the same
                            // time as credits or stats, so the shared slots do not clash.
                            m_options_stats.X = m_menu_right_frame.X + 311;

                            m_options_credits.X = m_menu_left_frame.X + 70;
                            m_options_back.X = m_menu_left_frame.X + 70;



                            // Phase 1 moves the frames outward until both pass their off-screen
                            // bounds, then pins them there.
                            if (m_menu_transition == 1)
                            {
                                m_menu_left_frame.X -= sm_menu_transition_speed;
                                m_menu_right_frame.X += sm_menu_transition_speed;

                                float LeftBound = -391f, RightBound = 960f;

                                if (m_menu_left_frame.X <= LeftBound && m_menu_right_frame.X >= RightBound)
                                {
                                    m_menu_transition = 0;
                                    m_menu_left_frame.X = LeftBound;
                                    m_menu_right_frame.X = RightBound;
                                }
                            }
                            else if (m_menu_transition == 2)
                            {
                                float LeftBound = 10f, RightBound = 569f;

                                m_menu_left_frame.X += sm_menu_transition_speed;
                                m_menu_right_frame.X -= sm_menu_transition_speed;

                                if (m_menu_left_frame.X >= LeftBound && m_menu_right_frame.X <= RightBound)
                                {
                                    m_menu_transition = 0;
                                    m_menu_left_frame.X = -2;
                                    m_menu_right_frame.X = 581;
                                }
                            }

                            // Only the current subpage's list scrolls. A list is null until its
                            // first visit, and then it is skipped.
                            switch (m_curr_option_screen)
                            {
                                case OptionsScreens.Credits:
                                    if (m_credits != null)
                                    {
                                        for (int i = 0; i < m_credits.Length; ++i)
                                        {
                                            m_credits[i].Y += m_credits_scroll_speed;
                                            // A line above -640 wraps down by 1700, so one at -645
                                            // moves to 1055 and the roll loops without end.
                                            if (m_credits[i].Y < -640)
                                            {
                                                m_credits[i].Y += 1700;
                                            }
                                        }

                                        // Icons scroll and wrap with the same offsets, so each
                                        // stays beside its line.
                                        for (int i = 0; i < m_ats.Length; ++i)
                                        {
                                            m_ats[i].Y += m_credits_scroll_speed;
                                            if (m_ats[i].Y < -640)
                                            {
                                                m_ats[i].Y += 1700;
                                            }
                                        }
                                    }
                                    break;
                                case OptionsScreens.Options:
                                    break;
                                case OptionsScreens.Stats:
                                    if (m_stats != null)
                                    {
                                        for (int i = 0; i < m_stats.Length; ++i)
                                        {
                                            // Same wrap rule as the credits.
                                            m_stats[i].Y += m_stats_scroll_speed;
                                            if (m_stats[i].Y < -640)
                                            {
                                                m_stats[i].Y += 1700;
                                            }
                                        }
                                    }
                                    break;
                            }
                        }
                        break;
                    case Screen.LevelSelect:
                        {
                            // Fades in by 0.008 per frame from the 0 set in ChangeScreen, reaching
                            // 1 after 125 frames, where it is clamped.
                            float Value = MediaPlayer.Volume + 0.008f;
                            MediaPlayer.Volume = Value;
                            
                            if (Value >= 1)
                            {
                                MediaPlayer.Volume = 1;
                            }

                            if (m_world_transition == 1 && m_menu_transition == 0)
                            {
                                // The coin and soul counters hide together with the header while
                                // the shutters move.
                                m_menu_name.Enabled = false;

                                m_level_select_coins.CurrentAnimation.Visible = false;
                                m_level_select_souls.CurrentAnimation.Visible = false;
                                m_level_select_coins_text.Enabled = false;
                                m_level_select_souls_text.Enabled = false;

                                m_menu_top_shutter.Y += sm_world_transition_speed;
                                m_menu_bottom_shutter.Y -= sm_world_transition_speed;

                                if (m_menu_top_shutter.Y >= 247f && m_menu_bottom_shutter.Y <= 303f)
                                {
                                    m_world_transition = 2;
                                    m_menu_top_shutter.Y = 247f;
                                    m_menu_bottom_shutter.Y = 303f;

                                    // The layout is chosen at the moment the shutters shut,
                                    // because an arrow or Boss Alert has already changed
                                    // CurrentWorld.
                                    if (SaveLoadHelper.CurrentWorld == 3)
                                    {
                                        m_current_level_select = LevelSelectType.Boss;
                                    }
                                    else
                                    {
                                        m_current_level_select = LevelSelectType.Levels;
                                    }

                                    // Order matters here. ResetButtonsPos re-enables every level
                                    // element for the Levels layout, SetLevelSelectIcons then
                                    // hides the locked ones, and SetLevelSelectWorld refreshes the
                                    // background, header, navigation range, arrows and totals.
                                    ResetButtonsPos(0);

                                    SetLevelSelectIcons(SaveLoadHelper.CurrentWorld);
                                    SetLevelSelectWorld(SaveLoadHelper.CurrentWorld);
                                }
                            }
                            else if (m_world_transition == 2 && m_menu_transition == 0)
                            {


                                if (++m_current_transition_wait >= sm_world_transition_wait)
                                {
                                    m_world_transition = 3;
                                    m_current_transition_wait = 0;
                                }
                            }
                            else if (m_world_transition == 3 && m_menu_transition == 0)
                            {
                                m_menu_top_shutter.Y -= sm_world_transition_speed;
                                m_menu_bottom_shutter.Y += sm_world_transition_speed;

                                if (m_menu_top_shutter.Y <= -41 && m_menu_bottom_shutter.Y >= 516)
                                {
                                    m_world_transition = 0;
                                    m_menu_top_shutter.Y = -41f;
                                    m_menu_bottom_shutter.Y = 516;

                                    m_menu_name.Enabled = true;

                                    m_level_select_coins.CurrentAnimation.Visible = true;
                                    m_level_select_souls.CurrentAnimation.Visible = true;
                                    m_level_select_coins_text.Enabled = true;
                                    m_level_select_souls_text.Enabled = true;
                                }
                            }


                            // Same block tracking as on the options screen.
                            m_menu_top_block.Y = m_menu_top_shutter.Y - 630;
                            m_menu_bottom_block.Y = m_menu_bottom_shutter.Y + 110;
                            //Sets menu button to the proper horizontal place.
                            m_level_select_shop_button.X = m_menu_left_frame.X + 70;

                            m_menu_button.X = m_menu_right_frame.X + 311;



                            // The arrows share X with the shop and menu buttons, so they slide in
                            // with the side frames.
                            m_level_select_arrows[0].X = m_level_select_shop_button.X;
                            m_level_select_arrows[1].X = m_menu_button.X;


                            if (m_menu_transition == 1)
                            {
                                m_menu_left_frame.X -= sm_menu_transition_speed;
                                m_menu_right_frame.X += sm_menu_transition_speed;

                                float LeftBound = -391f, RightBound = 960f;

                                if (m_menu_left_frame.X <= LeftBound && m_menu_right_frame.X >= RightBound)
                                {
                                    m_menu_transition = 0;
                                    m_menu_left_frame.X = LeftBound;
                                    m_menu_right_frame.X = RightBound;
                                }
                            }
                            else if (m_menu_transition == 2)
                            {
                                // Same inward slide as on the options screen, but the left frame
                                // is snapped to 0 here.
                                m_menu_left_frame.X += sm_menu_transition_speed;
                                m_menu_right_frame.X -= sm_menu_transition_speed;
                                float LeftBound = 10f, RightBound = 569f;

                                if (m_menu_left_frame.X >= LeftBound && m_menu_right_frame.X <= RightBound)
                                {
                                    m_menu_transition = 0;
                                    m_menu_left_frame.X = 0f;
                                    m_menu_right_frame.X = 581;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// Each call moves the buffer colour a tenth of the way toward its target, and the
            /// direction flips once the red channel comes within 10. Fading from 225 toward 115,
            /// the first step gives 214, and it carries on until 125 or lower before heading back
            /// up to 215 or higher.
            /// </summary>
            protected void UpdateBackground()
            {
                if (m_bg_colour_toggle)
                {
                    Renderer.BufferColor = Color.Lerp(Renderer.BufferColor, m_dark_bg, 0.1f);
                    if (Renderer.BufferColor.R <= m_dark_bg.R + 10)
                    {
                        m_bg_colour_toggle = false;
                    }
                }
                else
                {
                    Renderer.BufferColor = Color.Lerp(Renderer.BufferColor, m_bright_bg, 0.1f);

                    if (Renderer.BufferColor.R >= m_bright_bg.R - 10)
                    {
                        m_bg_colour_toggle = true;
                    }
                }
            }


        #endregion

        #region Unloading and Disposing

            protected void LoadGameContent()
            {
                // The title and level select sprite sheets are loaded before the GUIs are built.
                SpriteManager.LoadSheet("RedTitle", "Menus/TitleScreen");
                SpriteManager.LoadSheet("LevelSelectGui", "Menus/LevelSelect");

                //  Initialise Title screen.
                m_title_screen = new GUI("Content/GUIs/TitleScreen.gui");
                // Every GUI here is created disabled and registered with GuiManager. ChangeScreen
                // and SetOptionsScreen enable only the ones in use.
                m_title_screen.Enabled = false;
                GuiManager.Add(m_title_screen);
                m_title_go_button = m_title_screen.GetButton("btn_Go");
                m_title_classic_button = m_title_screen.GetButton("btn_Classic");
                m_title_options_button = m_title_screen.GetButton("btn_Options");
                m_title_shine = m_title_screen.GetElement("ico_Title_Shine");
                // Makes the shine hide itself when it finishes, which the Title branch of Step
                // relies on when it replays it.
                m_title_shine.CurrentAnimation.OnFinish = Animation.Finish.Disappear;


                m_btn_website = m_title_screen.GetButton("btn_Website");
                m_btn_facebook = m_title_screen.GetButton("btn_Facebook");


                // Songs are loaded through m_state_content, and UnloadGameContent only drops the
                // references.
                m_title_music = m_state_content.Load<Song>("Audio/Music/Main_Menu");

                m_level_select_music = m_state_content.Load<Song>("Audio/Music/Level_Select");

                //  Initialise Level select
                m_level_select_screen = new GUI("Content/GUIs/LevelSelectScreen.gui");
                m_level_select_screen.Enabled = false;
                GuiManager.Add(m_level_select_screen);

                //  Initialise Options screen.
                m_options_screen = new GUI("Content/GUIs/Options/Options.gui");
                m_options_screen.Enabled = false;
                GuiManager.Add(m_options_screen);
                // The options controller is bound once per content load.
                m_options.Initialise(m_options_screen);

                m_credits_screen = new GUI("Content/GUIs/Options/Credits.gui");
                m_credits_screen.Enabled = false;
                GuiManager.Add(m_credits_screen);

                m_stats_screen = new GUI("Content/GUIs/Options/Stats.gui");
                m_stats_screen.Enabled = false;
                GuiManager.Add(m_stats_screen);


                m_options_frame = new GUI("Content/GUIs/Options/Frame.gui");
                m_options_frame.Enabled = false;
                GuiManager.Add(m_options_frame);

                m_letterboxes = null;

                // The letterbox is built only when the renderer reports a horizontal offset, and
                // it stays enabled over every screen.
                if (Renderer.Offset.X > 0)
                {
                    m_letterboxes = new GUI("Content/GUIs/Letterbox.gui");
                    GuiManager.Add(m_letterboxes);
                }

                // Set last, so Init and the splash branch of Step load content only once per Load.
                m_loaded = true;
            }

            /// <summary>
            /// Reverses LoadGameContent. It reads each GUI's Name, so LoadGameContent must have run
            /// first. It clears m_loaded so the content is loaded again before the next use.
            /// </summary>
            protected void UnloadGameContent()
            {
                GuiManager.Remove(m_title_screen.Name);
                m_title_screen = null;

                SpriteManager.UnloadSheet("LevelSelectGui", "Menus/LevelSelect");


                SpriteManager.UnloadSheet("RedTitle", "Menus/TitleScreen");

                GuiManager.Remove(m_level_select_screen.Name);
                m_level_select_screen = null;

                GuiManager.Remove(m_options_screen.Name);
                m_options_screen = null;

                GuiManager.Remove(m_credits_screen.Name);
                m_credits_screen = null;

                GuiManager.Remove(m_stats_screen.Name);
                m_stats_screen = null;
                

                GuiManager.Remove(m_options_frame.Name);
                m_options_frame = null;

                if (m_letterboxes != null)
                {
                    GuiManager.Remove(m_letterboxes.Name);
                    m_letterboxes = null;
                }

                m_title_music = null;

                m_level_select_music = null;

                m_loaded = false;
            }

            protected void ChangeScreen(Screen New, string Args)
            {

                // The old screen is torn down using m_current_screen before that field is
                // overwritten.
                UnsetScreen();
                m_current_screen = New;
                switch (m_current_screen)
                {
                    case Screen.Evnedor:
                        // White background. m_animation_done is reset so the dino walks again.
                        Renderer.BufferColor = Color.White;
                        m_dino.Enabled = true;
                        m_logo.Enabled = true;
                        m_animation_done = false;
                        m_goto_test = false;
                        break;
                    case Screen.Title:
                        // Title music starts only if nothing is playing, so coming back from
                        // options keeps it going. Leaving level select stops the music in
                        // UnsetScreen, so the title song starts again.
                        if (MediaPlayer.State != MediaState.Playing)
                        {
                            MediaPlayer.IsRepeating = true;
                            MediaPlayer.Play(m_title_music);
                        }
                        Renderer.BufferColor = m_bright_bg;
                        m_title_screen.Enabled = true;
                        break;
                    case Screen.LevelSelect:
                        // The volume is zeroed so that Step can fade it in.
                        MediaPlayer.Volume = 0.0f;
                        MediaPlayer.IsRepeating = true;
                        MediaPlayer.Play(m_level_select_music);

                        Renderer.BufferColor = Color.Black;
                        // Args is the second field from Init, for example "Boss Alert".
                        InitialiseLevelSelect(SaveLoadHelper.CurrentWorld, Args);
                        break;
                    case Screen.Options:
                        m_options_screen.Enabled = true;
                        m_options_frame.Enabled = true;
                        m_options_screen.GuiBackGround.Enabled = true;
                        // Rebinds the shared fields to the frame GUI, replacing any level select
                        // bindings.
                        m_menu_name = m_options_frame.GetText("txt_Menu_Name");
                        m_menu_top_shutter = m_options_frame.GetElement("ico_Shutter_Top");

                        m_menu_bottom_block = m_options_frame.GetElement("ico_Block_Bottom");
                        m_menu_top_block = m_options_frame.GetElement("ico_Block_Top");

                        m_menu_bottom_shutter = m_options_frame.GetElement("ico_Shutter_Bottom");

                        m_menu_left_frame = m_options_frame.GetElement("ico_Frame_Left");
                        m_menu_right_frame = m_options_frame.GetElement("ico_Frame_Right");

                        m_menu_button = m_options_frame.GetButton("btn_Menu");
                        m_options_back = m_options_frame.GetButton("btn_Back");
                        m_options_credits = m_options_frame.GetButton("btn_Credits");
                        m_options_stats = m_options_frame.GetButton("btn_Stats");

                        m_curr_option_screen = OptionsScreens.Options;
                        // The main page is applied at once, behind the shut shutters.
                        SetOptionsScreen(m_curr_option_screen);

                        // Starts with the frames off-screen and the shutters shut. Step slides the
                        // frames in over 21 frames, holds the shutters for 5 and then opens them.
                        m_menu_transition = 2;
                        m_world_transition = 2;
                        m_current_transition_wait = 0;

                        if (m_menu_top_shutter != null)
                        {
                            m_menu_top_shutter.Y = 247f;
                            m_menu_bottom_shutter.Y = 303f;

                            m_menu_left_frame.X = -391;
                            m_menu_right_frame.X = 960;

                            m_menu_name.Enabled = false;
                        }

                        break;
                    default:
                        break;
                }

            }

            public void SetLevelSelectWorld(int World)
            {
                // Writes the world back to the save helper, so the arrows and later reads use it.
                SaveLoadHelper.CurrentWorld = World;
                // The sprite name is built from the world number, giving "bkg_LevelSelect_Bkg_2"
                // for world 2, and world 3 overrides it in the switch. A world outside 0 to 3
                // keeps the previous header text.
                m_level_select_background.CurrentAnimation.SetSprite(SpriteManager.Get("bkg_LevelSelect_Bkg_" + World));

                switch (World)
                {
                    case 0:
                        {
                            m_menu_name.SetValue("THE GRAVEYARD");
                        }
                        break;
                    case 1:
                        {
                            m_menu_name.SetValue("ROBOT FACTORY");
                        }
                        break;
                    case 2:
                        {
                            m_menu_name.SetValue("THE CITY");
                        }
                        break;
                    case 3:
                        {
                            m_menu_name.SetValue("FINAL BATTLE");
                            m_level_select_background.CurrentAnimation.SetSprite(SpriteManager.Get("bkg_options"));
                        }
                        break;
                }

                // Counts from level 0 up to the first locked level, and i-- then gives the index
                // of the last unlocked one. Levels 0 to 2 unlocked gives 2, all eight gives 7, and
                // a locked level 0 gives -1.
                int i = 0;
                for (; i < 8; i++)
                {
                    if (!SaveLoadHelper.IsLevelUnlocked(World, i))
                    {
                        break;
                    }
                }
                i--;

                // Navigation restarts at the first level and is limited to the unlocked ones.
                m_level_select_screen.NavID = 0;
                m_level_select_screen.MaxNavID = i;

                // The previous arrow is hidden on world 0, and the next arrow is shown only if the
                // following world is unlocked.
                m_level_select_arrows[0].Enabled = !(SaveLoadHelper.CurrentWorld == 0);
                m_level_select_arrows[1].Enabled = SaveLoadHelper.IsWorldUnlocked(World + 1);

                // "000,000" pads and groups the number, so 1234 shows as "001,234".
                m_level_select_coins_text.SetValue(SaveLoadHelper.CurrentCoins.ToString("000,000"));
                m_level_select_souls_text.SetValue(SaveLoadHelper.CurrentSouls.ToString("000,000"));
            }

            public void SetLevelSelectIcons(int World)
            {
                // Levels layout: each of the eight levels is either shown in full, with medal,
                // frame, score, label and the available sprite, or hidden behind the locked
                // sprite.
                if (m_current_level_select == LevelSelectType.Levels)
                {
                    for (int i = 0; i < m_level_select_buttons.Length; i++)
                    {
                        if (SaveLoadHelper.IsLevelUnlocked(World, i))
                        {
                            m_level_select_medals[i].Enabled = true;
                            m_level_select_score_frames[i].Enabled = true;
                            m_level_select_buttons[i].ButtonSprite = m_spr_not_locked;
                            if (SaveLoadHelper.DoesLevelHaveMedal(World, i))
                            {
                                m_level_select_medals[i].CurrentAnimation.SetSprite(m_spr_medal);
                            }
                            else
                            {
                                m_level_select_medals[i].CurrentAnimation.SetSprite(m_spr_no_medal);
                            }

                            m_level_select_scores[i].Enabled = true;
                            // The score lookup takes the world as an Int16.
                            m_level_select_scores[i].SetValue(SaveLoadHelper.GetLevelScore((Int16)World, i).ToString("0,000,000"));

                            m_level_select_labels[i].Enabled = true;
                            // The label is built from number, dash and number, so world 0, level 2
                            // becomes "1-3".
                            m_level_select_labels[i].SetValue(World + 1);
                            m_level_select_labels[i].AppendValue('-');
                            m_level_select_labels[i].AppendValue(i + 1);
                        }
                        else
                        {
                            m_level_select_labels[i].Enabled = false;
                            m_level_select_medals[i].Enabled = false;
                            m_level_select_score_frames[i].Enabled = false;
                            m_level_select_scores[i].Enabled = false;
                            m_level_select_buttons[i].ButtonSprite = m_spr_locked;
                        }
                    }
                }
                else
                {
                    // The Boss layout shows only the medal state of level 0.
                    if (SaveLoadHelper.DoesLevelHaveMedal(World, 0))
                    {
                        m_level_select_boss_status.CurrentAnimation.SetSprite(m_spr_medal);
                    }
                    else
                    {
                        m_level_select_boss_status.CurrentAnimation.SetSprite(m_spr_no_medal);
                    }
                }
            }

            public void SetOptionsScreen(OptionsScreens Screen)
            {
                // All three pages are hidden first, so exactly one is enabled after the switch.
                m_options_screen.Enabled = false;
                m_stats_screen.Enabled = false;
                m_credits_screen.Enabled = false;

                switch (Screen)
                {
                    case OptionsScreens.Options:
                        m_menu_name.SetValue("OPTIONS");
                        m_options_screen.Enabled = true;
                        // The main page shows the credits, stats and menu buttons and hides back.
                        m_options_credits.Enabled = true;
                        m_options_stats.Enabled = true;
                        m_options_back.Enabled = false;
                        m_menu_button.Enabled = true;
                        break;
                    case OptionsScreens.Credits:
                        m_menu_name.SetValue("CREDITS");
                        m_credits_screen.Enabled = true;
                        // The speed goes back to the default drift on every visit.
                        m_credits_scroll_speed = -1;

                        m_options_credits.Enabled = false;
                        m_options_stats.Enabled = false;
                        m_options_back.Enabled = true;
                        m_menu_button.Enabled = false;
                        // The lists are fetched once, but the positions below are reset on every
                        // visit, so the roll always starts from the top.
                        if (m_credits == null)
                        {
                            m_credits = m_credits_screen.GetAllText();
                            m_ats = m_credits_screen.GetAllIcons();
                        }

                        // Fixed offsets arrange the texts into groups, with an icon placed a few
                        // pixels above the third line of each of the first four groups. This
                        // depends on the order in which the GUI returns its texts and icons.
                        m_credits[0].Y = 40 + 0;
                        m_credits[1].Y = 35 + 40;
                        m_credits[2].Y = 45 + 75;
                        m_ats[0].Y = 45 + 72;

                        m_credits[3].Y = 35 + 150;
                        m_credits[4].Y = 35 + 185;
                        m_credits[5].Y = 45 + 220;
                        m_ats[1].Y = 45 + 217;

                        m_credits[6].Y = 35 + 295;
                        m_credits[7].Y = 35 + 330;
                        m_credits[8].Y = 45 + 365;
                        m_ats[2].Y = 45 + 362;

                        m_credits[9].Y = 35 + 440;
                        m_credits[10].Y = 35 + 475;
                        m_credits[11].Y = 45 + 510;
                        m_ats[3].Y = 45 + 507;

                        m_credits[12].Y = 35 + 685;
                        m_credits[13].Y = 30 + 725;
                        m_credits[14].Y = 35 + 760;

                        m_credits[15].Y = 35 + 820;
                        m_credits[16].Y = 35 + 855;
                        m_credits[17].Y = 35 + 895;
                        m_credits[18].Y = 35 + 935;
                        m_credits[19].Y = 35 + 975;
                        m_credits[20].Y = 35 + 1015;
                        m_credits[21].Y = 35 + 1055;


                        m_credits[22].Y = 35 + 1095;
                        m_credits[23].Y = 35 + 1155;

                        m_credits[24].Y = 35 + 1195;
                        m_credits[25].Y = 35 + 1235;



                        // Pushes the whole roll down 620 so that the first line starts at 660 and
                        // drifts up into view.
                        for (int i = 0; i < m_credits.Length; ++i)
                        {
                            m_credits[i].Y += 620;
                        }

                        for (int i = 0; i < m_ats.Length; ++i)
                        {
                            m_ats[i].Y += 620;
                        }

                        break;
                    case OptionsScreens.Stats:
                        m_stats_scroll_speed = -1;
                        m_menu_name.SetValue("STATS");
                        m_stats_screen.Enabled = true;

                        m_options_credits.Enabled = false;
                        m_options_stats.Enabled = false;
                        m_options_back.Enabled = true;
                        m_menu_button.Enabled = false;
                        if (m_stats == null)
                        {
                            // Fetched once, and repositioned below on every visit.
                            m_stats = m_stats_screen.GetAllText();
                        }

                        // Two columns: entries 0 to 4 and 5 to 9 share five rows 65 pixels apart,
                        // and entries 10 to 20 and 21 to 31 share eleven rows.
                        m_stats[0].Y = 20 + 88;
                        m_stats[1].Y = 20 + 153;
                        m_stats[2].Y = 20 + 218;
                        m_stats[3].Y = 20 + 283;
                        m_stats[4].Y = 20 + 348;

                        m_stats[5].Y = 20 + 88;
                        m_stats[6].Y = 20 + 153;
                        m_stats[7].Y = 20 + 218;
                        m_stats[8].Y = 20 + 283;
                        m_stats[9].Y = 20 + 348;


                        m_stats[10].Y = 20 + 538;
                        m_stats[11].Y = 20 + 603;
                        m_stats[12].Y = 20 + 668;
                        m_stats[13].Y = 20 + 733;
                        m_stats[14].Y = 20 + 798;
                        m_stats[15].Y = 20 + 863;
                        m_stats[16].Y = 20 + 928;
                        m_stats[17].Y = 20 + 993;
                        m_stats[18].Y = 20 + 1058;
                        m_stats[19].Y = 20 + 1123;
                        m_stats[20].Y = 20 + 1188;

                        m_stats[21].Y = 20 + 538;
                        m_stats[22].Y = 20 + 603;
                        m_stats[23].Y = 20 + 668;
                        m_stats[24].Y = 20 + 733;
                        m_stats[25].Y = 20 + 798;
                        m_stats[26].Y = 20 + 863;
                        m_stats[27].Y = 20 + 928;
                        m_stats[28].Y = 20 + 993;
                        m_stats[29].Y = 20 + 1058;
                        m_stats[30].Y = 20 + 1123;
                        m_stats[31].Y = 20 + 1188;

                        // Totals use "000,000", while medals and masks use "00", so 7 shows as
                        // "07".
                        m_stats_screen.GetText("txt_Coins").SetValue(SaveLoadHelper.TotalCoins.ToString("000,000"));
                        m_stats_screen.GetText("txt_Souls").SetValue(SaveLoadHelper.TotalSouls.ToString("000,000"));
                        m_stats_screen.GetText("txt_Retries").SetValue(SaveLoadHelper.TotalRetries.ToString("000,000"));
                        m_stats_screen.GetText("txt_Medals").SetValue(SaveLoadHelper.TotalMedals.ToString("00"));
                        m_stats_screen.GetText("txt_Masks").SetValue(SaveLoadHelper.TotalMasks.ToString("00"));

                        // Per-stat counters use "0,000", so 42 shows as "0,042".
                        m_stats_screen.GetText("txt_MilesTravelled").SetValue(SaveLoadHelper.Stats.MilesTravelled.ToString("000,000"));
                        m_stats_screen.GetText("txt_RageQuitter").SetValue(SaveLoadHelper.Stats.RageQuits.ToString("0,000"));
                        m_stats_screen.GetText("txt_HelpingHand").SetValue(SaveLoadHelper.Stats.LevelsBeatWithPowerups.ToString("0,000"));
                        m_stats_screen.GetText("txt_WasteNot").SetValue(SaveLoadHelper.Stats.PowerupsWasted.ToString("0,000"));
                        m_stats_screen.GetText("txt_WantNot").SetValue(SaveLoadHelper.Stats.PowerupsLost.ToString("0,000"));
                        m_stats_screen.GetText("txt_HeadsUp").SetValue(SaveLoadHelper.Stats.DangerDeaths.ToString("0,000"));
                        m_stats_screen.GetText("txt_LongestStreak").SetValue(SaveLoadHelper.Stats.LongestStreak.ToString("0,000"));
                        m_stats_screen.GetText("txt_Headhunter").SetValue(SaveLoadHelper.Stats.ZombieHeads.ToString("0,000"));
                        m_stats_screen.GetText("txt_ExtraCrispy").SetValue(SaveLoadHelper.Stats.TimesBurnt.ToString("0,000"));
                        m_stats_screen.GetText("txt_DemolitionMan").SetValue(SaveLoadHelper.Stats.BricksBroken.ToString("0,000"));
                        m_stats_screen.GetText("txt_WorldsSaved").SetValue(SaveLoadHelper.Stats.WorldsSaved.ToString("0,000"));

                        // After this shift the first row sits at 628, already past the 620 limit
                        // in GetInput, so at first the list cannot be pulled further down.
                        for (int i = 0; i < m_stats.Length; ++i)
                        {
                            m_stats[i].Y += 520;
                        }

                        break;
                }
            }

            protected void UnsetScreen()
            {
                // Disables the current screen's GUIs or objects, which assumes that screen's
                // content is bound.
                switch (m_current_screen)
                {
                    case Screen.Evnedor:
                        m_dino.Enabled = false;
                        m_logo.Enabled = false;
                        break;
                    case Screen.Title:
                        m_title_screen.Enabled = false;
                        m_title_go_button.Release();
                        m_title_classic_button.Release();
                        m_title_options_button.Release();
                        break;
                    case Screen.LevelSelect:
                        // The volume is put back to 1 before stopping, so the next song does not
                        // start at a faded level.
                        MediaPlayer.Volume = 1.0f;
                        MediaPlayer.Stop();
                        m_level_select_screen.Enabled = false;
                        m_menu_button.Release();
                        m_level_select_shop_button.Release();
                        break;
                    case Screen.Options:
                        m_options_screen.Enabled = false;
                        m_credits_screen.Enabled = false;
                        m_stats_screen.Enabled = false;
                        m_options_frame.Enabled = false;
                        break;
                }
            }

            public override void Dispose()
            {
                // Runs the screen teardown, then the content, then the splash objects, alarm and
                // branding sheet, before the base state disposes.
                UnsetScreen();
                UnloadGameContent();

                ObjectManager.Remove(m_dino);
                ObjectManager.Remove(m_logo);
                Alarms.Remove("Screen_Alarm");
                SpriteManager.UnloadSheet("Branding", "Menus/Evnedor");

                //Because I am inheriting from state, this will do the disposing of things after I removed
                //all of the temporary stuff added in this state.
                base.Dispose();
            }
        #endregion

        #region Misc

            /// <summary>
            /// ChangeScreen calls this each time level select is entered. It rebinds the shared
            /// fields to the level select GUI, starts the intro animation and draws the given
            /// world.
            /// </summary>
            private void InitialiseLevelSelect(int WorldNumber, string Message)
            {
                //Level select GUI
                m_menu_button = m_level_select_screen.GetButton("btn_Menu");
                m_level_select_shop_button = m_level_select_screen.GetButton("btn_Shop");

                m_spr_locked = SpriteManager.Get("spr_levelselectbutton_locked");
                m_spr_not_locked = SpriteManager.Get("spr_levelselectbutton_available");
                m_spr_medal = SpriteManager.Get("spr_Small_Medal");
                m_spr_no_medal = SpriteManager.Get("spr_LevelSelect_NoMedal");

                m_level_select_coins_text = m_level_select_screen.GetText("txt_Coins");
                m_level_select_souls_text = m_level_select_screen.GetText("txt_Souls");
                m_level_select_coins = m_level_select_screen.GetElement("ico_Coin");
                m_level_select_souls = m_level_select_screen.GetElement("ico_Soul");
                m_level_select_coins.CurrentAnimation.Stop();
                m_level_select_souls.CurrentAnimation.Stop();
                m_level_select_background = m_level_select_screen.GetElement("ico_World_Background_0");
                m_menu_name = m_level_select_screen.GetText("txt_World_Name");
                m_menu_top_shutter = m_level_select_screen.GetElement("ico_Shutter_Top");

                m_menu_bottom_block = m_level_select_screen.GetElement("ico_Block_Bottom");
                m_menu_top_block = m_level_select_screen.GetElement("ico_Block_Top");


                m_menu_bottom_shutter = m_level_select_screen.GetElement("ico_Shutter_Bottom");

                m_menu_left_frame = m_level_select_screen.GetElement("ico_Frame_Left");
                m_menu_right_frame = m_level_select_screen.GetElement("ico_Frame_Right");

                //level select arrows.
                m_level_select_arrows[0] = m_level_select_screen.GetButton("btn_Back");
                m_level_select_arrows[1] = m_level_select_screen.GetButton("btn_Next");


                for (int i = 0; i < m_level_select_buttons.Length; i++)
                {
                    // The per-level elements are found by name with the index appended, from btn_0
                    // to btn_7.
                    m_level_select_buttons[i] = m_level_select_screen.GetButton(string.Format("btn_{0}", i));

                    m_level_select_medals[i] = m_level_select_screen.GetElement(string.Format("ico_Level_Status_{0}", i));

                    m_level_select_score_frames[i] = m_level_select_screen.GetElement(string.Format("ico_points_frame_{0}", i));

                    //text elements.
                    m_level_select_labels[i] = m_level_select_screen.GetText(string.Format("txt_{0}", i));
                    m_level_select_scores[i] = m_level_select_screen.GetText(string.Format("txt_score_{0}", i));
                }

                m_level_select_boss = m_level_select_screen.GetButton("btn_Boss");
                m_level_select_boss_text = m_level_select_screen.GetText("txt_Boss");

                m_level_select_boss_status = m_level_select_screen.GetElement("ico_Boss_Status");

                // Frames off-screen and shutters shut: the same intro as the options screen.
                m_menu_transition = 2;

                m_world_transition = 2;
                m_current_transition_wait = 0;

                if (m_menu_top_shutter != null)
                {
                    m_menu_top_shutter.Y = 247f;
                    m_menu_bottom_shutter.Y = 303f;

                    m_menu_left_frame.X = -391;
                    m_menu_right_frame.X = 960;

                    m_menu_name.Enabled = false;


                    m_level_select_coins.CurrentAnimation.Visible = false;
                    m_level_select_souls.CurrentAnimation.Visible = false;
                    m_level_select_coins_text.Enabled = false;
                    m_level_select_souls_text.Enabled = false;
                }

                m_level_select_screen.Enabled = true;

                // For "Boss Alert" the world is advanced and saved, and the phase is set to 1
                // instead of 2. The shutters are already shut, so once the frames finish sliding,
                // phase 1 ends on the next frame and the new world is drawn again.
                if (Message == "Boss Alert")
                {
                    m_world_transition = 1;
                    SaveLoadHelper.CurrentWorld++;
                    WorldNumber = SaveLoadHelper.CurrentWorld;
                    SaveLoadHelper.SaveGameData();
                }

                // World 3 uses the Boss layout.
                if (WorldNumber == 3)
                {
                    m_current_level_select = LevelSelectType.Boss;
                }
                else
                {
                    m_current_level_select = LevelSelectType.Levels;
                }
                // ResetButtonsPos runs before the world and icon updates so that locked levels end
                // up hidden.
                ResetButtonsPos(0);
                SetLevelSelectWorld(WorldNumber);
                SetLevelSelectIcons(WorldNumber);
            }

            /// <summary>
            /// Reactivates the level buttons, restores the background, and shows either the eight
            /// level slots or the boss elements, according to m_current_level_select.
            /// SetLevelSelectIcons then hides the locked slots.
            /// </summary>
            protected void ResetButtonsPos(int Direction)
            {

                //GUIs
                for (int i = 0; i < m_level_select_buttons.Length; i++)
                {
                    m_level_select_buttons[i].IsActive = true;
                }

                //Backgrounds, medals, boss stuff.
                m_level_select_background.CurrentAnimation.SetAlpha(255);
                m_level_select_background.X = 20f;

                if (m_current_level_select == LevelSelectType.Levels)
                {
                    for (int i = 0; i < m_level_select_buttons.Length; i++)
                    {
                        m_level_select_buttons[i].Enabled = true;
                        m_level_select_medals[i].Enabled = true;
                        m_level_select_score_frames[i].Enabled = true;
                        m_level_select_labels[i].Enabled = true;
                        m_level_select_scores[i].Enabled = true;
                    }

                    m_level_select_boss.Enabled = false;
                    m_level_select_boss_text.Enabled = false;
                    m_level_select_boss_status.Enabled = false;
                }

                else
                {
                    for (int i = 0; i < m_level_select_buttons.Length; i++)
                    {
                        m_level_select_buttons[i].Enabled = false;
                        m_level_select_medals[i].Enabled = false;
                        m_level_select_score_frames[i].Enabled = false;
                        m_level_select_labels[i].Enabled = false;
                        m_level_select_scores[i].Enabled = false;
                    }

                    m_level_select_boss.Enabled = true;
                    m_level_select_boss_text.Enabled = true;
                    m_level_select_boss_status.Enabled = true;
                }

            }

            /// <summary>
            /// Sets IsActive on every level button, both arrows, and the menu and shop buttons
            /// together.
            /// </summary>
            protected void ToggleLevelSelectButtons(bool Active)
            {
                for (int i = 0; i < m_level_select_buttons.Length; i++)
                {
                    m_level_select_buttons[i].IsActive = Active;
                }

                for (int i = 0; i < m_level_select_arrows.Length; i++)
                {
                    m_level_select_arrows[i].IsActive = Active;
                }

                m_menu_button.IsActive = Active;
                m_level_select_shop_button.IsActive = Active;
            }

            protected void LoadControls(string Type)
            {
                // Any Type other than "Classic" uses the default mapping file.
                string Source = "Content/ouya_input.inp";

                if (Type == "Classic")
                {
                    Source = "Content/classic_input.inp";
                }

                System.Xml.Linq.XDocument inputDoc = null;
                // The XML mapping is read through TitleContainer, and the using block disposes the
                // stream.
                using (System.IO.Stream stream = TitleContainer.OpenStream(Source))
                {
                    inputDoc = System.Xml.Linq.XDocument.Load(stream);
                    stream.Close();
                }

                // The input list is replaced by a single player-one device with these mappings.
                // The options scroll code reads GameRef.Inputs[0] from it.
                InputDevice Device = new InputDevice(PlayerIndex.One);
                Device.ApplyControlMappings(inputDoc);
                GameRef.Inputs.Clear();
                GameRef.Inputs.Add(Device);
            }
        #endregion
    }
}
