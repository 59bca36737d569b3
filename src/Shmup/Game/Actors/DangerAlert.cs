using System;
using Engine.Objects;
using Engine.Lists;
using Microsoft.Xna.Framework;
using static Engine.Utilities.Alarms;

namespace Shmup.Game.Actors
{
    /// <summary>
    /// Warns of what comes next: a trigger shows the danger GUI with its warning sound, and it
    /// hides again when its alarm runs out. A player death while it shows is counted in the stats.
    /// </summary>
    public class DangerAlert : Actor
    {
        protected static int sm_alert_count = 0;

        protected Alarm m_show_alarm;
        protected bool m_death_counted;

        public DangerAlert(string Parameters)
            : base(Parameters)
        {
            m_weight = 0;
            m_get_collisions = false;
            Positioning = ObjectPositioning.Absolute;
            m_show_alarm = Engine.Utilities.Alarms.New("Danger_Alert_" + sm_alert_count++, 0, 2, 0, false);
        }

        public override void Step(GameTime gameTime)
        {
            Player player = (Player)ObjectManager.GetObject("obj_Player");
            if (!m_death_counted && player != null && player.Dead)
            {
                SaveLoadHelper.Stats.DangerDeaths++;
                m_death_counted = true;
            }

            if (m_show_alarm.IsDone)
            {
                GuiManager.Get("gui_Danger").Enabled = false;
                Enabled = false;
            }

            base.Step(gameTime);
        }

        public override void Initialise(string Parameters)
        {
            GuiManager.Get("gui_Danger").Enabled = true;
            SoundManager.Play(SoundManager.Get("sfx_Danger_Warning"));
            m_show_alarm.ReStart();
            m_death_counted = false;
            Enabled = true;

            base.Initialise(Parameters);
        }
    }
}
