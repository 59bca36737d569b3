using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Engine;
using Engine.Graphics;

namespace Engine.Lists
{
    /// <summary>
    /// Static registry of fonts keyed by name.
    /// </summary>
    public class FontManager
    {
        protected static Dictionary<string, SpriteFont> m_fonts =
            new Dictionary<string, SpriteFont>();
#region Methods

        /// <summary>
        /// Adds a font to the aggregate.
        /// </summary>
        /// <param name="AssetName">The path to the font asset.</param>
        /// <param name="Name">Name to associate with the font.</param>
        /// <returns>1 on success else -1 on key exists.</returns>
        public static int New(string AssetName, string Name)
        {
            // An existing name is kept and the asset is not loaded.
            if (m_fonts.ContainsKey(Name))
            {
                return -1;
            }

            // On reduced load scales a "_small" variant is loaded instead. Example: "hud" becomes
            // "hud_small".
            if (Renderer.LoadScale < 1.0f)
            {
                AssetName = AssetName + "_small";
            }

            // A missing asset throws from the content loader rather than returning null.
            SpriteFont font = StateManager.Content.Load<SpriteFont>(AssetName);
            if (font != null)
            {
                m_fonts.Add(Name, font);
            }

            // Returns 1 even when no font was stored.
            return 1;
        }

        /// <summary>
        /// Remove a Font from the container.
        /// </summary>
        /// <param name="Name">The Font to remove.</param>
        /// <returns>1 on success and -1 on key not found.</returns>
        public static int Remove(string Name)
        {
            if (m_fonts.ContainsKey(Name))
            {
                m_fonts.Remove(Name);
            }
            else
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Does this list contain a Font by reference?
        /// </summary>
        /// <param name="SourceFont"></param>
        /// <returns></returns>
        public static bool Contains(SpriteFont SourceFont)
        {
            // Linear search by reference through all values.
            return m_fonts.Values.Contains(SourceFont);
        }

        /// <summary>
        /// Does this list contain a Font by string
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static bool Contains(string Name)
        {
            return m_fonts.ContainsKey(Name) && m_fonts[Name] != null;
        }

        /// <summary>
        /// Returns the Font.
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static SpriteFont Get(string Name)
        {
            if (m_fonts.ContainsKey(Name))
            {
                return m_fonts[Name];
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
            // Only the registry is emptied; the assets stay loaded in the content manager.
            m_fonts.Clear();
        }
#endregion
    }
}
