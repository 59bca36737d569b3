using System;
using System.Collections.Generic;
using System.Linq;
using Xna = Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Engine;
using Engine.Graphics;

namespace Engine.Lists
{
    /// <summary>
    /// Static registry of sound effects plus the playing instances being tracked.
    /// </summary>
    public class SoundManager
    {
        protected static Dictionary<string, SoundEffect> m_sounds =
            new Dictionary<string, SoundEffect>();

        /// <summary>
        /// When false, Play calls are skipped and nothing sounds.
        /// </summary>
        protected static bool m_play_sounds = true;

        /// <summary>
        /// Instances started through Play, kept until they report Stopped.
        /// </summary>
        protected static List<SoundEffectInstance> m_active_instances =
            new List<SoundEffectInstance>();
#region Methods
        /// <summary>
        /// Adds a sound to the aggregate.
        /// </summary>
        /// <param name="ContentPath">The path to the sound file.</param>
        /// <param name="Name">Name to associate with the sound.</param>
        /// <returns>1 on success else -1 on key exists.</returns>
        public static int New(string ContentPath, string Name)
        {
            // A duplicate name returns -1 before any load.
            if (m_sounds.ContainsKey(Name))
            {
                return -1;
            }

            SoundEffect effect = StateManager.Content.Load<SoundEffect>(ContentPath);
            m_sounds.Add(Name, effect);

            return 1;
        }

        /// <summary>
        /// Remove a Sound from the container.
        /// </summary>
        /// <param name="Name">The Sound to remove.</param>
        /// <returns>1 on success and -1 on key not found.</returns>
        public static int Remove(string Name)
        {
            if (m_sounds.ContainsKey(Name))
            {
                m_sounds.Remove(Name);
            }
            else
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Does this list contain a Sound by reference?
        /// </summary>
        /// <param name="SourceSound"></param>
        /// <returns></returns>
        public static bool Contains(SoundEffect SourceSound)
        {
            return m_sounds.Values.Contains(SourceSound);
        }

        /// <summary>
        /// Does this list contain a Sound by string
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static bool Contains(string Name)
        {
            return m_sounds.ContainsKey(Name) && m_sounds[Name] != null;
        }

        /// <summary>
        /// Returns the Sound.
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static SoundEffect Get(string Name)
        {
            if (m_sounds.ContainsKey(Name))
            {
                return m_sounds[Name];
            }
            return null;
        }


        /// <summary>
        /// Returns a Sound Instance.
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static SoundEffectInstance GetInstance(string Name)
        {
            if (m_sounds.ContainsKey(Name))
            {
                // Each call creates a new instance, and the caller owns it.
                return m_sounds[Name].CreateInstance();
            }
            return null;
        }
#endregion

#region Playing
        /// <summary>
        /// Get/Set whether sound effects are currently playing.
        /// </summary>
        public static bool PlaySounds
        {
            get { return m_play_sounds; }
            set { m_play_sounds = value; }
        }

        /// <summary>
        /// Plays a SoundEffect.
        /// </summary>
        /// <param name="SoundEffect">The sound effect to play.</param>
        public static void Play(SoundEffect SoundEffect)
        {
            if (m_play_sounds)
            {
                // Fire-and-forget playback; these sounds are not tracked and StopAllInstances
                // cannot stop them.
                SoundEffect.Play();
            }
        }

        /// <summary>
        /// Plays a SoundEffect.
        /// </summary>
        /// <param name="SoundEffect">The sound effect to play.</param>
        public static void Play(SoundEffect SoundEffect, float Volume, float Pitch, float Pan)
        {
            if (m_play_sounds)
            {
                SoundEffect.Play(Volume, Pitch, Pan);
            }
        }

        /// <summary>
        /// Plays a SoundEffect.
        /// </summary>
        /// <param name="SoundEffect">The sound effect to play.</param>
        public static void Play(SoundEffectInstance SoundEffect)
        {
            if (m_play_sounds)
            {
                SoundEffect.Play();
            }

            // Tracked even when sounds are off, so Update will drop it once it reports Stopped.
            if (!m_active_instances.Contains(SoundEffect))
            {
                m_active_instances.Add(SoundEffect);
            }
        }

        /// <summary>
        /// Allows for consistent dispose of sound instances.
        /// </summary>
        public static void Update()
        {
            int i = 0;

            // The index only advances when nothing is removed, so no entry is skipped after a
            // removal shifts the list.
            while (i < m_active_instances.Count)
            {
                if (m_active_instances[i].State == SoundState.Stopped)
                {
                    m_active_instances.Remove(m_active_instances[i]);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Stops all sounds that are instances. 
        /// </summary>
        public static void StopAllInstances()
        {
            for (int i = 0; i < m_active_instances.Count; i++)
            {
                m_active_instances[i].Stop();
            }

            // The instances are stopped and untracked but not disposed.
            m_active_instances.Clear();
        }
#endregion

#region Cleanup
        /// <summary>
        /// Dispose of the container.
        /// </summary>
        public static void Dispose()
        {
            // Tracked instances are not cleared here; call StopAllInstances for those.
            m_sounds.Clear();
        }
#endregion
    }
}
