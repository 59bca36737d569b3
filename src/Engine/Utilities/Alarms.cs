using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Engine.Utilities
{
    /// <summary>
    /// Named countdown timers that run in game time and stand still while the game is paused.
    /// </summary>
    public static class Alarms
    {
        #region members
        private static Dictionary<string, Alarm> m_alarms = new Dictionary<string, Alarm>();
        #endregion

        #region Alarm
        /// <summary>
        /// One countdown. A stopped, finished or never started alarm is done.
        /// </summary>
        public class Alarm
        {
            protected string m_name;
            protected TimeSpan m_total;
            protected TimeSpan m_remaining;
            protected bool m_running;

            public Alarm(string Name, TimeSpan Total, bool Start)
            {
                m_name = Name;
                m_total = Total;
                m_remaining = Total;
                m_running = Start;
            }

            /// <summary>Starts the countdown again from the full time</summary>
            public void ReStart()
            {
                m_remaining = m_total;
                m_running = true;
            }

            /// <summary>Stops the countdown where it is, which makes the alarm done</summary>
            public void Stop()
            {
                m_running = false;
            }

            public void Update(GameTime gameTime)
            {
                if (!m_running)
                    return;

                m_remaining -= gameTime.ElapsedGameTime;
                if (m_remaining <= TimeSpan.Zero)
                {
                    m_remaining = TimeSpan.Zero;
                    m_running = false;
                }
            }

            public string Name { get { return m_name; } }
            public bool IsDone { get { return !m_running; } }
            public TimeSpan Remaining { get { return m_remaining; } }
            public TimeSpan Total { get { return m_total; } }
        }
        #endregion

        #region methods
        /// <summary>
        /// Makes an alarm, stopped unless Start is set; a new alarm of the same name replaces the
        /// old one.
        /// </summary>
        public static Alarm New(string Name, int Minutes, int Seconds, int Milliseconds = 0, bool Start = false)
        {
            Alarm alarm = new Alarm(Name, new TimeSpan(0, 0, Minutes, Seconds, Milliseconds), Start);
            m_alarms[Name] = alarm;
            return alarm;
        }

        /// <summary>Returns the named alarm, or null</summary>
        public static Alarm Get(string Name)
        {
            Alarm alarm;
            m_alarms.TryGetValue(Name, out alarm);
            return alarm;
        }

        /// <summary>Removes the named alarm; an unknown name is ignored</summary>
        public static void Remove(string Name)
        {
            m_alarms.Remove(Name);
        }

        public static void Update(GameTime gameTime)
        {
            foreach (Alarm alarm in m_alarms.Values)
                alarm.Update(gameTime);
        }

        public static void Dispose()
        {
            m_alarms.Clear();
        }
        #endregion
    }
}
