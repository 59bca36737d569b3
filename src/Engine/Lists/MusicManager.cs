using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Media;
using Engine;
using Engine.Graphics;

namespace Engine.Lists
{
    /// <summary>
    /// Static registry of songs keyed by name.
    /// </summary>
    public class MusicManager
    {
        protected static Dictionary<string, Song> m_songs =
            new Dictionary<string, Song>();
#region Methods
        /// <summary>
        /// Adds a song to the aggregate.
        /// </summary>
        /// <param name="ContentPath">The path to the Song file.</param>
        /// <param name="Name">Name to associate with the Song.</param>
        /// <returns>1 on success else -1 on key exists.</returns>
        public static int New(string ContentPath, string Name)
        {
            // A duplicate name returns -1 before any load.
            if (m_songs.ContainsKey(Name))
            {
                return -1;
            }

            // A failed load throws, and nothing is added.
            Song song = StateManager.Content.Load<Song>(ContentPath);
            m_songs.Add(Name, song);

            return 1;
        }

        /// <summary>
        /// Remove a Song from the container.
        /// </summary>
        /// <param name="Name">The Song to remove.</param>
        /// <returns>1 on success and -1 on key not found.</returns>
        public static int Remove(string Name)
        {
            if (m_songs.ContainsKey(Name))
            {
                m_songs.Remove(Name);
            }
            else
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Does this list contain a Song by reference?
        /// </summary>
        /// <param name="SourceSound"></param>
        /// <returns></returns>
        public static bool Contains(Song SourceSound)
        {
            return m_songs.Values.Contains(SourceSound);
        }

        /// <summary>
        /// Does this list contain a Song by string
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static bool Contains(string Name)
        {
            // True only if the name exists with a non-null value.
            return m_songs.ContainsKey(Name) && m_songs[Name] != null;
        }

        /// <summary>
        /// Returns the Song.
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static Song Get(string Name)
        {
            if (m_songs.ContainsKey(Name))
            {
                return m_songs[Name];
            }
            return null;
        }
#endregion

#region Cleanup
        /// <summary>
        /// Dispose of the container.
        /// </summary>
        public static void Dispose()
        {
            // Only the registry is emptied; the songs themselves are not disposed here.
            m_songs.Clear();
        }
#endregion
    }
}
