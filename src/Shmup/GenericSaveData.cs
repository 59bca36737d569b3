/*
 * Holds one player's saved progress: per-mask flags, music, sound and sensitivity settings, a
 * block of lifetime stats, and current and total counters for coins, souls, score and more. The
 * int-taking constructor builds a fresh save. Mask and Stats are classes, so copying the struct
 * copies only references, and both copies share the same mask list and stats object.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Shmup
{
    namespace Game
    {
        public struct GenericSaveData
        {
            public class Mask
            {
                public int id;
                public bool secret_found;
                public bool bought;
            }

            public class Stats
            {
                public int ZombieHeads;
                public int BricksBroken;
                public float MilesTravelled;
                public int RageQuits;
                public int TimesBurnt;
                public int WorldsSaved;
                public int PowerupsWasted;
                public int PowerupsLost;
                public int DangerDeaths;
                public int LevelsBeatWithPowerups;
                public int LongestStreak;
            }

            public List<Mask> masks;
            public bool m_music_on;
            public bool m_sfxs_on;
            public int m_sensitivity;
            public Stats stats;
            
            public int m_active_mask_id;
            public int m_active_powerup;
            public int m_current_streak;
            public int m_current_coins;
            public int m_current_souls;
            public int m_total_retries;
            public int m_total_coins;
            public int m_total_souls;
            public int m_total_medals;
            public int m_total_masks;
            public long m_total_score;

            /// <summary>
            /// Only this constructor fills masks and stats. A save made with the parameterless
            /// default has both as null and every flag false, including music and sound.
            /// </summary>
            public GenericSaveData(int Derp)
            {
                m_sensitivity = 1;
                m_music_on = true;
                m_sfxs_on = true;
                stats = new Stats();
                masks = new List<Mask>();
                bool isfirst = true;
                // Creates 40 masks with ids 0 to 39, each with its secret found; isfirst is true
                // only on the first pass, so mask 0 alone starts bought.
                for (int i = 0; i < 40; ++i)
                {
                    Mask newmask = new Mask();
                    newmask.id = i;
                    newmask.secret_found = true;
                    newmask.bought = isfirst;
                    masks.Add(newmask);
                    isfirst = false;
                }
                m_current_streak = 0;
                m_active_mask_id = 0;
                m_active_powerup = 0;
                m_current_coins = 0;
                m_current_souls = 0;
                m_total_retries = 0;
                m_total_coins = 0;
                m_total_souls = 0;
                m_total_medals = 0;
                m_total_masks = 0;
                m_total_score = 0;
            }
        }
    }
}
