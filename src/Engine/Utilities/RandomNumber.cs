using System;

namespace Engine.Utilities
{
    /// <summary>
    /// One shared source of random numbers.
    /// </summary>
    public static class RandomNumber
    {
        private static Random m_random = new Random();

        /// <summary>A whole number from Min up to, but not including, Max</summary>
        public static int GetInt(int Min, int Max)
        {
            return m_random.Next(Min, Max);
        }

        /// <summary>A number from Min up to Max; equal bounds give Min</summary>
        public static float GetFloat(float Min, float Max)
        {
            return Min + (float)m_random.NextDouble() * (Max - Min);
        }
    }
}
