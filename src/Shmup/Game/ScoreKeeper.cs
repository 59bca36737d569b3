/*
 * Holds the running tallies of one play session in static fields behind plain getters and setters,
 * so any caller can read or overwrite them directly. Initialise sets all six back to zero. Nothing
 * here is saved or clamped.
 */
using Engine.Utilities;

namespace Shmup.Game
{
    /// <summary>
    /// Static class responsible for the score persistence
    /// </summary>
    static class ScoreKeeper
    {
        #region Attributes
        // Score
        private static int m_score;
        private static int m_bonus;
        private static int m_coins;
        private static int m_souls;
        // The goal, only captured max
        private static int m_enemies;
        private static int m_max_enemies;
        #endregion

        #region Methods
        /// <summary>
        /// Because the fields are static, values from the previous run remain until this is called.
        /// </summary>
        public static void Initialise()
        {
            m_bonus = 0;
            m_score = 0;
            m_coins = 0;
            m_souls = 0;
            m_enemies = 0;
            m_max_enemies = 0;
        }

        public static int Score
        {
            get { return m_score; }
            set { m_score = value; }
        }

        public static int Bonus
        {
            get { return m_bonus; }
            set { m_bonus = value; }
        }

        public static int Souls
        {
            get { return m_souls; }
            set { m_souls = value; }
        }

        /// <summary>
        /// Goes through the Score setter with no cap, so a negative Points lowers the score.
        /// </summary>
        public static void AddToScore(int Points)
        {
            Score += Points;
        }

        public static int Coins
        {
            get { return m_coins; }
            set { m_coins = value; }
        }

        public static int Enemies
        {
            get
            {
                return m_enemies;
            }
            set
            {
                m_enemies = value;
            }
        }

        public static int MaxEnemies
        {
            get { return m_max_enemies; }
            set { m_max_enemies = value; }
        }
        #endregion
    }
}
