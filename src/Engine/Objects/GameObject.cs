using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Engine.Graphics;
using Engine.Lists;

namespace Engine.Objects
{
    /// <summary>
    /// Defines a base level object, used to describe renderable objects by default
    /// </summary>
    public class GameObject
    {
        #region members
        // unique ID and name value
        protected int m_id;
        protected string m_name;

        // hierarchical structure
        protected List<GameObject> m_children;
        private Animation m_animation;

        // positioning variables
        protected Vector2 m_game_pos;
        public enum ObjectPositioning { Relative = 0, Absolute };
        protected ObjectPositioning m_positioning = ObjectPositioning.Relative;

        protected bool m_enabled = true;

        // Determines how we want this object to interact with the engine
        public enum BasicTypes
        {
            Object = 0,
            Actor,
            Surface,
            Trigger,
            Text
        }
        protected BasicTypes m_basic_type = BasicTypes.Object;

        // static counter to assign ids to new GameObjects
        protected static int sm_id_count = 0;
        #endregion
        #region functions
        public GameObject(string Name)
        {
            // Initialise members
            m_animation = new Animation(null, 7.0f);
            m_children = new List<GameObject>();

            // Generate/use given ID/name
            m_id = sm_id_count++;
            // Unnamed objects get a name built from their ID, so such names are unique per run.
            if (Name == null)
                m_name = "obj_Untitled" + m_id;
            else
                m_name = Name;
        }
        /// <summary>Releases a GameObject's resources</summary>
        public virtual void Dispose()
        {
        }

        #region getters
        /// <summary>Gets the unique ID of this object</summary>
        public int ID
        {
            get { return m_id; }
        }
        /// <summary>Gets the basic type of this object</summary>
        public BasicTypes BasicType { get { return m_basic_type; } }

