using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Engine.Objects;

namespace Engine.Lists
{
    /// <summary>
    /// Static list of GUIs, stepped and given input each frame.
    /// </summary>
    public class GuiManager
    {
        protected static List<GUI> m_guis = new List<GUI>();

#region Methods
        /// <summary>
        /// Add a new GUI to the list.
        /// </summary>
        /// <param name="NewGUI">GUI to add.</param>
        public static void Add(GUI NewGUI)
        {
            // Null is ignored. A GUI already present is not added twice.
            if (NewGUI == null) return;
            if (NewGUI != null && !Contains(NewGUI))
            {
                m_guis.Add(NewGUI);
            }
        }

        /// <summary>
        /// Get input for GUIs based on mapped controls.
        /// </summary>
        public static void GetInput()
        {
            // Each enabled GUI receives input from every input device once per frame, so with two
            // devices GetInput runs twice per GUI.
            for (int j = 0; j < Core.GameRef.Inputs.Count; j++)
            {
                for (int i = 0; i < m_guis.Count; i++)
                {
                    GUI obj = m_guis[i];

                    if (obj.Enabled)
                    {
                        obj.GetInput(Core.GameRef.Inputs[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Update each GUI.
        /// </summary>
        /// <param name="gameTime">The elapsed time since last update.</param>
        public static void Update(GameTime gameTime)
        {
            // Steps every GUI, disabled ones too.
            for (int i = 0; i < m_guis.Count; i++)
            {
                m_guis[i].Step(gameTime);
            }
        }

        /// <summary>
        /// Remove a GUI from the list by Name.
        /// </summary>
        /// <param name="Name"></param>
        public static void Remove(string Name)
        {
            for (int i = 0; i < m_guis.Count; i++)
            {
                GUI obj = m_guis[i];
                if (obj.Name == Name)
                {
                    // Only the first GUI with that name is removed.
                    m_guis.Remove(obj);
                    return;
                }
            }
        }

        /// <summary>
        /// Check if the container has a GUI by reference.
        /// </summary>
        /// <param name="SourceGUI">The GUI to check.</param>
        /// <returns>True if exists.</returns>
        public static bool Contains(GUI SourceGUI)
        {
            return m_guis.Contains(SourceGUI);
        }

        /// <summary>
        /// Returns a GUI from the container by Name.
        /// </summary>
        /// <param name="Name">The GUI name.</param>
        /// <returns>A GUI with the specified name, null if not found.</returns>
        public static GUI Get(string Name)
        {
            for (int i = 0; i < m_guis.Count; i++)
            {
                GUI obj = m_guis[i];
                if (obj.Name == Name)
                {
                    return obj;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a GUI by index.
        /// </summary>
        /// <param name="Index">The GUI index.</param>
        /// <returns>A GUI at the given index.</returns>
        public static GUI Get(int Index)
        {
            if (Index >= 0 && Index < m_guis.Count)
            {
                // Out-of-range indexes return null instead of throwing.
                return m_guis[Index];
            }
            return null;
        }
#endregion

#region Properties
        /// <summary>
        /// Returns the number of guis in the container.
        /// </summary>
        public static int Count
        {
            get { return m_guis.Count; }
        }
#endregion

#region Cleanup
        /// <summary>
        /// Dispose of the container when done.
        /// </summary>
        public static void Dispose()
        {
            m_guis.Clear();
        }
#endregion
    }
}
