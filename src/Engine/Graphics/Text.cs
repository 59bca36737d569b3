using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Engine.Objects;
using Engine.Lists;

namespace Engine.Graphics
{
    /// <summary>
    /// Defines a variable-length text string.
    /// </summary>
	public class Text : GameObject
    {
        #region members
        // font defines type of characters displayed for this text
        protected SpriteFont m_sprite_font;
        // variable length text handler
        protected StringBuilder m_text;

        // colour and alpha defines draw color of the text
        protected Color m_colour;
        protected float m_alpha;
        #endregion
        #region functions
        /// <summary>Creates and sets up the text object</summary>
        public Text(SpriteFont Font, String Name, int TextLength) : base(Name)
        {
            m_sprite_font = Font;
            // The base constructor already took an ID, so each Text uses two IDs from the shared
            // counter.
            m_id = GameObject.sm_id_count++;
            m_name = Name;
            m_alpha = 1.0f;
            m_colour = Color.White;
            m_basic_type = BasicTypes.Text;
            // A length of 0 gives an unlimited builder; otherwise capacity and maximum are both
            // TextLength, so longer text throws on append.
            if (TextLength == 0)
                m_text = new StringBuilder();
            else
                m_text = new StringBuilder(TextLength, TextLength);
            Location = Vector2.Zero;
        }
        #endregion

        #region accessors
        public SpriteFont Font
        {
            get { return m_sprite_font; }
            set { m_sprite_font = value; }
        }
        /// <summary>
        /// Gets the StringBuilder value of this Text object
        /// </summary>
        /// <returns>The object's text value</returns>
        public StringBuilder GetBuilder()
        {
            return m_text;
        }

        /// <summary>
        /// Gets the string value of this Text object
        /// </summary>
        /// <returns>The object's string value</returns>
        public string GetValue()
        {
            return m_text.ToString();
        }

        /// <summary>
        /// Sets the StringBuilder value of this Text object
        /// </summary>
        /// <param name="Value">The int to use as the value</param>
        public void SetValue(int Value)
        {
            m_text.Clear();
            m_text.Append(Value);
        }

        public void SetValue(int Value, String Format)
        {
            m_text.Clear();
            m_text.AppendFormat(Format, Value);
        }

        /// <summary>
        /// Sets the StringBuilder value of this Text object
        /// </summary>
        /// <param name="Value">The string to use as the value</param>
        public void SetValue(String Value)
        {
            m_text.Clear();
            m_text.Append(Value);
        }

        /// <summary>
        /// Appends the StringBuilder value of this Text object
        /// </summary>
        /// <param name="Value">The int to append to value</param>
        public void AppendValue(int Value)
        {
            m_text.Append(Value);
        }

        /// <summary>
        /// Appends the StringBuilder value of this Text object
        /// </summary>
        /// <param name="Value">The int to append to value, in the custom format</param>
        public void AppendValue(int Value, String Format)
        {
            m_text.AppendFormat(Format, Value);
        }

        /// <summary>
        /// Appends the StringBuilder value of this Text object
        /// </summary>
        /// <param name="Value">The string to append to value</param>
        public void AppendValue(String Value)
        {
            m_text.Append(Value);
        }

        /// <summary>
        /// Appends the StringBuilder value of this Text object
        /// </summary>
        /// <param name="Value">The char to append to value</param>
        public void AppendValue(char Value)
        {
            m_text.Append(Value);
        }
        #endregion
        /// <summary>
        /// Draws the object
        /// </summary>
        /// <param name="Sprites">The SpriteBatch being drawn to</param>
        /// <param name="gameTime">The time since the last frame</param>
        public override void Draw(SpriteBatch Sprites, GameTime gameTime)
        {
            if (!Enabled)
                return;

            float renderScale = Renderer.RenderScale;
            float scale = Renderer.Scale;

            // determine where we want to draw
            Vector2 loc = m_game_pos;
            // Absolute text adds the camera back to cancel the camera translation.
            if (m_positioning == ObjectPositioning.Absolute)
                loc = m_game_pos + CameraManager.m_active.m_location;

            // scale position
            loc *= scale;

            // shift the text left and up by half the total width/height if Centered
            if (CurrentAnimation.Positioning == Animation.AnimationPositioning.Center)
            {
                // Centering measures the string at draw scale, so it includes render scale but not
                // load scale.
                Vector2 textLength = m_sprite_font.MeasureString(m_text) * CurrentAnimation.Scale * renderScale;
                loc -= textLength / 2;
            }

            // Resolve alpha and colour from Renderer and CurrentAnimation
            byte prevColorAlpha = m_colour.A;
            // Fade darkens only RGB; the text keeps its alpha.
            Color drawColor = Color.Multiply(m_colour, (1.0f - Renderer.Fade));
            drawColor.A = prevColorAlpha;

            Sprites.DrawString(m_sprite_font, m_text, loc, drawColor, CurrentAnimation.Rotation, Vector2.Zero, CurrentAnimation.Scale * renderScale, SpriteEffects.None, 0);
            
        }

        #region accessors
        /// <summary>
        /// Gets the current colour for this object
        /// </summary>
        public Color Colour
        {
            get { return m_colour; }
            set { m_colour = value; }
        }
        /// <summary>
        /// Sets the colour of the rendered frame in RGB.
        /// </summary>
        public void SetColour(byte R, byte G, byte B)
        {
            m_colour.R = R;
            m_colour.G = G;
            m_colour.B = B;
        }
        /// <summary>
        /// Sets the transparency of the rendered frame
        /// </summary>
        public void SetAlpha(byte A)
        {
            m_colour.A = A;
        }
        /// <summary>
        /// Gets the Width of the entire sequence as a whole
        /// </summary>
        public float Width
        {
            get
            {
                // Width and Height are in the same load-scale-free units as Animation.Width:
                // measured size divided by LoadScale times Scale.
                return (m_sprite_font.MeasureString(m_text) / Renderer.LoadScale * CurrentAnimation.Scale).X;
            }
        }
        /// <summary>
        /// Gets the Height of the entire sequence as a whole
        /// </summary>
        public float Height
        {
            get
            {
                return (m_sprite_font.MeasureString(m_text) / Renderer.LoadScale * CurrentAnimation.Scale).Y;
            }
        }
        #endregion
	}
}
