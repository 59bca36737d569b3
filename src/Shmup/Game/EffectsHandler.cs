/*
 * Keeps fixed pools of particle effects, each registered once with the object manager, and hands
 * out idle ones instead of creating new objects. Initialise builds 50 foreground effects and, on
 * request, 30 background ones. Create chooses a pool from the effect type and starts the first
 * disabled effect in it. Update, when called, switches off finished effects so Create can use them
 * again, and Dispose unregisters and drops both pools. Initialise must come before all the other
 * calls.
 */
using System;
using System.Collections.Generic;
using Engine.Lists;
using Engine.Graphics;
using Engine.Objects;
using Shmup.Game.Actors;
using Microsoft.Xna.Framework;

namespace Shmup.Game
{
    static class EffectsHandler
    {
        #region Effects
        /// <summary>
        /// Passed through to ParticleEffect.Explode. Only SoulBlastBackground, SoulGrinderLeftHand
        /// and SoulGrinderRightHand go to the background pool.
        /// </summary>
        public enum EffectType
        {
            Explosion,
            Blood_Gush,
            Green_Blood_Explosion_1,
            Green_Blood_Explosion_2,
            Stone_Crumble,
            Bullet_Flash,
            Smoke,
            Snake_Crumble,
            Robot_Death,
            MineTrail,
            EnergyTrail,
            SoulTrail,
            Spark,
            SoulBlast,
            SoulBlastBackground,
            WhiteExplosionSmall,
            WhiteExplosionBig,
            SoulGrinderLeftHand,
            SoulGrinderRightHand
        }
        #endregion

        static List<ParticleEffect> m_effects;
        /// <summary>
        /// Stays null unless Initialise was given true. Update and Dispose skip it in that case,
        /// and Create with a background type needs it to exist.
        /// </summary>
        static List<ParticleEffect> m_bg_effects;

        public static void Initialise(bool Background)
        {
            m_effects = new List<ParticleEffect>(50);

            for (int i = 0; i < 50; i++)
            {
                ParticleEffect effect = new ParticleEffect(false);
                m_effects.Add(effect);
                ObjectManager.Add(effect);
            }

            if (Background)
            {
                m_bg_effects = new List<ParticleEffect>(30);

                for (int i = 0; i < 30; i++)
                {
                    ParticleEffect effect = new ParticleEffect(true);
                    m_bg_effects.Add(effect);
                    ObjectManager.Add(effect);
                }
            }
        }

        public static void Dispose()
        {
            for (int i = 0; i < m_effects.Count; i++)
            {
                ObjectManager.Remove(m_effects[i]);
            }

            m_effects.Clear();
            m_effects = null;

            if (m_bg_effects != null)
            {
                for (int i = 0; i < m_bg_effects.Count; i++)
                {
                    ObjectManager.Remove(m_bg_effects[i]);
                }

                m_bg_effects.Clear();
                m_bg_effects = null;
            }
        }

        public static int Create(float X, float Y, float Scale, EffectType Type)
        {
            // Callers that give no delay get -1; how that value is read is up to
            // ParticleEffect.Explode.
            return Create(X, Y, Scale, Type, -1);
        }

        public static int Create(float X, float Y, float Scale, EffectType Type, float Delay)
        {
            int index = -1;
            bool isBG = false;

            switch (Type)
            {
                case EffectType.SoulBlastBackground:
                case EffectType.SoulGrinderLeftHand:
                case EffectType.SoulGrinderRightHand:
                    isBG = true;
                    break;
            }

            // An effect is free while its Enabled flag is false. The first free one found is
            // started and the search stops.
            if (!isBG)
            {
                for (int i = 0; i < m_effects.Count; i++)
                {
                    if (!m_effects[i].Enabled)
                    {
                        index = i;
                        m_effects[i].Explode(X, Y, Scale, Type, Delay);
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_bg_effects.Count; i++)
                {
                    if (!m_bg_effects[i].Enabled)
                    {
                        index = i;
                        m_bg_effects[i].Explode(X, Y, Scale, Type, Delay);
                        break;
                    }
                }
            }

            // The index is counted within the chosen pool only, so a foreground and a background
            // effect can return the same number. -1 means every effect in that pool was busy and
            // nothing was shown.
            return index;
        }

        public static void Update()
        {
            for (int i = 0; i < m_effects.Count; i++)
            {
                // Testing Enabled first leaves idle effects alone. A finished effect is switched
                // off, and that is what makes it available to Create again.
                if (m_effects[i].Enabled && m_effects[i].IsDone)
                {
                    m_effects[i].Enabled = false;
                }
            }

            if (m_bg_effects != null)
            {
                for (int i = 0; i < m_bg_effects.Count; i++)
                {
                    if (m_bg_effects[i].Enabled && m_bg_effects[i].IsDone)
                    {
                        m_bg_effects[i].Enabled = false;
                    }
                }
            }
        }
    }
}