        /// <summary>Gets the friendly name of this object</summary>
        public string Name
        {
            get { return m_name; }
        }
        /// <summary>
        /// Gets or sets the positioning type of the GameObject
        /// </summary>
        public ObjectPositioning Positioning
        {
            get { return m_positioning; }
            set { m_positioning = value; }
        }
        #endregion
        #region runtime
        /// <summary>
        /// Performs frame time calculations, and any per-frame logic
        /// </summary>
        /// <param name="gameTime">The time since the last frame</param>
        public virtual void Step(GameTime gameTime)
        {
            // update animations
            if (CurrentAnimation != null && CurrentAnimation.IsPlaying && CurrentAnimation.Sprite != null)
                CurrentAnimation.Step(gameTime);
        }
        /// <summary>
        /// Passes the given SpriteBatch an instruction to draw this object
        /// </summary>
        /// <param name="Sprites">The active SpriteBatch being operated upon</param>
        /// <param name="gameTime">Used to time draw operations</param>
        public virtual void Draw(SpriteBatch Sprites, GameTime gameTime)
        {
            if (!Enabled)
                return;

            // get out if we dont have a sprite to display
            if (CurrentAnimation == null || CurrentAnimation.Sprite == null)
                return;

            // ignore if this object isn't visible
            if (!CurrentAnimation.Visible)
                return;

            // determine draw position values
            float render_scale = Renderer.RenderScale;
            float load_scale = Renderer.LoadScale;
            // The region is taken for the current frame of Sprite, which is the active sequence
            // sprite when one is playing.
            Rectangle regions = m_animation.Sprite.Regions(m_animation.CurrentFrame);

            // Flip Sprites if needed
            Vector2 offset = CurrentAnimation.Sprite.m_trim_offsets[CurrentAnimation.CurrentFrame];
            // Mirroring moves the trim offset to the opposite side of the full frame: a 64-wide
            // frame with a 40-wide region at oX 4 draws at 20 when flipped.
            if ((CurrentAnimation.Flip & SpriteEffects.FlipHorizontally) == SpriteEffects.FlipHorizontally)
                offset.X = (CurrentAnimation.Width * load_scale - offset.X - regions.Width);
            if ((CurrentAnimation.Flip & SpriteEffects.FlipVertically) == SpriteEffects.FlipVertically)
                offset.Y = (CurrentAnimation.Height * load_scale - offset.Y - regions.Height);

            // take scale and rotation values from the current frame
            float scale = m_animation.Scale;
            float fRotation = m_animation.Rotation;
            
            // determine where we want to rotate our drawing on
            Vector2 pivot = m_animation.Pivot;
            pivot *= load_scale;
            // While rotated, the pivot is moved back by the trim offset so rotation turns about
            // the same point of the full frame whatever was trimmed.
            if (pivot != Vector2.Zero && fRotation != 0)
                pivot -= offset;

            // translate the drawing to it's object co-ordinates
            offset *= scale;
            Vector2 loc = m_game_pos * load_scale;
            Vector2.Add(ref offset, ref loc, out offset);
            Vector2.Add(ref offset, ref pivot, out offset);
           
            // Move the drawing to be absolutely positioned (e.t. relative to View position)
            if (m_positioning == ObjectPositioning.Absolute)
            {
                Vector2 cam = CameraManager.m_active.m_location * load_scale;
                Vector2.Add(ref offset, ref cam, out offset);
            }

            // Shift the drawing to also be centered
            if (CurrentAnimation.Positioning == Animation.AnimationPositioning.Center)
            {
                offset.X = offset.X - CurrentAnimation.Width * load_scale / 2;
                offset.Y = offset.Y - CurrentAnimation.Height * load_scale / 2;
            }

            // finally scale the whole thing to the monitor size
            offset *= render_scale;
            float draw_scale = scale * render_scale;

            // Resolve alpha and colour from Renderer and CurrentAnimation
            byte prevColorAlpha = m_animation.Tint.A;
            // Tint colours fade with the renderer while alpha is kept, as with the clear colour.
            Color drawColor = Color.Multiply(m_animation.Tint, (1.0f - Renderer.Fade));
            drawColor.A = prevColorAlpha;

            // Width and Height are in untrimmed frame size, so the layer value from the animation
            // decides draw depth.
            Sprites.Draw(m_animation.Sprite.Sheet, offset, regions, drawColor, fRotation, pivot, draw_scale, CurrentAnimation.Flip, CurrentAnimation.m_draw_layer);
        }
        #endregion
        #region accessors
        /// <summary>
        /// Gets or sets this object's x-position
        /// </summary>
        public float X
        {
            get { return m_game_pos.X; }
            set { m_game_pos.X = value; }
        }
        /// <summary>
        /// Gets or sets this object's y-position
        /// </summary>
        public float Y
        {
            get { return m_game_pos.Y; }
            set { m_game_pos.Y = value; }
        }
        public Vector2 ScreenPos
        {
            get
            {
                Vector2 point;
                // Screen position is game position minus the camera for relative objects; absolute
                // objects are already in screen space.
                if (m_positioning == ObjectPositioning.Relative)
                    point = m_game_pos - CameraManager.m_active.m_location;
                else
                    point = Location;

                return point;
            }
        }
        /// <summary>
        /// Gets or sets the exact vector position of this object
        /// </summary>
        public virtual Vector2 Location
        {
            get { return m_game_pos; }

            set { m_game_pos = value; }
        }
        /// <summary>Gets or sets the vector position of this object's centre</summary>
        public virtual Vector2 Center
        {
            get
            {
                // return center of rendered frame if applicable
                if (CurrentAnimation.Sprite != null)
                    return new Vector2(m_game_pos.X + CurrentAnimation.Width / 2, m_game_pos.Y + CurrentAnimation.Height / 2);

                // otherwise, return the same as Location
                return m_game_pos;
            }
            set
            {
                // set drawing co-ordinates to new center if applicable
                if (CurrentAnimation.Sprite != null)
                    m_game_pos = value - new Vector2(CurrentAnimation.Width / 2, CurrentAnimation.Height / 2);
                else
                    m_game_pos = value;
            }
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set
            {
                // Enabling or disabling cascades through every child and their children.
                m_enabled = value;
                foreach (GameObject child in m_children)
                    child.Enabled = value;
            }
        }

        /// <summary>
        /// Gets the current animation for this object
        /// </summary>
        public Animation CurrentAnimation
        {
            get { return m_animation; }
        }

        /// <summary>
        /// Gets the child objects associated with this GameObject
        /// </summary>
        public List<GameObject> Children
        {
            get
            {
                return m_children;
            }
        }
        #endregion
        #endregion
    }
}
