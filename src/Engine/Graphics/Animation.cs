using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Engine.Lists;
using Engine.Physics;

namespace Engine.Graphics
{
    /// <summary>
    /// Controls animation of a sprite
    /// </summary>
    public class Animation
    {
        #region members
        // controls the Sprite object being animated
        private Sprite m_sprite;

        // Allows animation sequencing
        private Sprite[] m_sequence = null;
        /// <summary>
        /// Index into m_sequence; it only has meaning while m_sequence is not null.
        /// </summary>
        private int m_curr_sprite = 0;

        // per frame delay
        private float m_frame_delay;
        /// <summary>
        /// One delay per sequence entry; when set, it replaces m_frame_delay each Step.
        /// </summary>
        private float[] m_sprite_sequence_delays = null;

        // action to perform when the last frame has been reached
        public enum Finish { None = 0, Repeat, Disappear };
        private Animation.Finish m_on_finish = Finish.None;

        public enum AnimationPositioning
        {
            Center,
            TopLeft
        }
        /// <summary>
        /// TopLeft draws from the object position; Center shifts the drawing by half the scaled
        /// width and height.
        /// </summary>
        private AnimationPositioning m_positioning = AnimationPositioning.TopLeft;

        // controls the visibility of the rendered sprite
        private bool m_visible = true;

        // controls whether the animation is playing
        private bool m_playing;

        // The number of seconds since the frame was last Advanced
        private float m_last_frame_change;

        // Xth Frame being displayed
        private int m_curr_frame;

        // z-index layer of this animation within its parent ObjectManager
        private int m_layer = 0;
        // stores dynamic draw layer value
        internal float m_draw_layer;

        // determines transparency overlay
        private bool m_transparent = false;

        // tweak variables
        public enum Modifier { None = 0, Reverse };
        Modifier m_modifier = Modifier.None;

        private float m_scale = 1.0f;
        private float m_rotation = 0.0f;
        private Vector2 m_pivot = Vector2.Zero;
        private SpriteEffects m_flip = SpriteEffects.None;

        // Colour Tint this animation
        private Color m_tint = Color.White;
        #endregion
        #region functions
        /// <summary>
        /// Constructor - sets the sprite object to use and the delay between frames
        /// </summary>
        public Animation(Sprite sprite, float FrameDelay)
        {
            SetSprite(sprite);
            m_frame_delay = FrameDelay;
            m_playing = true;
            m_last_frame_change = 0.0f;
        }

        /// <summary>
        /// Returns the number of frames of the active sprite
        /// </summary>
        /// <returns>The number of animation frames</returns>
        public int FrameCount
        {
            get { return m_sprite.FrameCount; }
        }

        /// <summary>Gets/sets the delay between animation frames</summary>
        public float FrameDelay
        {
            get { return m_frame_delay; }
            set { m_frame_delay = value; }
        }
        /// <summary>Gets the Animation's width (based on current frame)</summary>
        public int Width
        {
            get
            {
                // Width is the untrimmed frame size divided by LoadScale and multiplied by Scale;
                // for example 64 wide at LoadScale 2 and Scale 1.5 gives 48. It becomes -1-based
                // garbage if the frame index is out of range, since FrameWidth then returns -1.
                if (m_sequence == null)
                    return (int)(m_sprite.FrameWidth(m_curr_frame) / Renderer.LoadScale * m_scale);
                else
                    return (int)(m_sequence[m_curr_sprite].FrameWidth(m_curr_frame) / Renderer.LoadScale * m_scale);
            }
        }
        /// <summary>
        /// Gets the Animations height (based on current frame
        /// </summary>
        public int Height
        {
            get
            {
                if (m_sequence == null)
                    return (int)(m_sprite.FrameHeight(m_curr_frame) / Renderer.LoadScale * m_scale);
                else
                    return (int)(m_sequence[m_curr_sprite].FrameHeight(m_curr_frame) / Renderer.LoadScale * m_scale);
            }
        }

        /// <summary>
        /// Gets or Sets the action to perform when the sprite has reached the last frame
        /// </summary>
        public Animation.Finish OnFinish
        {
            get { return m_on_finish; }
            set { m_on_finish = value; }
        }
        public Vector2 Pivot
        {
            get
            {
                // The pivot is only used while rotated; with zero rotation it is Zero so the
                // drawing origin stays the top left.
                if (m_rotation != 0f)
                    return Vector2.Multiply(m_pivot, m_scale);
                else
                    return Vector2.Zero;
            }
            set { m_pivot = value; }
        }

