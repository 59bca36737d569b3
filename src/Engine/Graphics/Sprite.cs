using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Engine.Graphics
{
    /// <summary>
    /// Defines a drawable image and the animation frames within it
    /// </summary>
    public class Sprite
    {
        #region members
        // id value of this sprite
        protected int m_id;
        // friendly name of this sprite
        protected string m_name;

        // used for loading from one-image-per-frame
        protected List<Texture2D> m_frames = null;

        // texture atlas data - used when loading from one-image-multiple-frames
        protected Texture2D m_sheet = null;
        /// <summary>
        /// One rectangle per frame in the sheet; index matches m_trim_offsets and m_dimensions.
        /// </summary>
        protected List<Rectangle> m_regions = null;

        // my managed content path
        protected int m_frame_count = 0;
        protected string m_source_path;

        public List<Vector2> m_trim_offsets;
        public List<Vector2> m_dimensions;

        // the count of loaded sprites, used to assign id's to new sprites
        protected static int sm_id_count;

        /// <summary>
        /// Defines a method for storing the individual frames of a sprite:
        /// Frames - One texture per entry in m_frames
        /// Raw - One texture and multiple entries in m_regions
        /// XML - XML markup defining animation frames in a texture atlas
        /// </summary>
        public enum SpriteType { Frames = 0, Raw, XML};
        protected SpriteType m_type = SpriteType.XML;
        #endregion
        #region functions
        // Creates a sprite from the loaded XML data
        internal Sprite(string Name, XElement SpriteNode, Texture2D Sheet)
        {
            m_sheet = Sheet;
            m_trim_offsets = new List<Vector2>();
            m_dimensions = new List<Vector2>();

            // IDs come from a static counter shared by all sprites, so they are unique only within
            // one run.
            m_id = sm_id_count++;
            m_name = Name;

            m_regions = new List<Rectangle>();
            // Each child element is one frame, in document order; x, y, w and h are required and a
            // missing one throws.
            foreach (XElement e in SpriteNode.Elements())
            {
                double x = double.Parse(e.Attribute("x").Value);
                double y = double.Parse(e.Attribute("y").Value);
                double width = double.Parse(e.Attribute("w").Value);
                double height = double.Parse(e.Attribute("h").Value);

                Vector2 trim = Vector2.Zero;
                // oX and oY give where a trimmed region sits inside its full frame; they default
                // to 0 when trimming was not used.
                XAttribute attr = e.Attribute("oX"); if (attr != null) trim.X = int.Parse(attr.Value);
                attr = e.Attribute("oY"); if (attr != null) trim.Y = int.Parse(attr.Value);
                m_trim_offsets.Add(trim);

                Vector2 dim = Vector2.Zero;
                attr = e.Attribute("oW");
                // oW and oH give the untrimmed frame size; without them the region size is used,
                // so Width and Height report the full frame even when the packed image was
                // cropped.
                if (attr != null) dim.X = int.Parse(attr.Value); else dim.X = int.Parse(e.Attribute("w").Value);
                attr = e.Attribute("oH");
                if (attr != null) dim.Y = int.Parse(attr.Value); else dim.Y = int.Parse(e.Attribute("h").Value);
                m_dimensions.Add(dim);

                m_regions.Add(new Rectangle((int)x, (int)y, (int)width, (int)height));
                m_frame_count++;
            }
        }
        #endregion
        #region accessors
        /// <summary>Gets the ID value of this sprite</summary>
        public int ID
        {
            get { return m_id; }
        }

        /// <summary>Gets the friendly name of this sprite</summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Gets the Content Path of this sprite
        /// </summary>
        public string ContentPath
        {
            get { return m_source_path; }
        }

        /// <summary>
        /// Gets the number of animation frames in this sprite
        /// </summary>
        public int FrameCount
        {
            get { return m_frame_count; }
        }

        public int FrameWidth(int Index)
        {
            // Out-of-range indices give -1 rather than throwing.
            if (Index < 0 || Index > m_frame_count - 1)
                return -1;

            return (int)(m_dimensions[Index].X);
        }
        public int FrameHeight(int Index)
        {
            if (Index < 0 || Index > m_frame_count - 1)
                return -1;

            return (int)(m_dimensions[Index].Y);
        }

        /// <summary>
        /// Returns the texture region that represents the given index
        /// </summary>
        public Rectangle Regions(int Index)
        {
            return m_regions[Index];
        }



        public Texture2D Sheet
        {
            get
            {
                return m_sheet;
            }
        }

        /// <summary>
        /// Returns this sprite's storage type
        /// </summary>
        public SpriteType Type { get { return m_type; } }
        #endregion
    }
}
