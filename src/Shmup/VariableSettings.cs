/*
 * Reads game tuning from Content/Settings.ini into static fields and exposes them through static
 * properties. LoadData scans the file line by line. When a line matches a bracketed section
 * header, that case reads a fixed number of following lines in order, each expected as key=value,
 * and stores the values. Lines that match no header are skipped, so comments and unknown sections
 * pass through. Until LoadData runs, every property returns its field's default: zero, false, an
 * empty rectangle, or the first enum member. The object settings, the welcome flag and the debug
 * flags also have setters, so other code can change them after loading.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


//Variable Settings
//Loads ints, bools and floats from a settings file

namespace Shmup
{
    static class VariableSettings
    {
        //------ Public Enums --------
        public enum FireMode
        {
            /// <summary>
            /// The [weapons] section picks these by the digits 0 to 3, in this order.
            /// </summary>
            Solid,
            Burst,
            Scatter,
            Automatic
        }

        public enum HurtReaction
        {
            /// <summary>
            /// Chosen under [hurt_effect]: Fall if its first reaction flag is true, otherwise
            /// Bounce if the next flag is, otherwise None.
            /// </summary>
            None,
            Fall,
            Bounce,
        }

        public enum HurtStyles
        {
            /// <summary>
            /// FlashWhite is picked only when the first [hurt_effect] value is exactly "false"; any
            /// other text gives FlashVisible.
            /// </summary>
            FlashWhite,
            FlashVisible,
        }

        //------ Private Variables -------
        //Post processing
        static HurtStyles m_hurt_style;
        static int m_flash_delay;
        static float m_flash_intensity;

        //Screen settings
        static Rectangle m_resolution; //Resolution to draw on
        /// <summary>
        /// Set together with m_resolution under [resolution]: either the same size or a separate
        /// window size, or -1 by -1 when no option there is true.
        /// </summary>
        static Rectangle m_window; //Window to render resolution on
        static bool m_fullscreen;

        //Player settings
        static float m_player_bob;
        static float m_player_bob_speed;
        static HurtReaction m_player_hurt_reaction;
        static bool m_player_immortal;
        static bool m_player_invulnerable;
        static FireMode m_player_fire_mode;
        static float m_player_shot_spread;

        //Touch Controls
        static int m_slider_x;
        static int m_slider_width;

        //Object Settings
        static float m_vertical_speed;
        static float m_scroll_speed;
        static float m_left_edge;
        static float m_max_acceleration;
        static float m_acceleration_step;
        static float m_deceleration_step;

        //General
        static bool m_show_welcomes;

        //Debug
        static bool m_draw_hitboxes;
        static bool m_draw_boundingboxes;

        //Functions
        //------ Public Functions ------
        public static void LoadData()
        {
            // Properties hold their defaults until this runs; calling it again overwrites the
            // fields in file order.
            loaddatafromfile();
        }

        static void loaddatafromfile()
        {
            // Opened through TitleContainer, so the path is relative to the title's storage
            // location.
            string filename = "Content/Settings.ini";
            Stream settings_file = TitleContainer.OpenStream(filename);
            StreamReader stream = new StreamReader(settings_file);

            while (!stream.EndOfStream) //Load all settings from a settings file
            {
                string Line = stream.ReadLine().Trim(); //Read a line from the file and clean it up
                string[] Split;
                // Only exact header text matches after trimming; a header with a trailing ';'
                // comment or different letter case is skipped like any other unmatched line.
                switch(Line)
                {
                    case "[resolution]":
                        {
                            // This section is a chain of flags read one line at a time. The first
                            // value equal to "true" picks the sizes and stops reading, and the
                            // outer loop then skips any later option lines. For example, false
                            // then true reads two lines and gives a 960x640 resolution in a
                            // 480x320 window.
                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            // Values are compared exactly, so the text after '=' must be lower
                            // case with no spaces. Every value line read in any section must
                            // contain '=', or indexing Split[1] throws.
                            if(Split[1] == "true")
                            {
                                // This is the only option with a 480-high resolution, and it uses
                                // that same size as the window.
                                m_resolution.Width = 960;
                                m_resolution.Height = 480;
                                m_window = m_resolution;
                            }
                            else
                            {
                                Line = clean_string(stream.ReadLine());
                                Split = Line.Split('=');
                                if(Split[1] == "true")
                                {
                                    m_resolution.Width = 960;
                                    m_resolution.Height = 640;

                                    m_window.Width = 480;
                                    m_window.Height = 320;
                                }
                                else
                                {
                                    Line = clean_string(stream.ReadLine());
                                    Split = Line.Split('=');
                                    if(Split[1] == "true")
                                    {
                                        m_resolution.Width = 960;
                                        m_resolution.Height = 640;
                                        m_window = m_resolution;
                                    }
                                    else
                                    {
                                        Line = clean_string(stream.ReadLine());
                                        Split = Line.Split('=');
                                        if(Split[1] == "true")
                                        {
                                            m_resolution.Width = 960;
                                            m_resolution.Height = 640;

                                            m_window.Width = 1136;
                                            m_window.Height = 640;
                                        }
                                        else
                                        {
                                            Line = clean_string(stream.ReadLine());
                                            Split = Line.Split('=');
                                            if(Split[1] == "true")
                                            {
                                                m_resolution.Width = 960;
                                                m_resolution.Height = 640;

                                                m_window.Width = 1024;
                                                m_window.Height = 768;
                                            }
                                            else
                                            {
                                                Line = clean_string(stream.ReadLine());
                                                Split = Line.Split('=');
                                                if(Split[1] == "true")
                                                {
                                                    m_resolution.Width = 960;
                                                    m_resolution.Height = 640;

                                                    m_window.Width = 1980;
                                                    m_window.Height = 1280;
                                                }
                                                else
                                                {
                                                    // With no option true, the resolution stays 960x640
                                                    // and the window gets -1 for both sizes.
                                                    m_resolution.Width = 960;
                                                    m_resolution.Height = 640;

                                                    m_window.Width = -1;
                                                    m_window.Height = -1;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        }

                    case "[bobbing_ammount]":
                        {
                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            // TryParse sets the field to 0 when the text is not a number, rather
                            // than throwing.
                            float.TryParse(Split[1], out m_player_bob);

                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            float.TryParse(Split[1], out m_player_bob_speed);
                            break;
                        }

                    case "[slider]":
                        {
                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            // Slider position then width, both as ints; text that does not parse
                            // gives 0.
                            int.TryParse(Split[1], out m_slider_x);

                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            int.TryParse(Split[1], out m_slider_width);
                            break;
                        }

                    case "[fullscreen]":
                        {
                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            // Any value other than exactly "true" turns fullscreen off.
                            if(Split[1] == "true")
                                m_fullscreen = true;
                            else
                                m_fullscreen = false;
                            break;
                        }

                    case "[health]":
                        {
                            // Two flags in fixed order, immortal first, then invulnerable.
                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            if(Split[1] == "true")
                                m_player_immortal = true;
                            else
                                m_player_immortal = false;
                            
                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            if(Split[1] == "true")
                                m_player_invulnerable = true;
                            else
                                m_player_invulnerable = false;
                            break;
                        }

                    case "[weapons]":
                        {
                            // The first line after the header is read and dropped; fire mode comes
                            // from the second line and spread from the third.
                            Line = clean_string(stream.ReadLine());

                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            // Values other than "0" to "3" leave m_player_fire_mode unchanged,
                            // which is Solid if nothing has set it before.
                            if (Split[1] == "0")
                                m_player_fire_mode = FireMode.Solid;
                            else if (Split[1] == "1")
                                m_player_fire_mode = FireMode.Burst;
                            else if (Split[1] == "2")
                                m_player_fire_mode = FireMode.Scatter;
                            else if (Split[1] == "3")
                                m_player_fire_mode = FireMode.Automatic;

                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            float.TryParse(Split[1], out m_player_shot_spread);
                            break;
                        }

                    case "[hurt_effect]":
                        {
                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            if (Split[1] ==  "false")
                                m_hurt_style = HurtStyles.FlashWhite;
                            else
                                m_hurt_style = HurtStyles.FlashVisible;

                            // Next come the flash delay as an int and the intensity as a float,
                            // each 0 if it does not parse.
                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            int.TryParse(Split[1], out m_flash_delay);

                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            float.TryParse(Split[1], out m_flash_intensity);

                            // One line is skipped before the reaction flags.
                            stream.ReadLine();
                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            // As in [resolution], the second reaction line is read only when the
                            // first is not "true", so Fall wins if both are set.
                            if(Split[1] == "true")
                            {
                                m_player_hurt_reaction = HurtReaction.Fall;
                            }
                            else
                            {
                                Line = clean_string(stream.ReadLine());
                                Split = Line.Split('=');
                                if(Split[1] == "true")
                                    m_player_hurt_reaction = HurtReaction.Bounce;
                                else
                                    m_player_hurt_reaction = HurtReaction.None;
                            }
                            break;
                        }

                    case "[general]":
                        {
                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            // Unlike the other values, this uses bool.Parse, which accepts true or
                            // false in any case but throws on other text; that exception leaves
                            // LoadData partway through the file.
                            m_show_welcomes = bool.Parse(Split[1]);

                            // Then vertical speed, scroll speed and left edge follow, all floats
                            // in that order.
                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            float.TryParse(Split[1], out m_vertical_speed);

                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            float.TryParse(Split[1], out m_scroll_speed);

                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            float.TryParse(Split[1], out m_left_edge);
                            break;
                        }

                    case "[acceleration]":
                        {
                            // Three floats in order: max acceleration, acceleration step and
                            // deceleration step.
                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            float.TryParse(Split[1], out m_max_acceleration);

                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            float.TryParse(Split[1], out m_acceleration_step);

                            Line = clean_string(stream.ReadLine());
                            Split = Line.Split('=');
                            float.TryParse(Split[1], out m_deceleration_step);
                            break;
                        }
                }
            }
            stream.Close();
            stream.Dispose();
        }

        /// <summary>
        /// Sets a fixed subset of settings in code without reading any file: a 1920x1080
        /// resolution, fullscreen, bobbing, and hurt flash and reaction. It leaves the window and
        /// every other field as they were.
        /// </summary>
        static void loadreleasedata() //Release mode data, everything should be absolutely hard-coded
        {
            m_resolution.Width = 1920;
            m_resolution.Height = 1080;

            m_player_bob = 2;
            m_player_bob_speed = 0.2f;
            
            m_fullscreen = true;

            m_hurt_style = HurtStyles.FlashWhite;
            m_flash_delay = 50;
            m_flash_intensity = 1;
            m_player_hurt_reaction = HurtReaction.Fall;
        }

        /// <summary>
        /// Drops everything from the first ';' onward and trims the ends, so "fullscreen=true ;
        /// note" becomes "fullscreen=true". Spaces next to '=' are kept.
        /// </summary>
        static string clean_string(string Line)
        {
            if(Line.Contains(';'))
                Line = Line.Substring(0, Line.IndexOf(';'));
            return Line.Trim();
        }

        //------ Properties -------
        //Post Processing
        public static HurtStyles HurtStyle { get { return m_hurt_style; } }
        public static int FlashDelay { get { return m_flash_delay; } }
        public static float FlashIntensity { get { return m_flash_intensity; } }

        //Resolution
        public static Rectangle Resolution { get { return m_resolution; } }
        public static Rectangle Window { get { return m_window; } }
        public static bool FullScreen { get { return m_fullscreen; } }

        //Player Settings
        public static float PlayerBob { get { return m_player_bob; } }
        public static float PlayerBobSpeed { get { return m_player_bob_speed; } }
        public static HurtReaction PlayerHurtReaction { get { return m_player_hurt_reaction; } }
        public static bool PlayerImmortal { get { return m_player_immortal; } }
        public static bool PlayerInvulnerable { get { return m_player_invulnerable; } }
        public static FireMode PlayerFireMode { get { return m_player_fire_mode; } }
        public static float PlayerShotSpread { get { return m_player_shot_spread; } }

        //Touch Settings
        public static int SliderX { get { return m_slider_x; } }
        /// <summary>
        /// Returns the int field widened to float.
        /// </summary>
        public static float SliderWidth { get { return m_slider_width; } }

        //Object Settings
        //Vertical speed, horizontal edge and scroll speed, and acceleration
        public static float VerticalSpeed { set { m_vertical_speed = value; } get { return m_vertical_speed; } }
        public static float ScrollSpeed { set { m_scroll_speed = value; } get { return m_scroll_speed; } }
        public static float LeftEdge { set { m_left_edge = value; } get { return m_left_edge; } }
        public static float MaxAcceleration { set { m_max_acceleration = value; } get { return m_max_acceleration; } }
        public static float AccelerationStep { set { m_acceleration_step = value; } get { return m_acceleration_step; } }
        public static float DecelerationStep { set { m_deceleration_step = value; } get { return m_deceleration_step; } }

        //General
        public static bool ShowWelcomes { set { m_show_welcomes = value; } get { return m_show_welcomes; } }

        //Debug
        public static bool DrawHitboxes { set { m_draw_hitboxes = value; } get { return m_draw_hitboxes; } }
        public static bool DrawBoundingBoxes { set { m_draw_boundingboxes = value; } get { return m_draw_boundingboxes; } }
    }
}