        /// <summary>Is this animation playing?</summary>
        public bool IsPlaying
        {
            get { return m_playing; }
        }

        /// <summary>Start or resume playing this animation</summary>
        public void Play()
        {
            m_playing = true;

            // A Disappear animation hides itself on finishing, so replaying it has to show it
            // again.
            if (m_on_finish == Finish.Disappear)
                Visible = true;
        }
        /// <summary>Pause this animation</summary>
        public void Pause()
        {
            m_playing = false;
        }
        /// <summary>Stop this animation and set to the first frame</summary>
        public void Stop()
        {
            m_playing = false;
            // Stop rewinds to the starting frame of the current direction: 0 forward, the last
            // frame in reverse.
            if (m_modifier != Modifier.Reverse)
                m_curr_frame = 0;
            else
                m_curr_frame = FrameCount - 1;
        }

        /// <summary>Sets the Animation to use the passed sprite</summary>
        public int SetSprite(Sprite sprite)
        {
            // fail if the parameter is null
            if (sprite == null)
                return -1;

            // handle sprite sequences
            if (m_sequence != null)
            {
                // Setting a single sprite leaves any running sequence.
                m_sequence = null;
                m_curr_sprite = 0;
            }
            // ensures that non-repeating animations will render once only
            if (m_on_finish == Animation.Finish.Disappear)
                Visible = true;

            // don't waste time if we are overwriting with the same sprite
            if (m_sprite != null && m_sprite.Name == sprite.Name)
                return -1;

            // Prepare to use the new sprite
            if (sprite != null)
            {
                m_sprite = sprite;
                m_curr_frame = 0;
                return 1;
            }

            return -1;
        }
        public void SetSequence(Sprite[] Sequence, float[] FrameDelays)
        {
            if (FrameDelays != null)
            {
                // validate Delay array is the same length as Sequence array
                if (FrameDelays.Length != Sequence.Length)
                {
                    m_sprite_sequence_delays = null;
                    throw new Exception("Delay data was not the same length as sequence data");
                }
                m_sprite_sequence_delays = FrameDelays;
            }
            else
            {
                // A sequence without delays uses FrameDelay, not an earlier sequence's delays.
                m_sprite_sequence_delays = null;
            }

            m_sequence = Sequence;
            // Sequence must hold at least one sprite; the first entry becomes the active sprite
            // and playback starts at its first frame in the current direction.
            m_sprite = m_sequence[0];
            m_curr_sprite = 0;
            m_curr_frame = (m_modifier == Modifier.Reverse) ? m_sprite.FrameCount - 1 : 0;
        }

        /// <summary>Gets/sets the Modifier that this animation will run</summary>
        public Animation.Modifier ActiveModifier
        {
            get
            {
                return m_modifier;
            }
            set
            {
                m_modifier = value;
            }
        }

