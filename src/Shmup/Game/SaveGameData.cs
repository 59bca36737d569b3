/*
 * Holds saved progress: the current world index, a mode value, and a list of worlds, each with
 * levels that record a score and a medal flag.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Shmup.Game
{
    public struct SaveGameData
    {
        public List<World> worlds;

        public int m_current_world;

        public int m_mode;

        /// <summary>
        /// Derp is not read; this constructor yields an empty worlds list, world 0 and mode 1,
        /// whereas default(SaveGameData) leaves the list null and the mode 0.
        /// </summary>
        public SaveGameData(int Derp)
        {
            worlds = new List<World>();
            m_current_world = 0;
            m_mode = 1;
        }

        public class World
        {
            public int world_index;
            public List<Level> levels;
        }

        public class Level
        {
            public short world_index;
            public short level_index;
            public bool medal;
            public int score;
        }
        
    }
}
