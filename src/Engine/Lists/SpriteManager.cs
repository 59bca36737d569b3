using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;

namespace Engine.Lists
{
    /// <summary>
    /// Static registry of sprites keyed by animation name and of sheet textures keyed by sheet
    /// name; everything here is shared process-wide.
    /// </summary>
    public class SpriteManager
    {
        /// <summary>
        /// Contains the array of object
        /// </summary>
        protected static Dictionary<string, Sprite> m_sprites = new Dictionary<string, Sprite>();
        protected static Dictionary<string, Texture2D> m_sheets = new Dictionary<string, Texture2D>();

        /// <summary>
        /// Loads a sheet texture plus its atlas XML, registers each animation with at least one
        /// frame, and returns every animation name found, including the ones with no frames that
        /// were not registered.
        /// </summary>
        public static string[] LoadSheet(string Name, string Location)
        {
            string texture_asset_name = string.Format("Sprites/{0}/{1}", Location, Name);
            string asset_name = string.Format("Content/Sprites/{0}/{1}.xml", Location, Name);

            // A sheet already loaded is found under the Name it was stored under.
            Texture2D texture = SpriteManager.GetSheet(Name);
            if (texture == null)
            {
                // Below full load scale the reduced assets are used, and both the texture and the
                // XML names switch so regions match the smaller image.
                if (Graphics.Renderer.LoadScale < 1.0f)
                {
                    texture_asset_name += "_small";
                    asset_name = asset_name.Replace(".xml", "_small.xml");
                }
                texture = StateManager.Content.Load<Texture2D>(texture_asset_name);
                SpriteManager.AddSheet(Name, texture);                
            }
            List<String> output = new List<string>();
            // The XML is read every call even when the texture was cached; a sheet loaded again
            // puts its sprites back under the same names.
            XDocument doc = XDocument.Load(Microsoft.Xna.Framework.TitleContainer.OpenStream(asset_name));
            XElement sheet = doc.Element("TextureAtlas");
            foreach (XElement elem in sheet.Elements("animation"))
            {
                string animation_name = elem.Attribute("n").Value;
                Sprite sprite = new Sprite(animation_name, elem, texture);
                if (sprite.FrameCount > 0)
                {
                    m_sprites[animation_name] = sprite;
                }
                output.Add(animation_name);
            }

            return output.ToArray();
        }

        /// <summary>
        /// Unloading always reads the full-size XML name; animation names are the same in both
        /// variants, so removal still finds them.
        /// </summary>
        public static void UnloadSheet(string Name, string Location)
        {
            string asset_name = string.Format("Content/Sprites/{0}/{1}.xml", Location, Name);

            SpriteManager.RemoveSheet(Name);

            XDocument doc = XDocument.Load(Microsoft.Xna.Framework.TitleContainer.OpenStream(asset_name));
            XElement sheet = doc.Element("TextureAtlas");
            foreach (XElement elem in sheet.Elements("animation"))
            {
                string animation_name = elem.Attribute("n").Value;
                SpriteManager.Remove(animation_name);
            }  
        }
       
        /// <summary>
        /// Removes an item from the list.
        /// </summary>
        /// <param name="Name">The name of the item to remove.</param>
        public static int Remove(string Name)
        {
            // Returns 1 when removed and -1 when the name was absent.
            Sprite sprite = null;
            bool found = m_sprites.TryGetValue(Name, out sprite);
            
            if (found)
            {
                // Removes by the sprite's own Name rather than the lookup key, so both must agree
                // for the entry to go.
                m_sprites.Remove(sprite.Name);
            }
            else { return -1; }

            return 1;
        }
        
        /// <summary>
        /// Does the List contain this instance of object?
        /// </summary>
        /// <param name="SourceSprite">The instance of object to check for presence of.</param>
        /// <returns>Whether or not the instance was found.</returns>
        public static bool Contains(Sprite SourceSprite)
        {
            // Linear scan over all sprites, compared by Sprite's equality.
            return m_sprites.Values.Contains(SourceSprite);
        }

        /// <summary>
        /// Does the List contain this instance of object?
        /// </summary>
        /// <param name="SpriteName">The name of the object to check for presence of.</param>
        /// <returns>Whether or not the object was found.</returns>
        public static bool Contains(string SpriteName)
        {
            return m_sprites.ContainsKey(SpriteName);
        }

        /// <summary>
        /// Gets an object from the list of sprites.
        /// </summary>
        /// <param name="Name">The Name of the sprite object to return.</param>
        /// <returns>The Sprite object with the chosen Name.</returns>
        public static Sprite Get(string Name)
        {
            Sprite value = null;
            if (m_sprites.TryGetValue(Name, out value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Clears out all objects without unloading them.
        /// </summary>
        public static void Dispose()
        {
            // Only drops references; textures stay owned by the ContentManager that loaded them.
            m_sprites.Clear();
            m_sheets.Clear();
        }

        internal static Texture2D AddSheet(string Name, Texture2D Sheet)
        {
            m_sheets.Add(Name, Sheet);

            return Sheet;
        }
        internal static Texture2D GetSheet(string Name)
        {
            Texture2D value = null;
            try
            {
                // A missing key throws KeyNotFoundException, which is turned into null here.
                value = m_sheets[Name];
            }
            catch 
            {
                value = null;
            }
            return value;
        }
        internal static void RemoveSheet(string Name)
        {
            Texture2D sheet = null;
            if (m_sheets.TryGetValue(Name, out sheet))
            {
                m_sheets.Remove(Name);
            }
        }
    }
}
