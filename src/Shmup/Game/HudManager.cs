/*
 * Drives the in-game HUD. Initialise looks up the GUI elements and named alarms once. Each Update
 * then shows or hides the score panel, pulses the score, coin and soul counters while their effect
 * alarms run, refreshes the score text and animates floating point alerts. Five alert slots each
 * pair a text with its own alarm, and AddAlert claims a free slot. Initialise must run before any
 * other member, Reset clears the display for a new run, and Dispose removes the alarms.
 */
using System;
using System.Collections.Generic;
using Engine.Objects;
using Engine.Lists;
using Microsoft.Xna.Framework;
using Engine.Graphics;
using Engine.Utilities;
using Engine;

namespace Shmup.Game
{
    static class HudManager
    {
        /// <summary>
        /// Gives coins and souls at least two digits: 7 shows as 07, while 123 still shows in full.
        /// </summary>
        static string sm_coins_format = "00";

        /// <summary>
        /// Slot i here times the alert text in slot i of m_score_alerts, which is sized to match.
        /// </summary>
        static Alarms.Alarm[] m_alarms = new Alarms.Alarm[5];// up to 5 alerts at a time
        static Text[] m_score_alerts = new Text[m_alarms.Length];

        /// <summary>
        /// While one of these alarms runs, its counter grows in Update, so restarting the alarm is
        /// what triggers the pulse.
        /// </summary>
        static Alarms.Alarm m_score_effect_alarm, m_coins_effect_alarm, m_souls_effect_alarm = null;

        static GUI m_hud;

        static GameObject m_score_frame;
        static GUI.Button m_pause_button, m_crosshair;
        static Text m_score_label, m_score_output, m_coins_label, m_coins_output, m_souls_label, m_souls_output;
        /// <summary>
        /// Set by Reset and copied onto the score frame, the labels and the counters on every
        /// Update.
        /// </summary>
        static bool m_show_scores;

        public static void Initialise()
        {
            m_hud = GuiManager.Get("gui_HUD");

            for (int i = 0; i < m_alarms.Length; i++)
            {
                // Alarms are looked up by name. A second Initialise therefore only stops the
                // existing ones, and the array still holds them from the earlier call.
                if (Alarms.Get("score_alert_" + i) == null)
                {
                    m_alarms[i] = Alarms.New("score_alert_" + i, 0, 1, 0, false);
                }
                else
                {
                    m_alarms[i].Stop();
                }

                // HUD text names count from 1, so alarm slot 0 drives txt_Score_Alert_1.
                m_score_alerts[i] = m_hud.GetText("txt_Score_Alert_" + (i + 1));
            }

            m_pause_button = m_hud.GetButton("btn_Pause");
            m_score_frame = m_hud.GetElement("ico_Score_Frame");
            m_crosshair = m_hud.GetButton("btn_CrossHair");
            
            m_score_label = m_hud.GetText("txt_Score_Label");
            m_coins_label = m_hud.GetText("txt_Coins_Label");
            m_souls_label = m_hud.GetText("txt_Souls_Label");
            m_score_output = m_hud.GetText("txt_Score");
            m_coins_output = m_hud.GetText("txt_Coins");
            m_souls_output = m_hud.GetText("txt_Souls");

            // As with the alert alarms, an effect alarm that already exists is not created again,
            // and its field keeps the earlier reference.
            if (Alarms.Get("score_effect") == null)
            {
                m_score_effect_alarm = Alarms.New("score_effect", 0, 0, 100, true);
            }
            if (Alarms.Get("coins_effect") == null)
            {
                m_coins_effect_alarm = Alarms.New("coins_effect", 0, 0, 100, true);
            }
            if (Alarms.Get("souls_effect") == null)
            {
                m_souls_effect_alarm = Alarms.New("souls_effect", 0, 0, 100, true);
            }

            // Reset uses every element and alarm fetched above, so it has to come last.
            Reset(true);
        }

        // for adding buttons externally
        public static GUI Gui
        {
            get
            {
                return m_hud;
            }
        }

        /// <summary>
        /// Index runs from 0 to 4 and matches the slot number returned by AddAlert.
        /// </summary>
        public static Text GetAlert(int Index)
        {
            return m_score_alerts[Index];
        }

        public static void Reset(bool ShowScores)
        {
            m_show_scores = ShowScores;

            for (int i = 0; i < m_alarms.Length; i++)
            {
                m_alarms[i].Stop();
                m_score_alerts[i].Enabled = false;
            }

            // Coins and souls show 00 until AddCoin or AddSoul next refreshes them. The score is
            // rewritten from ScoreKeeper on the next Update.
            m_score_output.SetValue("0000000");
            m_coins_output.SetValue("00");
            m_souls_output.SetValue("00");
            m_score_effect_alarm.Stop();
            m_coins_effect_alarm.Stop();
            m_souls_effect_alarm.Stop();

            // Centres the crosshair vertically in the render buffer.
            m_crosshair.Y = Renderer.BufferHeight / 2;
        }

        public static void Dispose()
        {
            for (int i = 0; i < m_alarms.Length; i++)
            {
                Alarms.Remove("score_alert_" + i);
                m_score_alerts[i] = null;
            }

            Alarms.Remove("score_effect");
            Alarms.Remove("coins_effect");
            Alarms.Remove("souls_effect");

            m_hud = null;
            m_pause_button = null;
            m_score_frame = null;
            m_crosshair = null;
            m_score_label = null;
            m_coins_label = null;
            m_souls_label = null;
            m_score_output = null;
            m_coins_output = null;
            m_souls_output = null;
        }

