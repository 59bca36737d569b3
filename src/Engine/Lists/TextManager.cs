using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Engine.Lists
{
    /// <summary>
    /// Static registry of text items keyed by name.
    /// </summary>
    public class TextManager
    {
        /// <summary>
        /// Contains the array of text objects
        /// </summary>
        protected static Dictionary<string, Text> m_text_items = new Dictionary<string, Text>();

        /// <summary>
        /// Returns the new item's ID, or -1 if the name is already taken; the existing item is left
        /// unchanged.
        /// </summary>
        public static int New(string Name, SpriteFont Font, int Length)
        {
            if (!m_text_items.ContainsKey(Name))
            {
                Text temp = new Text(Font, Name, Length);
                if(temp != null) m_text_items.Add(Name, temp);
                return temp.ID;
            }
            return -1;            
        }

        /// <summary>
        /// Returns -1 for null or a duplicate name, else the item's ID.
        /// </summary>
        public static int Add(Text TextObject)
        {
            if (TextObject == null) return -1; //we don't want to add invalid objects
            if (!m_text_items.ContainsKey(TextObject.Name))
            {
                if (TextObject != null) m_text_items.Add(TextObject.Name, TextObject);
                return TextObject.ID;
            }
            return -1;
        }

        /// <summary>
        /// Removes an item from the list.
        /// </summary>
        /// <param name="Name">The name of the item to remove.</param>
        public static int Remove(string Name)
        {
            if (m_text_items.ContainsKey(Name))
            {
                m_text_items.Remove(Name);
            }
            else { return -1; }

            return 1;
        }

        /// <summary>
        /// Does the List contain this instance of object?
        /// </summary>
        /// <param name="SourceText">The instance of object to check for presence of.</param>
        /// <returns>Whether or not the instance was found.</returns>
        public static bool Contains(Text SourceText)
        {
            return m_text_items.Values.Contains(SourceText);
        }

        /// <summary>
        /// Does the List contain this instance of object?
        /// </summary>
        /// <param name="Name">The name of the object to check for presence of.</param>
        /// <returns>Whether or not the object was found.</returns>
        public static bool Contains(string Name)
        {
            return m_text_items.ContainsKey(Name);
        }

        /// <summary>
        /// Gets an object from the list of text objects.
        /// </summary>
        /// <param name="Name">The Name of the text object to return.</param>
        /// <returns>The Text object with the chosen Name.</returns>
        public static Text Get(string Name)
        {
            if (m_text_items.ContainsKey(Name))
            {
                return m_text_items[Name];
            }
            return null;
        }

        /// <summary>
        /// Gets an object from the list of text objects.
        /// </summary>
        /// <param name="Index">The position of the text object to return.</param>
        /// <returns>The Text object at the chosen position.</returns>
        public static Text Get(int Index)
        {
            if ((Index >= 0) && (Index < m_text_items.Count))
            {
                return m_text_items.ElementAt(Index).Value;
            }
            return null;
        }

        public static int Count { get { return m_text_items.Count; } }

        /// <summary>
        /// Clears out all objects without unloading them.
        /// </summary>
        public static void Dispose()
        {
            m_text_items.Clear();
        }
    }
}