        /// <summary>
        /// Updates the animation controls
        /// </summary>
        /// <param name="gameTime">The time of the current game frame</param>
        public void Step(GameTime gameTime)
        {
            // add time since last frame
            m_last_frame_change += Physics.Physics.GameSpeed;

            // if in a sequence, set frame delay each frame
            if (m_sequence != null && m_sprite_sequence_delays != null)
                m_frame_delay = m_sprite_sequence_delays[m_curr_sprite];
            
            // if needed, proceed to next animation frame
            if (m_last_frame_change >= m_frame_delay)
            {
                // The counter resets to zero instead of carrying the excess, so a slow GameSpeed
                // step that overshoots loses the remainder.
                m_last_frame_change = 0;

                Sprite sprite;
                // get current sprite frames from animation or from sequence
                if (m_sequence == null)
                    sprite = m_sprite;
                else
                    sprite = m_sequence[m_curr_sprite];

                bool finished = false;

                if (m_modifier == Modifier.None)
                {
                    m_curr_frame++;
                    finished = m_curr_frame >= sprite.FrameCount;
                }
                else if (m_modifier == Modifier.Reverse)           {
                    m_curr_frame--;
                    finished = m_curr_frame < 0;
                }

                if (finished)
                {
                    // A single sprite follows OnFinish; a sequence ignores OnFinish and moves on
                    // to its next sprite.
                    if (m_sequence == null)
                        switch (m_on_finish)
                        {
                            case Finish.Repeat:
                                if (m_modifier == Modifier.None)
                                    m_curr_frame = 0;
                                else if (m_modifier == Modifier.Reverse)
                                    m_curr_frame = FrameCount - 1;
                                break;
                            case Finish.Disappear:
                                // keep the last frame rendered
                                m_curr_frame = FrameCount - 1;
                                // don't render the sprite
                                Visible = false;
                                // Stop any further frame advances
                                m_playing = false;
                                break;
                            default:
                                // Finish.None holds on the final frame by stepping back one, then
                                // stops playing.
                                if (m_modifier == Modifier.None)
                                    m_curr_frame--;
                                else if (m_modifier == Modifier.Reverse)
                                    m_curr_frame++;
                                m_playing = false;
                                break;
                        }        
                    else
                    {
                        // Advance to next sprite in the sequence
                        m_curr_sprite++;

                        // see if animation has finished playing
                        if (m_curr_sprite >= m_sequence.Length)
                        {
                            // if needed, prepare underlying Sprite for looping it's sequence
                            m_sprite = m_sequence[m_curr_sprite - 1];
                            if (m_sprite_sequence_delays != null)
                                m_frame_delay = m_sprite_sequence_delays[m_curr_sprite - 1];
                            m_curr_frame = 0;

                            // dereference the sequence
                            m_sequence = null;
                        }
                        else if (m_modifier == Modifier.Reverse)
                            m_curr_frame = m_sequence[m_curr_sprite].FrameCount - 1;
                        else
                            m_curr_frame = 0;
                    }
                }
            }
        }
        #endregion
        #region accessors
        /// <summary>Gets/Sets the Sprite that this animation controls</summary>
        public Sprite Sprite
        {
            get
            {
                if (m_sequence == null)
                    return m_sprite;
                else
                    return m_sequence[m_curr_sprite];
            }

            set
            {
                m_sprite = value;
            }
        }
        /// <summary>Gets/Sets the frame of the animation currently being rendered</summary>
        public int CurrentFrame
        {
            get { return m_curr_frame; }
            set
            {
                // Out-of-range frames are ignored rather than clamped.
                if (value >= 0 && value < m_sprite.FrameCount)
                    m_curr_frame = value;
            }
        }
        /// <summary>Gets/Sets the sprite of the animation sequence currently being rendered</summary>
        public int CurrentSprite
        {
            get { return m_curr_sprite; }
            set
            {
                // Changing the sequence sprite restarts it at frame 0.
                if (value >= 0 && value < m_sequence.Length)
                {
                    m_curr_sprite = value;
                    m_curr_frame = 0;
                }
            }
        }

        /// <summary>Gets/sets the renderer layer that this animation will reside on</summary>
        public int Layer
        {
            get { return m_layer; }
            set
            {
                // if we are changing the layer of this, flag the layer list as unsorted
                if (m_layer != value)
                {
                    // Any layer change marks the object list for re-sorting before the next draw
                    // order is used.
                    ObjectManager.NeedSort = true;
                    m_layer = value;
                }
            }
        }

        /// <summary>Determines whether this animation can be rendered as semi-transparent</summary>
        public bool Transparent
        {
            get { return m_transparent; }
            set { m_transparent = value; }
        }
        /// <summary>Gets/Sets the scale of the animation being rendered</summary>
        public float Scale
        {
            get { return m_scale; }
            set { m_scale = value; }
        }
        /// <summary>Gets/Sets the rotation of the animation being rendered</summary>
        public float Rotation
        {
            get { return m_rotation; }
            set { m_rotation = value; }
        }
        /// <summary>Gets/sets the current tint value for this animation</summary>
        public Color Tint { get { return m_tint; } }
        /// <summary>
        /// Keeps the current alpha; only red, green and blue change.
        /// </summary>
        public void SetColour(byte R, byte G, byte B)
        {
            m_tint.R = R;
            m_tint.G = G;
            m_tint.B = B;
        }
        public void SetColour(Color Colour)
        {
            m_tint = Colour;
        }
        /// <summary>
        /// Alpha survives the renderer fade, which scales only the colour channels.
        /// </summary>
        public void SetAlpha(byte A)
        {
            m_tint.A = A;
        }

        /// <summary>Gets/Sets the SpriteEffects to apply to the animation being rendered</summary>
        public SpriteEffects Flip
        {
            get { return m_flip; }
            set { m_flip = value; }
        }
        /// <summary>Gets/Sets whether this animation will be rendered to screen</summary>
        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; }
        }
        public AnimationPositioning Positioning
        {
            get
            {
                return m_positioning;
            }
            set
            {
                m_positioning = value;
            }
        }
        #endregion
    }
}