        public static void Update(GameTime gameTime)
        {
            // Visibility is set again every frame, so changes made elsewhere to these elements are
            // overwritten while Update runs.
            m_score_frame.Enabled = m_show_scores;
            m_score_output.Enabled = m_show_scores;
            m_coins_output.Enabled = m_show_scores;
            m_souls_output.Enabled = m_show_scores;
            m_score_label.Enabled = m_show_scores;
            m_coins_label.Enabled = m_show_scores;
            m_souls_label.Enabled = m_show_scores;

            // While the alarm runs, the counter grows by 0.1 per frame from its resting 0.9, so
            // five frames take it to 1.4. Once the alarm is done the counter snaps back to 0.9.
            if (!m_score_effect_alarm.IsDone)
            {
                m_score_output.CurrentAnimation.Scale += 0.1f;
            }
            else
            {
                m_score_output.CurrentAnimation.Scale = 0.9f;
            }
            if (!m_coins_effect_alarm.IsDone)
            {
                m_coins_output.CurrentAnimation.Scale += 0.1f;
            }
            else
            {
                m_coins_output.CurrentAnimation.Scale = 0.9f;
            }
            if (!m_souls_effect_alarm.IsDone)
            {
                m_souls_output.CurrentAnimation.Scale += 0.1f;
            }
            else
            {
                m_souls_output.CurrentAnimation.Scale = 0.9f;
            }

            m_score_output.SetValue(ScoreKeeper.Score.ToString("0000000"));

            for (int i = 0; i < m_score_alerts.Length; i++)
            {
                if (m_score_alerts[i].Enabled)
                {
                    if (m_alarms[i].IsDone)
                    {
                        m_score_alerts[i].Enabled = false;
                    }
                    else
                    {
                        Vector2 loc = m_score_alerts[i].Location;
                        // f is the fraction of time left, falling from 1 to 0. Alerts therefore
                        // rise 3 px per frame at first and slow to a stop; halfway through they
                        // move 1.5 px.
                        float f = (float)m_alarms[i].Remaining.TotalMilliseconds / (float)m_alarms[i].Total.TotalMilliseconds;
                        loc.Y -= f * 3;
                        m_score_alerts[i].Location = loc;

                        // AddAlert sets the scale to 0, so it reaches 0.56 after seven frames and
                        // is held at 0.6 from the eighth.
                        if ((m_score_alerts[i].CurrentAnimation.Scale += 0.08f) > 0.6f)
                        {
                            m_score_alerts[i].CurrentAnimation.Scale = 0.6f;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the slot used, or -1 when Txt is null and all five slots are already showing.
        /// </summary>
        public static int AddAlert(int Points, Vector2 Location, Text Txt)
        {
            int use_index = 0;
            Text alert_txt = Txt;

            if (alert_txt == null)
            {
                // The first hidden slot is taken, and its alarm is restarted below.
                for (; use_index < m_score_alerts.Length; use_index++)
                {
                    if (!m_score_alerts[use_index].Enabled)
                    {
                        m_score_effect_alarm.ReStart();// score effect animation begins on the adding an alert - to make sure it is visible for only a short time
                        alert_txt = m_score_alerts[use_index];
                        break;
                    }
                }
            }

            // When the caller passes its own Txt, use_index stays 0. Alarm 0 then times it, and
            // slot 0's text is the one set to white.
            if (alert_txt != null)
            {
                alert_txt.SetValue(Points);
                // Location is a Vector2 passed by value, so moving it down 40 px here leaves the
                // caller's value unchanged.
                Location.Y += 40;
                alert_txt.Location = Location;
                alert_txt.Enabled = true;
                m_alarms[use_index].ReStart();
                // Starting from scale 0 lets Update grow the alert into view.
                alert_txt.CurrentAnimation.Scale = 0f;
                m_score_alerts[use_index].Colour = Color.White;

                return use_index;
            }

            return -1;
        }

        public static void AddCoin()
        {
            m_coins_effect_alarm.ReStart();
            // The value comes from ScoreKeeper, so it must be incremented before this call, as
            // Soul does.
            m_coins_output.SetValue(ScoreKeeper.Coins.ToString(sm_coins_format));
        }

        public static void AddSoul()
        {
            m_souls_effect_alarm.ReStart();
            m_souls_output.SetValue(ScoreKeeper.Souls.ToString(sm_coins_format));
        }

        public static void PressShoot(float Y)
        {
            if (!m_crosshair.IsPressed)
            {
                m_crosshair.Press();
            }

            // The crosshair is placed 15 px above the given Y on every call, whether or not it was
            // already pressed.
            m_crosshair.Y = Y - 15;
        }

        public static void ReleaseShoot()
        {
            if (m_crosshair.IsPressed)
            {
                m_crosshair.Release();
            }
        }

        public static void TapPause()
        {
            // Press and Release run only when the state would change, so repeated calls while held
            // do nothing more.
            if (!m_pause_button.IsPressed)
            {
                m_pause_button.Press();
            }
        }

        public static void ReleasePause()
        {
            if (m_pause_button.IsPressed)
            {
                m_pause_button.Release();
            }
        }

        public static bool Enabled
        {
            get { return m_hud.Enabled; }
            set { m_hud.Enabled = value; }
        }

        public static bool IsShootPressed
        {
            get { return m_crosshair.IsPressed; }
        }
    }
}
