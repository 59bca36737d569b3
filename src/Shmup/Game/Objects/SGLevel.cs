/*
 * Runs one side-scrolling shooter level: it builds actors from level-data type strings, scrolls
 * the active camera each frame, plays the intro "Ready"/"Go" animation, keeps the player inside
 * the view and kills a player left behind, and drives the pause, death and results screens.
 * Initialise must run before Step or GetInput, because it fetches the GUI elements, buttons,
 * sounds and camera settings those methods use. Play ends when SnapPlayer sees the player pass the
 * level width and calls FinishLevel, which banks the run into SaveLoadHelper and sets the Done
 * state; Step then counts up the results one stage at a time. GetInput reads whichever screen's
 * buttons are current and sets CompleteAction, or saves and loads a menu or shop state. Coins,
 * souls, bonus and score come from the shared ScoreKeeper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Engine.Physics;
using Engine.Lists;
using Engine.Objects;
using Engine.Graphics;
using Shmup.Game.Actors;
using Shmup.Game.Actors.Enemies;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using Engine.Input;

namespace Shmup.Game.Objects
{
    public class SGLevel : Engine.Objects.Level
    {
        /// <summary>
        /// Starts as Wait in Initialise and changes only when the Next or Retry button is pressed;
        /// it is exposed through CompleteAction.
        /// </summary>
        protected SGLevel.LevelCompletionAction m_complete_action;

        /// <summary>
        /// Paired with the base class's m_level_id as the key for medals, best scores and unlocks
        /// in SaveLoadHelper; set through WorldID.
        /// </summary>
        protected short m_world_index;
        protected Player m_player;
        protected Vector2 m_last_cam_offset;
        /// <summary>
        /// Frames the player has been dead; Step opens the death menu or the m_pspj sequence when
        /// this passes 20, and only Initialise resets it.
        /// </summary>
        protected int m_death_shakes;

        /// <summary>
        /// InPlay while playing, Paused while the pause screen is open, Done once FinishLevel has
        /// run; Step's switch and GetInput's retry and menu handling branch on it.
        /// </summary>
        protected SGLevel.LevelState m_state;

        protected string m_level_data;

        /// <summary>
        /// The four GUI screens are looked up by name in Initialise; Unload clears
        /// m_level_intro_ref, which is why Step checks it for null.
        /// </summary>
        protected GUI m_level_intro_ref;
        protected GUI m_level_end_ref;
        protected GUI m_level_pause_ref;
        protected GUI m_options_ref;

        protected GameObject m_level_medal_ref;
        protected GameObject m_pause_text;

        protected Engine.Graphics.Text m_insult_text;

        protected Engine.Graphics.Text m_level_score_ref;
        protected Engine.Graphics.Text m_level_bonus_ref;
        protected Engine.Graphics.Text m_level_bonus_1_ref;
        protected Engine.Graphics.Text m_level_bonus_2_ref;
        protected Engine.Graphics.Text m_level_coin_ref;
        protected Engine.Graphics.Text m_level_souls_ref;

        /// <summary>
        /// m_level_retry, m_level_menu and m_level_pause are re-pointed between the results screen,
        /// the pause or death screen and the HUD by FinishLevel, TogglePause and ToggleDeathMenu,
        /// so GetInput always reads the buttons of the screen shown last.
        /// </summary>
        protected GUI.Button m_level_shop;
        protected GUI.Button m_level_retry;
        protected GUI.Button m_level_back;
        protected GUI.Button m_level_next;
        protected GUI.Button m_level_menu;
        protected GUI.Button m_level_pause;
        
        /// <summary>
        /// The bonus a medal adds in FinishLevel; the no-powerup bonus adds the same 5000.
        /// </summary>
        protected static int sm_medal_score = 5000;
        /// <summary>
        /// Custom .NET formats: "0,000,000" pads a score to seven digits with group separators from
        /// the current culture, so 12345 shows as 0,012,345; "00,000" turns 5000 into 05,000; "00"
        /// turns 7 into 07.
        /// </summary>
        protected static string sm_score_format = "0,000,000";
        protected static string sm_bonus_format = "00,000";
        protected static string sm_coin_format = "00";

        protected int m_menu_transition;
        protected static int sm_menu_transition_speed = 20;
        
        protected bool m_ending_level;
        /// <summary>
        /// m_new_scroll_speed is chosen each auto-scroll frame in Step and copied into
        /// m_scroll_speed, which is the distance the camera moves that frame.
        /// </summary>
        protected float m_scroll_speed;
        protected float m_new_scroll_speed;

        /// <summary>
        /// Set by FinishLevel when the medal bonus and the no-powerup bonus are granted; the
        /// results tally reads them to show the matching bonus lines.
        /// </summary>
        protected bool m_medal_bonus;
        protected bool m_naked_bonus;

        /// <summary>
        /// Frames the tally pauses before each results stage; static, so it is shared by every
        /// level.
        /// </summary>
        protected static int m_wait_time = 20;
        /// <summary>
        /// The results tally state: m_results_increment is the stage (0 coins, 1 souls, 2 bonus, 3
        /// score, 4 medal), m_results_display is the value counted so far in that stage, and
        /// m_results_wait_time counts down the pause before the stage.
        /// </summary>
        protected int m_results_wait_time;
        protected int m_results_increment;
        protected int m_results_display;

        protected int m_action_delay;
        /// <summary>
        /// Set by the first A press on the results screen; Step then writes the final values at
        /// once instead of counting them up.
        /// </summary>
        protected bool m_skip_score_ticking;

        /// <summary>
        /// Not reset by Initialise, only by the constructor, FinishLevel and the end of the m_pspj
        /// sequence, so it keeps counting across replays; at 100 the m_pspj sequence plays instead
        /// of the normal death menu.
        /// </summary>
        protected int m_deaths;

        /// <summary>
        /// Two sprites played in order on the medal icon: the appear animation, then the looping
        /// medal.
        /// </summary>
        protected Sprite[] m_medal_sequence;
        protected GameObject[] m_bars;
        protected Engine.Graphics.Text m_level_name;
        protected Engine.Graphics.Text m_level_note;
        /// <summary>
        /// X where the level note stops sliding so its right edge sits 10 pixels from the buffer's
        /// right edge.
        /// </summary>
        protected float m_note_edge;
        protected GameObject m_ready_go;
        /// <summary>
        /// False while the "Ready" sprite shrinks, true once it has been swapped for "Go" and grows
        /// and fades out.
        /// </summary>
        protected bool m_go_switch;

        /// <summary>
        /// The Ready and Go sounds play only while this is true; Step clears it when "Go" sounds,
        /// and the Next and Menu buttons set it again.
        /// </summary>
        protected bool m_first_play;
        protected bool m_go_played;

        protected Options m_options;

        protected Tutorial m_tutorial;
        /// <summary>
        /// Initialise sets this to false in both branches, so the tutorial paths in Initialise,
        /// GetInput and Step run only if something else sets it.
        /// </summary>
        protected bool m_play_tutorial;

        protected bool m_boss_fight;

        /// <summary>
        /// True for levels with no fly-in: scrolling runs at base speed from the start and the
        /// player is not killed for falling behind the camera.
        /// </summary>
        protected bool m_no_flyin;

        protected SoundEffect m_score_chime;
        protected SoundEffect m_medal_chime;
        protected SoundEffect m_sfx_ready;
        protected SoundEffect m_sfx_go;

        /// <summary>
        /// Reused to build element names such as ico_Bar_1 without a new string per concatenation.
        /// </summary>
        protected System.Text.StringBuilder m_str_builder;

        /// <summary>
        /// An extra sprite shown after 100 deaths; m_pspj_state counts frames spent at the current
        /// destination and m_pspj_dest is the Y it slides toward.
        /// </summary>
        protected GameObject m_pspj;
        protected int m_pspj_state;
        protected int m_pspj_dest;

        /// <summary>
        /// Creates the player and the m_pspj object once and registers both with ObjectManager;
        /// Unload removes both. m_pspj is drawn in absolute screen space on layer 999 and stays
        /// disabled until Step starts its sequence.
        /// </summary>
        public SGLevel(int NumOfSufaces, int NumOfTriggers, int NumOfActors, int NumOfScenery) : base(NumOfSufaces, NumOfTriggers, NumOfActors, NumOfScenery)
        {
            m_str_builder = new System.Text.StringBuilder();
            
            m_player = new Player();
            ObjectManager.Add(m_player);

            m_medal_sequence = new Sprite[2];
            m_bars = new GameObject[2];

            m_options = new Options();

            m_tutorial = new Tutorial(m_player);

            m_deaths = 0;

            m_pspj = new GameObject("obj_pspj");
            m_pspj.Positioning = GameObject.ObjectPositioning.Absolute;
            m_pspj.Location = new Vector2(480, 720);
            m_pspj.CurrentAnimation.Layer = 999;
            m_pspj.Enabled = false;
            ObjectManager.Add(m_pspj);

            m_first_play = true;
        }

        /// <summary>
        /// Maps a level-data type key to a new actor built from Params; an unknown key returns
        /// null. Some keys differ from their class names ("mortarmer", "biker"), so keys in level
        /// files must match these strings exactly.
        /// </summary>
        public override Actor LoadActor(string Name, string Type, string Params)
        {
            Actor p_actor = null;
                switch(Type)
                {
                    case "zombie":
                        p_actor = new Zombie(Params);
                    	break;
                    case "skull":
                        p_actor = new MiniSkull(Params);
                    	break;
                    case "snake":
                        p_actor = new Snake(Params);
                    	break;
                    case "bat":
                        p_actor = new Bat(Params);
                    	break;
                    case "flames":
                        p_actor = new Flames(Params);
                    	break;
                    case "coin":
                        p_actor = new Coin(Params);
                    	break;
                    case "danger_alert":
                        p_actor = new DangerAlert(Params);
                    	break;
                    case "drone":
                        p_actor = new Drone(Params);
                    	break;
                    case "squid":
                        p_actor = new Squid(Params);
                    	break;
                    case "turret":
                        p_actor = new Turret(Params);
                    	break;
                    case "crab":
                        p_actor = new Crab(Params);
                    	break;
                    case "saw":
                        p_actor = new Saw(Params);
                    	break;
                    case "crusher":
                        p_actor = new Crusher(Params);
                    	break;
                    case "android":
                        p_actor = new Android(Params);
                    	break;
                    case "mortarmer":
                        p_actor = new Mortimer(Params);
                    	break;
                    case "brick":
                        p_actor = new Brick(Params);
                    	break;
                    case "tnt":
                        p_actor = new TNT(Params);
                    	break;
                    case "hanger":
                        p_actor = new Hanger(Params);
                    	break;
                    case "punk":
                        p_actor = new Punk(Params);
                    	break;
                    case "imro":
                        p_actor = new Imro(Params);
                    	break;
                    case "mine":
                        p_actor = new Mine(Params);
                    	break;
                    case "gunner":
                        p_actor = new Gunner(Params);
                    	break;
                    case "chopper":
                        p_actor = new Chopper(Params);
                    	break;
                    case "biker":
                        p_actor = new Bike(Params);
                    	break;
                    case "soulgrinder":
                        p_actor = new SoulGrinder(Params);
                    	break;
                    default:
                        p_actor = null;
                    break;
                }
                
            return p_actor;
        }

        private bool m_auto_scroll;

        /// <summary>
        /// While true, Step moves the camera; once false, Step moves the player right instead and
        /// SnapPlayer stops limiting the player's X.
        /// </summary>
        public bool AutoScroll
        {
            get { return m_auto_scroll; }
            set { m_auto_scroll = value; }
        }

        /// <summary>
        /// Resets every per-run field, looks up the GUI elements, sounds and camera, loads the
        /// level data through base.Initialise, then sets up the intro texts and the player. The
        /// order matters: the GUI lookups come before TogglePause, which reads m_level_pause_ref
        /// and m_options_ref, and Name and Note are read only after base.Initialise.
        /// </summary>
        public override void Initialise(string LevelDataUri)
        {
            m_level_data = LevelDataUri;
            m_auto_scroll = true;
            
            m_state = SGLevel.LevelState.InPlay;

            
            // Fast run-up speed for the start of the fly-in; Step recomputes the speed every
            // auto-scroll frame.
            m_scroll_speed = VariableSettings.ScrollSpeed * 10f * Physics.GameSpeed;

            SoundManager.StopAllInstances();

            m_ending_level = false;

            HudManager.Reset(!m_boss_fight);
            
            m_level_intro_ref = GuiManager.Get("gui_LevelIntro");
            m_level_end_ref = GuiManager.Get("gui_LevelEnd");
            m_level_pause_ref = GuiManager.Get("gui_LevelPause");
            m_options_ref = GuiManager.Get("gui_Options");

            m_level_medal_ref = m_level_end_ref.GetElement("ico_Medal");
            m_level_score_ref = m_level_end_ref.GetText("txt_Score");
            m_level_bonus_ref = m_level_end_ref.GetText("txt_Bonus");
            m_level_bonus_1_ref = m_level_end_ref.GetText("txt_Bonus_1");
            m_level_bonus_2_ref = m_level_end_ref.GetText("txt_Bonus_2");
            m_level_coin_ref = m_level_end_ref.GetText("txt_Coins");
            m_level_souls_ref = m_level_end_ref.GetText("txt_Souls");

            m_level_shop = m_level_end_ref.GetButton("btn_Button_Shop");
            m_level_retry = m_level_end_ref.GetButton("btn_Button_Retry");
            m_level_next = m_level_end_ref.GetButton("btn_Button_Next_Level");
            m_level_menu = m_level_end_ref.GetButton("btn_Button_Menu");

            m_options.Initialise(m_options_ref);
            m_options_ref.GuiBackGround.Enabled = false;

            m_ready_go = m_level_intro_ref.GetElement("ico_Ready_Go");
            
            m_level_name = m_level_intro_ref.GetText("txt_Level_Name");
            m_level_note = m_level_intro_ref.GetText("txt_Level_Note");

            // Builds the names ico_Bar_1 and ico_Bar_2 for the two intro bars.
            for(int i = 0; i < 2; i ++)
            {
                m_str_builder.Clear();
                m_str_builder.Append("ico_Bar_");
                m_str_builder.Append(i + 1);
                GameObject bar = m_level_intro_ref.GetElement(m_str_builder.ToString());
                m_bars[i] = bar;
            }

            CameraManager.SetActive("Player");

            m_level_medal_ref.CurrentAnimation.FrameDelay = 4;
            
            m_medal_sequence[0] = SpriteManager.Get("spr_Medal_Appear");
            m_medal_sequence[1] = SpriteManager.Get("spr_Medal");
            // Frame delay 4 is used for the appear animation; Step raises it to 5 once the loop
            // sprite is showing.
            m_level_medal_ref.CurrentAnimation.SetSequence(m_medal_sequence, null);

            m_score_chime = SoundManager.Get("sfx_Score_Chime");

            m_medal_chime = SoundManager.Get("sfx_Medal_Chime");

            m_sfx_ready = SoundManager.Get("sfx_Ready");

            m_sfx_go = SoundManager.Get("sfx_Go");

            for(int i = 0; i < m_bars.Length; i ++)
            {
                // The bars start at alpha 155; once "Go" has grown to full size, Step lowers this
                // by 5 per frame, so the bars fade in 31 frames and the intro screen then closes.
                m_bars[i].CurrentAnimation.SetAlpha(155);
            }

            // The camera starts at X -5500, matching the player's start position given below; the
            // stretch from -5500 to 0 is the fly-in run-up, which Step scrolls at a faster rate.
            CameraManager.m_active.m_min_location.X = -5500;
            CameraManager.m_active.m_min_location.Y = 1;

            CameraManager.m_active.m_location.X = -5500;
            CameraManager.m_active.m_location.Y = 0;

            CameraManager.m_active.m_old_pos = Vector2.Zero;
            CameraManager.m_active.m_delta = Vector2.Zero;

            // The medal stays hidden until the results tally or a skip shows it.
            m_level_medal_ref.CurrentAnimation.Stop();
            m_level_medal_ref.Enabled = false;

            m_last_cam_offset = Vector2.Zero;

            m_death_shakes = 0;

            m_results_increment = 0;
            m_results_display = 0;
            m_results_wait_time = m_wait_time;

            m_action_delay = 0;
            m_skip_score_ticking = false;

            m_complete_action = SGLevel.LevelCompletionAction.Wait;

            ScoreKeeper.Initialise();
            // TogglePause(false) sets InPlay, clears the pause screen and points m_level_pause at
            // the HUD's pause button, which the next lines need. It also doubles the music volume,
            // which is overwritten when Initialise sets the volume below. The HUD is turned off
            // again until the intro bars fade.
            TogglePause(false);
            HudManager.Enabled = false;
            m_level_end_ref.Enabled = false;
            m_level_pause.WasTapped = false;

            m_pspj.CurrentAnimation.SetSprite(SpriteManager.Get("spr_petshoppj"));
            m_pspj.CurrentAnimation.Positioning = Animation.AnimationPositioning.Center;

            // Resets the intro animation to a full-size, opaque "Ready" for a replay.
            m_ready_go.CurrentAnimation.Scale = 1f;
            m_ready_go.CurrentAnimation.SetAlpha(255);
            m_ready_go.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Text_Ready"));
            m_go_switch = false;
            m_level_name.SetAlpha(255);
            m_level_note.SetAlpha(255);
            m_go_played = false;

            m_ready_go.Enabled = true;
            m_level_intro_ref.Enabled = true;

            m_tutorial.Initialise();

            // The boss level has no tutorial, no fly-in and no Ready/Go sprite; it scrolls at base
            // speed from the start and its first play is marked done so no intro sounds play.
            if(LevelDataUri == "Content/Levels/3/4-1.lvl")
            {
                m_boss_fight = true;
                m_play_tutorial = false;
                m_no_flyin = true;
                m_tutorial.Enabled = false;
                m_scroll_speed = VariableSettings.ScrollSpeed * Physics.GameSpeed;
                m_ready_go.Enabled = false;
                m_first_play = false;
            }
            else
            {
                m_boss_fight = false;
                m_play_tutorial = false;
                m_no_flyin = false;
                m_tutorial.Enabled = false;
            }

            MediaPlayer.Volume = 0.75f;
            
            // Loads the level data for this URI.
            base.Initialise(LevelDataUri);

            Microsoft.Xna.Framework.Graphics.SpriteFont sf = FontManager.Get("BitLow");

            m_level_name.Font = sf;
            // Outside the boss level the name reads "LEVEL " followed by Name; on the boss level
            // it is Name alone.
            if(!m_no_flyin)
            {
                m_level_name.SetValue("LEVEL ");
            }
            else
            {
                m_level_name.SetValue("");
            }

            m_level_name.AppendValue(Name);
            // The name starts off-screen at the right edge and the note starts off-screen to the
            // left; Step slides both into place.
            m_level_name.X = Renderer.BufferWidth;

            m_level_note.Font = sf;
            m_level_note.SetValue(Note);
            m_level_note.X = 10 - m_level_note.Width;
            m_note_edge = Renderer.BufferWidth - m_level_note.Width - 10f;

            // Runs again now that m_boss_fight is set for this level; the call near the top still
            // sees the previous run's value.
            HudManager.Reset(!m_boss_fight);

            m_pspj.Enabled = false;

            // Places the player at the camera's starting X.
            m_player.Initialise("-5500, 250");
            m_player.Enabled = true;

            m_player.CanBoost = true;

            // In tutorial mode, foreground layer 0 and background layer 5 are shifted down by the
            // renderer's vertical offset, and boosting is disabled.
            if(m_play_tutorial)
            {
                Vector2 temp = m_foreground.Layers[0].Location;
                temp.Y += Renderer.Offset.Y;
                m_foreground.Layers[0].Location = temp;

                temp = m_background.Layers[5].Location;
                temp.Y += Renderer.Offset.Y;
                m_background.Layers[5].Location = temp;

                m_player.CanBoost = false;
            }

            // Recomputed from the tutorial and boss flags, replacing the values set above, and
            // passed to the player as whether to fly in.
            m_no_flyin = m_play_tutorial || m_boss_fight;

            m_player.SetFlyIn(!m_no_flyin, false);
        }

        /// <summary>
        /// Handles the pause toggle, then lets the tutorial block input while its modal shows.
        /// While the results or pause screen is up, and the m_pspj sprite is hidden, it handles
        /// that screen's buttons and returns without passing input to the player. Otherwise the
        /// device goes to the player.
        /// </summary>
        public void GetInput(InputDevice Device)
        {
            // m_level_pause is the HUD button in play and the pause screen's button while paused,
            // so the same tap field both opens and closes the pause.
            bool was_tapped = m_level_pause.WasTapped;
            if(was_tapped)
            {
                TogglePause(m_state != LevelState.Paused);
            }

            if(m_play_tutorial)
            {
                m_tutorial.GetInput(Device);

                if(m_tutorial.ShowingModal)
                {
                    m_player.KillInput();
                    return;
                }
            }
            
            if(m_level_end_ref.Enabled || m_level_pause_ref.Enabled)
            {
                if(!m_pspj.Enabled)
                {
                    if(Device.WasButtonPressed(Microsoft.Xna.Framework.Input.Buttons.A))
                    {
                        // On the results screen the first A press only skips the tally. Button
                        // taps are cleared and the results buttons locked until A is released, so
                        // the press does not also pick an option.
                        if(!m_skip_score_ticking && !m_done)
                        {
                            m_skip_score_ticking = true;
                            if(m_level_end_ref.Enabled)
                                m_level_end_ref.Enabled = true;
                            m_level_next.WasTapped = false;
                            m_level_shop.WasTapped = false;
                            m_level_retry.WasTapped = false;
                            m_level_menu.WasTapped = false;
                            return;
                        }
                    }

                    // The Back button exists only while options are open; pressing it hides
                    // options and restores the pause screen's buttons.
                    if(m_options_ref.Enabled)
                    {
                        m_options.GetInput();

                        if(m_level_back.WasTapped)
                        {
                            ToggleOptions(false);
                            m_level_back.WasTapped = false;
                        }
                    }

                    // Next counts a flat distance, sets the action that CompleteAction exposes,
                    // and re-arms the intro sounds for the next level.
                    if(m_level_next.WasTapped)
                    {
                        AddMiles(true);
                        m_complete_action = LevelCompletionAction.Next;
                        m_first_play = true;
                        m_level_next.WasTapped = false;
                    }

                    if(m_level_retry.WasTapped)
                    {
                        // Retry adds this run's coins and souls to the saved totals, unless the
                        // level is done: FinishLevel has added them already.
                        AddMiles(false);
                        // Every retry counts, whether from the pause, death or results screen.
                        SaveLoadHelper.TotalRetries ++;
                        if(m_state != SGLevel.LevelState.Done)
                        {
                            SaveLoadHelper.TotalCoins += ScoreKeeper.Coins;
                            SaveLoadHelper.CurrentCoins += ScoreKeeper.Coins;
                            SaveLoadHelper.TotalSouls += ScoreKeeper.Souls;
                            SaveLoadHelper.CurrentSouls += ScoreKeeper.Souls;
                        }
                        m_complete_action = LevelCompletionAction.Replay;
                        TogglePause(false);
                        m_level_retry.WasTapped = false;
                    }

                    // A menu exit before the level is done counts as a rage quit, and also as a
                    // wasted powerup if one was active. After beating level id 7, it unlocks the
                    // next world if that world's first level is still locked and adds ",Boss
                    // Alert", so the menu gets "LevelSelect,Boss Alert".
                    if(m_level_menu.WasTapped)
                    {
                        AddMiles(false);
                        m_first_play = true;
                        string params_string = "LevelSelect";
                        m_level_menu.WasTapped = false;
                        if(m_state != SGLevel.LevelState.Done)
                        {
                            SaveLoadHelper.Stats.RageQuits ++;

                            if(SaveLoadHelper.ActivePowerup != 0)
                            {
                                SaveLoadHelper.Stats.PowerupsWasted ++;
                            }
                        }
                        else
                        {
                            if(m_level_id == 7)
                            {
                                if(!SaveLoadHelper.IsLevelUnlocked(m_world_index + 1, 0))
                                {
                                    SaveLoadHelper.UnlockNextWorld(m_world_index);
                                }
                                params_string += ",Boss Alert";
                            }
                        }

                        // The powerup is cleared and the data saved before the menu state replaces
                        // this level.
                        SaveLoadHelper.ActivePowerup = 0;
                        SaveLoadHelper.SaveGameData();
                        StateManager.LoadNew(new Shmup.Game.States.Menus("Menus"), params_string);
                    }

                    if(m_level_shop.WasTapped)
                    {
                        // Saves game data, then loads the Shop state with "LevelSelect" as its
                        // parameter.
                        SaveLoadHelper.SaveGameData();
                        StateManager.LoadNew(new Shmup.Game.States.Shop("Shop"), "LevelSelect");
                    }

                    // While a menu screen is up, the player gets no input this frame.
                    return;
                }
            }

            m_player.GetInput(Device);
        }

        /// <summary>
        /// The end_level trigger starts the exit: the player flies out, and m_ending_level makes
        /// Step follow the player's X speed and stop the fall-behind death and the rightward push.
        /// </summary>
        public override void HandleEvent(Trigger.Event p_event)
        {
            switch(p_event.Type)
            {
                case "end_level":
                    m_player.SetFlyIn(true, true);
                    m_ending_level = true;
                    break;
            }
            base.HandleEvent(p_event);
        }

        /// <summary>
        /// Per frame: scrolls the camera or pushes the player, runs the intro animation, the
        /// tutorial and the m_pspj sequence, then applies the state logic (clamping and death in
        /// play, the results tally when done), and finally calls base.Step.
        /// </summary>
        public override void Step(GameTime gameTime)
        {
            // The camera's left edge is read before this frame's scroll, so the fall-behind check
            // below uses last frame's position.
            float p_xPos = CameraManager.m_active.m_location.X;
            float p_xPos_edge = CameraManager.m_active.m_location.X + CameraManager.m_active.m_width;
            // Once the camera's right edge reaches the level width, auto-scroll is off for the
            // rest of the run; only Initialise turns it back on.
            if(p_xPos_edge >= Width)
            {
                AutoScroll = false;
            }

            if(AutoScroll)
            {
                // Speed choice, with ScrollSpeed and GameSpeed both 1: past X 0, or in a no-fly-in
                // level, the camera moves 1 per frame and its delta is set too. Between -600 and 0
                // in a fly-in it moves 2.5. While ending, it moves at the player's X speed.
                // Further left it moves 10. From -5500 that takes 490 frames to reach -600, then
                // 240 frames to reach 0. In tutorial mode, when none of the branches applies, the
                // previous speed is kept.
                if((p_xPos > 0 || m_no_flyin) && !m_ending_level)
                {
                    m_new_scroll_speed = VariableSettings.ScrollSpeed * Physics.GameSpeed;
                    CameraManager.m_active.m_delta.X = m_new_scroll_speed;
                }
                else if(p_xPos > -600 && !m_ending_level && !m_no_flyin)
                {
                    m_new_scroll_speed = VariableSettings.ScrollSpeed * 2.5f * Physics.GameSpeed;
                }
                else if(m_ending_level && !m_play_tutorial)
                {
                    m_new_scroll_speed = m_player.Speed.X;
                }
                else if(!m_play_tutorial)
                {
                    m_new_scroll_speed = VariableSettings.ScrollSpeed * 10f * Physics.GameSpeed;
                }

                m_scroll_speed = m_new_scroll_speed;
                
                CameraManager.m_active.m_location.X += m_scroll_speed;
            }
            else
            {
                // With the camera stopped at the level's end, the living player is carried right
                // by the scroll speed each frame until SnapPlayer sees X pass Width.
                if(!m_player.Dead && !m_ending_level)
                {
                    m_player.X += VariableSettings.ScrollSpeed;
                }
            }

            if(m_level_intro_ref != null)
            {
                if(m_level_intro_ref.Enabled)
                {
                    if(!m_go_switch)
                    {
                        if(m_first_play && !m_go_played)
                        {
                            SoundManager.Play(m_sfx_ready);
                            m_go_played = true;
                        }
                        // SmoothStep with a fixed amount of 0.15 moves each text about 6% (0.15² ×
                        // 2.7) of the remaining distance per frame, so they ease to a stop.
                        m_level_name.X = MathHelper.SmoothStep(m_level_name.X, 10, 0.15f);
                        m_level_note.X = MathHelper.SmoothStep(m_level_note.X, m_note_edge, 0.15f);

                        // "Ready" shrinks toward 0.2 by 1.5% of the gap each frame; starting from
                        // 1 it crosses 0.5 after about 65 frames, and the sprite then becomes
                        // "Go".
                        m_ready_go.CurrentAnimation.Scale = MathHelper.Lerp(m_ready_go.CurrentAnimation.Scale, 0.2f, 0.015f);
                        if(m_ready_go.CurrentAnimation.Scale <= 0.5f)
                        {
                            m_ready_go.CurrentAnimation.Scale = 0.1f;
                            m_ready_go.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Text_Go"));
                            m_go_switch = true;
                            if(m_first_play)
                            {
                                SoundManager.Play(m_sfx_go);
                                m_first_play = false;
                            }
                        }
                    }
                    else
                    {
                        // "Go" grows toward 3 by 5% of the gap each frame, fading by 20 alpha per
                        // frame once at scale 0.48 or more; from 0.1 it passes 2.3 in about 28
                        // frames, when it is clamped and hidden.
                        m_ready_go.CurrentAnimation.Scale = MathHelper.Lerp(m_ready_go.CurrentAnimation.Scale, 3f, 0.05f);
                        if(m_ready_go.CurrentAnimation.Scale >= 0.48f)
                        {
                            byte a = m_ready_go.CurrentAnimation.Tint.A;
                            a = (byte)Math.Max(a - 20, 0);
                            m_ready_go.CurrentAnimation.SetAlpha(a);
                        }

                        if(m_ready_go.CurrentAnimation.Scale >= 2.3f)
                        {
                            m_ready_go.CurrentAnimation.Scale = 2.3f;
                            m_ready_go.Enabled = false;
                            // After that, the bars, name and note lose 5 alpha per frame; when the
                            // value would reach 0 or less (31 frames from 155), alpha is set to 0,
                            // the HUD is shown and the intro screen closes.
                            int bar_alpha = m_bars[0].CurrentAnimation.Tint.A - 5;
                            byte bar_alpha_use = 0;
                            if(bar_alpha > 0)
                            {
                                bar_alpha_use = (byte)bar_alpha;
                            }
                            else
                            {
                                HudManager.Enabled = true;
                                m_level_intro_ref.Enabled = false;
                            }

                            for(int i = 0; i < m_bars.Length; i ++)
                            {
                                m_bars[i].CurrentAnimation.SetAlpha(bar_alpha_use);
                            }
                            m_level_name.SetAlpha(bar_alpha_use);
                            m_level_note.SetAlpha(bar_alpha_use);
                        }
                    }
                }
            }

            if(m_play_tutorial)
            {
                m_tutorial.Step();

                // When the tutorial finishes, the level ends at the fast scroll speed, and once
                // the player is 1500 behind the camera's left edge the first real level is loaded
                // by calling Initialise again.
                if(m_tutorial.Done)
                {
                    m_ending_level = true;
                    m_new_scroll_speed = VariableSettings.ScrollSpeed * 10f * Physics.GameSpeed;

                    if(m_player.X < CameraManager.m_active.m_location.X - 1500)
                    {
                        Initialise("Content/Levels/0/1-1.lvl");
                    }
                }
            }

            if(m_pspj.Enabled)
            {
                // m_pspj slides toward its destination by 1.2% of the gap per frame. Each frame it
                // is within 2 pixels, m_pspj_state goes up by one, so it rests at 460 plus the
                // offset for 129 frames. At 130 it heads for 830 plus the offset; on arriving
                // there (131) it hides, clears m_deaths and opens the death menu with no insult.
                m_pspj.Y = MathHelper.Lerp(m_pspj.Y, m_pspj_dest, 0.012f);
                
                if(System.Math.Abs(m_pspj.Y - m_pspj_dest) < 2)
                {
                    m_pspj_state ++;
                    switch(m_pspj_state)
                    {
                        case 130:
                        m_pspj_dest = (int)(830 + Renderer.Offset.Y);
                        break;

                        case 131:
                        m_pspj.Enabled = false;
                        m_deaths = 0;
                        ToggleDeathMenu(true, "");
                        break;

                        default:
                        break;
                    }
                }
            }

            switch(m_state)
            {
                case SGLevel.LevelState.InPlay:
                    if(m_player.Enabled)
                    {
                        // Limits the player to the view and ends the level when the player passes
                        // the level width.
                        SnapPlayer();
                    }

                    if(m_player.Dead)
                    {
                        AutoScroll = false;
                        // Post-increment compares the old value, so the menu opens on the 21st
                        // dead frame; the counter keeps rising afterward, so this runs once per
                        // death until Initialise resets it.
                        if(m_death_shakes ++ == 20)
                        {
                            m_deaths ++;
                        
                            if(m_deaths >= 100)
                            {
                                m_pspj.Enabled = true;
                                m_pspj.X = 480;
                                m_pspj.Y = 900 + Renderer.Offset.Y;
                                m_pspj_state = 0;
                                m_pspj_dest = (int)(460 + Renderer.Offset.Y);
                            }
                            else
                            {
                                ToggleDeathMenu(true, Insults.GetInsult(m_player.DeathSource));
                            }
                        }
                    }
                    else
                    {
                        // A living player more than 100 pixels behind the camera's left edge,
                        // after the fly-in and only in levels that have one, is killed with the
                        // death source "Surface".
                        if(m_player.X > 0 && m_player.X + 100 < p_xPos && !m_no_flyin)
                        {
                            m_player.DeathSource = "Surface";
                            m_player.Die();
                        }
                    }
                    break;

                case SGLevel.LevelState.Done:
                    // The countdown runs every frame; each stage waits until it reaches 0, and
                    // every stage change resets it to m_wait_time, so stages are 20 frames apart.
                    m_results_wait_time --;

                    if(!m_skip_score_ticking)
                    {
                        switch(m_results_increment)
                        {
                            // Coins count up one per frame with a chime each time, against a fixed
                            // total of 20; once the count passes the real value, it is set to the
                            // exact number and the next stage starts.
                            case 0:
                                if(m_results_wait_time <= 0)
                                {
                                    m_results_display ++;
                                    if(m_results_display <= ScoreKeeper.Coins)
                                    {
                                        SoundManager.Play(m_score_chime);
                                        FormatCoins(m_results_display, 20);
                                    }
                                    else
                                    {
                                        m_results_display = ScoreKeeper.Coins;
                                        m_results_increment ++;
                                        m_results_wait_time = m_wait_time;
                                        FormatCoins(m_results_display, 20);
                                        m_results_display = 0;
                                    }
                                }
                                break;

                            case 1:
                                if(m_results_wait_time <= 0)
                                {
                                    m_results_display ++;
                                    if(m_results_display <= ScoreKeeper.Souls)
                                    {
                                        SoundManager.Play(m_score_chime);
                                        FormatSouls(m_results_display, ScoreKeeper.MaxEnemies);
                                    }
                                    else
                                    {
                                        m_results_display = ScoreKeeper.Souls;
                                        m_results_increment ++;
                                        m_results_wait_time = m_wait_time;
                                        FormatSouls(m_results_display, ScoreKeeper.MaxEnemies);
                                        m_results_display = 0;
                                    }
                                }
                                break;

                            // The no-powerup line shows when this stage starts, and the medal line
                            // once 40% of the bonus has been counted; the medal line sits at 460
                            // below the other line, or at 430 alone. Each frame adds 1 + bonus/50,
                            // so a 10,000 bonus rises in steps of 201 and takes about 50 frames.
                            case 2:
                                if(m_results_wait_time <= 0)
                                {
                                    int bonus = ScoreKeeper.Bonus;
                                    
                                    if(m_naked_bonus)
                                    {
                                        m_level_bonus_1_ref.Enabled = true;
                                        m_level_bonus_1_ref.Y = 430;
                                    }

                                    if(m_medal_bonus && (m_results_display > bonus * 0.4f))
                                    {
                                        m_level_bonus_2_ref.Enabled = true;
                                        if(!m_naked_bonus)
                                        {
                                            m_level_bonus_2_ref.Y = 430;
                                        }
                                        else
                                        {
                                            m_level_bonus_2_ref.Y = 460;
                                        }
                                    }

                                    
                                    m_results_display ++;
                                    if(m_results_display <= bonus)
                                    {
                                        SoundManager.Play(m_score_chime);
                                        m_results_display += (bonus / 50);
                                        FormatBonus(m_results_display);
                                    }
                                    else
                                    {
                                        m_results_display = bonus;
                                        m_results_increment ++;
                                        m_results_wait_time = m_wait_time;
                                        FormatBonus(m_results_display);
                                        m_results_display = 0;
                                    }
                                }
                                break;
                            
                            case 3:
                                if(m_results_wait_time <= 0)
                                {
                                    // The score was already raised by the bonus in FinishLevel.
                                    // Each frame adds 1 + score/50, so 250,000 counts up in steps
                                    // of 5,001 and a score below 50 still finishes.
                                    int scr = ScoreKeeper.Score;
                                    m_results_display ++;
                                    if(m_results_display <= scr)
                                    {
                                        SoundManager.Play(m_score_chime);
                                        m_results_display += (scr / 50);
                                        FormatScore(m_results_display);
                                    }
                                    else
                                    {
                                        m_results_display = scr;
                                        m_results_increment ++;
                                        m_results_wait_time = m_wait_time;
                                        FormatScore(m_results_display);
                                        m_results_display = 0;
                                    }
                                }
                                break;

                            // Writes the exact final values and shows the medal with its chime if
                            // earned. The stage stays at 4, so this repeats every frame, but the
                            // medal is enabled only while hidden, and m_done is set.
                            case 4:
                                if(m_results_wait_time <= 0)
                                {
                                    FormatSouls(ScoreKeeper.Souls, ScoreKeeper.MaxEnemies);
                                    FormatCoins(ScoreKeeper.Coins, 20);
                                    FormatScore(ScoreKeeper.Score);

                                    if(!m_level_medal_ref.Enabled)
                                    {
                                        m_level_medal_ref.Enabled = HasEarnedMedal();
                                        if(m_level_medal_ref.Enabled)
                                        {
                                            m_level_medal_ref.CurrentAnimation.Play();
                                            SoundManager.Play(m_medal_chime);
                                        }
                                    }

                                    m_done = true;
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Skipped tally: all final values and both bonus lines are shown at once.
                        FormatSouls(ScoreKeeper.Souls, ScoreKeeper.MaxEnemies);
                        FormatCoins(ScoreKeeper.Coins, 20);
                        FormatScore(ScoreKeeper.Score);
                        FormatBonus(ScoreKeeper.Bonus);
                        if(m_naked_bonus)
                        {
                            m_level_bonus_1_ref.Enabled = true;
                            m_level_bonus_1_ref.Y = 430;
                        }

                        if(m_medal_bonus)
                        {
                            m_level_bonus_2_ref.Enabled = true;
                            if(!m_naked_bonus)
                            {
                                m_level_bonus_2_ref.Y = 430;
                            }
                            else
                            {
                                m_level_bonus_2_ref.Y = 460;
                            }
                        }

                        // The medal appears straight on its loop sprite, without the appear
                        // animation. The m_done check keeps this from running if the tally had
                        // already reached its end.
                        if(!m_level_medal_ref.Enabled && !m_done)
                        {
                            m_level_medal_ref.Enabled = HasEarnedMedal();
                            m_level_medal_ref.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Medal"));
                            m_level_medal_ref.CurrentAnimation.Play();
                            m_level_medal_ref.CurrentAnimation.FrameDelay = 5;

                            if(m_level_medal_ref.Enabled)
                            {
                                SoundManager.Play(m_medal_chime);
                            }

                            m_done = true;
                        }
                    }
                    break;
            }

            // The appear sequence runs at frame delay 4; once the icon is on spr_Medal and at its
            // last frame, the delay is set to 5.
            if(m_level_medal_ref.Enabled)
            {
                if(m_level_medal_ref.CurrentAnimation.CurrentFrame == m_level_medal_ref.CurrentAnimation.FrameCount - 1)
                {
                    if(m_level_medal_ref.CurrentAnimation.Sprite.Name == "spr_Medal")
                    {
                        m_level_medal_ref.CurrentAnimation.FrameDelay = 5;
                    }
                }
            }

            base.Step(gameTime);
        }

        /// <summary>
        /// Runs each in-play frame while the player is enabled. The player's bottom is kept at or
        /// above 600 (a box 50 tall gives a Y of at most 550), and the top stays no more than 87
        /// above the camera's Y. While auto-scrolling, X is held at least 200 pixels left of the
        /// view's right edge. FinishLevel disables the player, so it runs once.
        /// </summary>
        private void SnapPlayer()
        {
            float p_yPos = CameraManager.m_active.m_location.Y;
            
            if(m_player.Y + m_player.BoundingBox.Height > 600)
            {
                m_player.Y = 600 - m_player.BoundingBox.Height; 
            }

            if(m_player.Y < p_yPos - 87)
            {
                m_player.Y = p_yPos - 87;
            }

            if(m_auto_scroll)
            {
                float p_xPos = CameraManager.m_active.m_location.X + CameraManager.m_active.m_width - 200;
            
                if(m_player.X > p_xPos)
                {
                    m_player.X = p_xPos;
                }
            }

            if(m_player.X > Width)
            {
                FinishLevel();
            }
        }

        /// <summary>
        /// Clears the camera subject and intro reference, resets the enemy count, and disposes and
        /// unregisters the player and the m_pspj object created in the constructor, before the base
        /// unload.
        /// </summary>
        public override void Unload()
        {
            CameraManager.m_active.m_subject = null;
            m_level_intro_ref = null;

            ScoreKeeper.MaxEnemies = 0;

            m_player.Enabled = false;
            m_player.Dispose();
            ObjectManager.Remove(m_player);

            ObjectManager.Remove(m_pspj);

            base.Unload();
        }

        /// <summary>
        /// Switches to the results screen and banks the run. The medal and no-powerup bonuses (5000
        /// each) go into ScoreKeeper.Bonus, which is then added to the score, so a 2000 play bonus
        /// with both becomes 12000 added to the score. Coins, souls and score go into the saved
        /// totals, the best score and streak are updated, the next level is unlocked, and the data
        /// is saved.
        /// </summary>
        public void FinishLevel()
        {
            HudManager.Enabled = false;

            m_level_end_ref.Enabled = true;

            m_level_bonus_1_ref.Enabled = false;
            m_level_bonus_2_ref.Enabled = false;

            // Pause and death screens re-point these fields to their own buttons, so the results
            // screen's buttons are fetched again here.
            m_level_shop = m_level_end_ref.GetButton("btn_Button_Shop");
            m_level_retry = m_level_end_ref.GetButton("btn_Button_Retry");
            m_level_next = m_level_end_ref.GetButton("btn_Button_Next_Level");
            m_level_menu = m_level_end_ref.GetButton("btn_Button_Menu");

            m_state = LevelState.Done;

            // The result texts start at zero so Step can count them up.
            FormatScore(0);
            FormatBonus(0);
            FormatSouls(0, ScoreKeeper.MaxEnemies);
            FormatCoins(0, 20);

            m_player.Enabled = false;

            m_medal_bonus = false;
            m_naked_bonus = false;

            if(HasEarnedMedal())
            {
                // TotalMedals counts a level's medal once: only when the level did not have it
                // yet, so this check comes before UnlockLevelMedal.
                if(!SaveLoadHelper.DoesLevelHaveMedal(m_world_index, (short)m_level_id))
                {
                    SaveLoadHelper.TotalMedals ++;
                }
                
                SaveLoadHelper.UnlockLevelMedal(m_world_index, (short)m_level_id);
                ScoreKeeper.Bonus += sm_medal_score;
                m_medal_bonus = true;
            }

            if(SaveLoadHelper.ActivePowerup == 0)
            {
                ScoreKeeper.Bonus += 5000;
                m_naked_bonus = true;
            }
            else
            {
                SaveLoadHelper.Stats.LevelsBeatWithPowerups ++;
            }

            ScoreKeeper.Score += ScoreKeeper.Bonus;
            // The powerup is used up by finishing the level, so a later menu exit does not count
            // it as wasted.
            SaveLoadHelper.ActivePowerup = 0;

            SaveLoadHelper.TotalCoins += ScoreKeeper.Coins;
            SaveLoadHelper.CurrentCoins += ScoreKeeper.Coins;
            SaveLoadHelper.TotalSouls += ScoreKeeper.Souls;
            SaveLoadHelper.CurrentSouls += ScoreKeeper.Souls;

            // Saves the score only if it beats the stored best for this world and level.
            if(SaveLoadHelper.GetLevelScore(m_world_index, m_level_id) < ScoreKeeper.Score)
            {
                SaveLoadHelper.SetLevelScore(m_world_index, m_level_id, ScoreKeeper.Score);
            }

            m_deaths = 0;
            
            SaveLoadHelper.TotalScore += ScoreKeeper.Score;
            SaveLoadHelper.CurrentStreak ++;

            if(SaveLoadHelper.CurrentStreak > SaveLoadHelper.Stats.LongestStreak)
            {
                SaveLoadHelper.Stats.LongestStreak = SaveLoadHelper.CurrentStreak;
            }

            SaveLoadHelper.UnlockNextLevel(m_world_index, (short)m_level_id);
            SaveLoadHelper.SaveGameData();
        }

        /// <summary>
        /// Pausing shows the pause screen with the "Paused" text, points the retry, menu, back and
        /// pause fields at its buttons, halts the engine and halves the music volume. Resuming
        /// hides it, points m_level_pause back at the HUD's button and doubles the volume, so
        /// alternating calls restore it (0.75 to 0.375 and back).
        /// </summary>
        public void TogglePause(bool Paused)
        {
            if(Paused)
            {
                m_state = LevelState.Paused;
                HudManager.Enabled = false;
                m_level_pause_ref.Enabled = true;
                m_options_ref.Enabled = false;
                m_pause_text = m_level_pause_ref.GetElement("ico_Action");
                m_insult_text = m_level_pause_ref.GetText("txt_Insult");
                m_level_retry = m_level_pause_ref.GetButton("btn_Retry");
                m_level_menu = m_level_pause_ref.GetButton("btn_Menu");
                m_level_back = m_level_pause_ref.GetButton("btn_Back");
                m_level_back.Enabled = false;
                m_level_pause = m_level_pause_ref.GetButton("btn_Pause");
                m_level_pause.Enabled = true;

                m_pause_text.Enabled = true;
                m_pause_text.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Text_Paused"));
                m_pause_text.Y = 230;

                m_insult_text.Enabled = false;

                // Engine.Core.Pause is set only here; the death menu reuses this screen without
                // setting it.
                Engine.Core.Pause = true;
                MediaPlayer.Volume /= 2;

                m_level_pause.WasTapped = false;
            }
            else
            {
                m_state = LevelState.InPlay;
                HudManager.Enabled = true;
                m_level_pause_ref.Enabled = false;
                m_options_ref.Enabled = false;
                m_level_pause = HudManager.Gui.GetButton("btn_Pause");
                m_level_pause.Enabled = true;

                Engine.Core.Pause = false;
                MediaPlayer.Volume *= 2;

                m_level_pause.WasTapped = false;
            }
        }

        /// <summary>
        /// Reuses the pause screen as a game-over screen: "Game Over" text lower at Y 320, the
        /// insult text shown, and the pause button disabled so a tap cannot dismiss it. m_state and
        /// Engine.Core.Pause are left unchanged. The music is halved on show and doubled on hide.
        /// </summary>
        public void ToggleDeathMenu(bool Show, string Insult)
        {
            if(Show)
            {
                HudManager.Enabled = false;
                m_level_pause_ref.Enabled = true;
                m_options_ref.Enabled = false;
                
                m_pause_text = m_level_pause_ref.GetElement("ico_Action");
                m_insult_text = m_level_pause_ref.GetText("txt_Insult");
                m_level_retry = m_level_pause_ref.GetButton("btn_Retry");
                m_level_menu = m_level_pause_ref.GetButton("btn_Menu");
                m_level_back = m_level_pause_ref.GetButton("btn_Back");
                m_level_pause = m_level_pause_ref.GetButton("btn_Pause");
                m_level_pause.Enabled = false;
                m_level_back.Enabled = false;

                m_pause_text.Enabled = true;
                m_pause_text.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Text_Game_Over"));
                m_pause_text.Y = 320;

                m_insult_text.SetValue(Insult);
                m_insult_text.Enabled = true;

                m_level_pause.WasTapped = false;
                
                MediaPlayer.Volume /= 2;
            }
            else
            {
                HudManager.Enabled = true;
                m_level_pause_ref.Enabled = true;
                m_options_ref.Enabled = false;
                m_level_pause = HudManager.Gui.GetButton("btn_Pause");
                m_level_pause.Enabled = true;

                m_insult_text.Enabled = false;

                m_level_pause.WasTapped = false;
                MediaPlayer.Volume *= 2;
            }
        }

        /// <summary>
        /// Swaps the pause screen into its options view and back: only Back is active while options
        /// show, and all other controls are active otherwise. It uses the fields set by TogglePause
        /// or ToggleDeathMenu, so one of them must run first.
        /// </summary>
        public void ToggleOptions(bool Options)
        {
            m_options_ref.Enabled = Options;
            m_pause_text.Enabled = !Options;
            m_level_pause.Enabled = !Options;
            m_level_menu.Enabled = !Options;
            m_level_retry.Enabled = !Options;
            m_level_back.Enabled = Options;
        }

        private void FormatScore(int Score)
        {
            m_level_score_ref.SetValue(Score.ToString(sm_score_format));
        }

        private void FormatBonus(int Bonus)
        {
            m_level_bonus_ref.SetValue(Bonus.ToString(sm_bonus_format));
        }

        /// <summary>
        /// Writes "count/max" with two-digit padding, so 7 of 20 shows as 07/20; FormatSouls writes
        /// souls over the level's enemy count the same way.
        /// </summary>
        private void FormatCoins(int Coin, int MaxCoins)
        {
            m_level_coin_ref.SetValue(Coin.ToString(sm_coin_format));
            m_level_coin_ref.AppendValue('/');
            m_level_coin_ref.AppendValue(MaxCoins.ToString(sm_coin_format));
        }

        private void FormatSouls(int Souls, int NumOfEnemies)
        {
            m_level_souls_ref.SetValue(Souls.ToString(sm_coin_format));
            m_level_souls_ref.AppendValue('/');
            m_level_souls_ref.AppendValue(NumOfEnemies.ToString(sm_coin_format));
        }

        /// <summary>
        /// A medal needs all 20 coins and a soul from every enemy the ScoreKeeper counts for the
        /// level.
        /// </summary>
        private bool HasEarnedMedal()
        {
            return ScoreKeeper.Coins == 20 && ScoreKeeper.Souls == ScoreKeeper.MaxEnemies;
        }

        /// <summary>
        /// Read outside this class to act on the player's choice; it stays Wait until the Next or
        /// Retry button sets it.
        /// </summary>
        public LevelCompletionAction CompleteAction
        {
            get
            {
                return m_complete_action;
            }
            set
            {
                m_complete_action = value;
            }
        }

        public short WorldID
        {
            get
            {
                return m_world_index;
            }
            set
            {
                m_world_index = value;
            }
        }

        /// <summary>
        /// Adds travelled distance to the stats: All adds a flat 0.25; otherwise the fraction of
        /// Width reached by the camera's right edge is halved, so an edge at three quarters of
        /// Width adds 0.375. While the camera is still in the fly-in area, this fraction is
        /// negative.
        /// </summary>
        public void AddMiles(bool All)
        {
            float miles_done = 0f;
            if(All)
                miles_done = 0.5f;
            else
            {
                miles_done = (CameraManager.m_active.m_location.X + CameraManager.m_active.m_width) / Width;
            }

            miles_done /= 2f;

            SaveLoadHelper.Stats.MilesTravelled += miles_done;
        }

        public enum LevelCompletionAction
        {
            Wait,
            Back,
            Replay,
            Next,
            Shop
        }

        /// <summary>
        /// Drives Step's switch: InPlay runs clamping and death checks, Done runs the results
        /// tally, and Paused runs neither.
        /// </summary>
        public enum LevelState
        {
            InPlay,
            Done,
            Paused
        }
    }
}
