using System;
using System.Collections.Generic;
using Engine.Objects;
using Engine.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Engine.Lists;

namespace Engine.Objects
{
    /// <summary>
    /// Holds up to seven parallax layers drawn as tiled or single images that follow the active
    /// camera.
    /// </summary>
    public class BackGround : GameObject
    {
        public class Layer
        {
            protected Vector2 m_delta_total;

            protected Animation m_animation;

            /// <summary>
            /// How far does the layer move every frame
            /// </summary>
            protected Vector2 m_scroll_speed;

            protected Vector2 m_current_scroll;

            /// <summary>
            /// Where should we start the layer. This can be negative
            /// </summary>
            protected Vector2 m_location;

            /// <summary>
            /// Used to offset a non-looping background.
            /// </summary>
            protected Vector2 m_offset;

            /// <summary>
            /// Should we tile in the X-Axis
            /// </summary>
            protected bool m_tile_x;

            /// <summary>
            /// Should we tile in the Y-Axis
            /// </summary>
            protected bool m_tile_y;

            /// <summary>
            /// This is the scale that the layer is drawn at. Lower numbers mean a further away layer. Valid Range: 0.0f to 1.0f
            /// </summary>
            protected float m_depth;

            protected Vector2 m_start_pos;
            protected Vector2 m_end_pos;
            protected bool m_enabled;

            public Layer()
            {
                m_animation = new Animation(null, 7.0f);
                m_enabled = false;
            }
           
            public void Initialise(Sprite Image, Vector2 Location, Vector2 Offset, Vector2 ScrollSpeed, bool TileX, bool TileY, float Depth)
            {
                //one giant animation
                m_animation.SetSprite(Image);
                m_animation.Play();
                m_animation.OnFinish = Animation.Finish.Repeat;
                m_animation.FrameDelay = 5.0f;

                //set all the background options
                m_scroll_speed = ScrollSpeed;
                m_location = Location;
                m_offset = Offset;
                m_tile_x = TileX;
                m_tile_y = TileY;
                m_depth = Depth;

                // Starts from the camera's current position so the first delta does not jump the
                // layer.
                m_delta_total = CameraManager.m_active.m_location;//do this so it matches the camera
            }
            public void Update(GameTime gameTime, Vector2 CamDelta, float CamWidth, float CamHeight)
            {
                if (!m_enabled) { return; } 
                //we want the layer to move in the opposite direction to the camera
                //we do this mainly so the start and end positions of the layer offset by how much the camera is moving relative to the depth
                m_delta_total += CamDelta;
                float cam_x = m_delta_total.X;
                float cam_y = m_delta_total.Y;
                
                // The 10000 is added here and subtracted after depth scaling, so at Depth d the
                // start X is shifted by 10000 times (d - 1); at d = 1 it cancels.
                cam_x = cam_x + 10000f;
                
                //move the layer to its next position
                MainAnimation.Step(gameTime);
                int width = m_animation.Width;
                int height = m_animation.Height;
                m_current_scroll += m_scroll_speed;
                // Y scroll wraps at one image height; a tiled layer's X scroll wraps at one tile step
                // either way, so its start stays by the camera.
                if (m_current_scroll.Y > height)
                {
                    m_current_scroll.Y -= height;
                }
                float step_x = width + Location.X + Offset.X;
                if (TileX && m_current_scroll.X > step_x)
                {
                    m_current_scroll.X -= step_x;
                }
                else if (TileX && m_current_scroll.X < -step_x)
                {
                    m_current_scroll.X += step_x;
                }
                
                //calculate the layer draw start position
                float temp = 0.0f;
                temp = cam_x * Depth;
                temp += Location.X + m_current_scroll.X;
                temp -= 10000f;
                // Pulling the start back one tile plus gap keeps tiled layers covering the left
                // edge of the view, which is the camera's X without the 10000.
                if(TileX && temp > m_delta_total.X)//when tiling we want the layer to start outside the camera
                {
                    temp -= width + Location.X + Offset.X;
                }
                m_start_pos.X = temp;

                temp = cam_y * Depth;
                temp += Location.Y + m_current_scroll.Y;
                if (TileY && temp > cam_y)
                {
                    temp -= height + Location.Y + Offset.Y;
                }
                m_start_pos.Y = temp;
                
                //calculate the layer end position
                if (m_tile_x)
                {
                    m_end_pos.X = cam_x + Location.X + Offset.X + CamWidth;
                }
                else
                {
                    // A non-tiling layer draws once: the end is set just past one image width.
                    m_end_pos.X = m_start_pos.X + width + Location.X + 1;
                }
                if (m_tile_y)
                {
                    m_end_pos.Y = cam_y + Location.Y + Offset.Y + CamHeight;
                }
                else
                {
                    // A non-tiling Y layer ignores the camera and depth, so it stays fixed
                    // vertically on screen apart from its scroll.
                    m_start_pos.Y = Location.Y + m_current_scroll.Y;
                    m_end_pos.Y = m_start_pos.Y + height;
                }

            }
            public Animation MainAnimation { get { return m_animation; } }

            public Vector2 ScrollSpeed { get { return m_scroll_speed; } set { m_scroll_speed = value; } }
            public Vector2 Location { get { return m_location; } set { m_location = value; } }
            public Vector2 Offset { get { return m_offset; } set { m_offset = value; } }
            public bool TileX { get { return m_tile_x; } set { m_tile_x = value; } }
            public bool TileY { get { return m_tile_y; } set { m_tile_y = value; } }
            public float Depth { get { return m_depth; } set { m_depth = value; } }
            public Vector2 StartPos { get { return m_start_pos; } }
            public Vector2 EndPos { get { return m_end_pos; } }
            public Vector2 CurrentScroll { get { return m_current_scroll; }}
            public bool Enabled { get { return m_enabled; } set { m_enabled = value; } }
        }

        private List<Layer> m_layers;

        private bool m_isforeground;

        /// <summary>
        /// All seven layers exist from the start; AddLayer just enables the first free one.
        /// </summary>
        public BackGround(bool IsForeground) : base(null)
        {
            m_layers = new List<Layer>();
            //create the 7 layers of the background that we require
            for (int i = 0; i < 7; i++)
            {
                m_layers.Add(new Layer());
                m_layers[i].Enabled = false;
            }
            m_isforeground = IsForeground;                
        }

        public int AddLayer(Sprite Image, Vector2 Location, Vector2 Offset, Vector2 ScrollSpeed, bool TileX, bool TileY, float Depth)
        {
            for (int i = 0; i < m_layers.Count; i++)
            {
                if (m_layers[i].Enabled == false)
                {
                    m_layers[i].Initialise(Image,Location,Offset,ScrollSpeed,TileX,TileY,Depth);
                    m_layers[i].Enabled = true;
                    return i;
                }
            }
            // Returns the slot index, or -1 when all seven slots are in use.
            return -1;//insertion failed because the list is already full
        }

        public override void Step(GameTime GameTime)
        {
            //adjust the layer positions and offsets to match the camera as appropriate
            for (int i = 0; i < m_layers.Count; i++)
            {
                // Disabled layers return early inside Update, so their scroll does not advance.
                m_layers[i].Update(GameTime, CameraManager.m_active.m_delta, CameraManager.m_active.m_width, CameraManager.m_active.m_height);
            }
        }

        public override void Draw(SpriteBatch Sprites, GameTime gameTime)
        {
            float scale = Renderer.Scale;
            float rendScale = Renderer.RenderScale;
            float loadScale = Renderer.LoadScale;

            for (int i = 0; i < m_layers.Count; i++)
            {
                if (m_layers[i].Enabled)
                {
                    Layer current_layer = m_layers[i];
                    float width = current_layer.MainAnimation.Width;
                    float height = current_layer.MainAnimation.Height;
                    //this should never go negative
                    Vector2 curr_pos = Vector2.Zero;
                    Rectangle sourceRect = current_layer.MainAnimation.Sprite.Regions(current_layer.MainAnimation.CurrentFrame);
                    Vector2 trim_off = current_layer.MainAnimation.Sprite.m_trim_offsets[current_layer.MainAnimation.CurrentFrame];
                    Vector2 offsetFromCenter = Renderer.Offset;
                    // Trim offsets are stored at load scale; dividing brings them back to
                    // full-size units.
                    trim_off /= loadScale;

                    // Mirrors the trim inside the full frame so flipped images keep their
                    // position.
                    if (((int)current_layer.MainAnimation.Flip & (int)SpriteEffects.FlipHorizontally) == 1)
                    {
                        trim_off.X = current_layer.MainAnimation.Width * loadScale - trim_off.X - sourceRect.Width;
                    }
                    if (((int)current_layer.MainAnimation.Flip & (int)SpriteEffects.FlipVertically) == 2)
                    {
                        trim_off.Y = current_layer.MainAnimation.Height * loadScale - trim_off.Y - sourceRect.Height;
                    }

                    curr_pos.Y = current_layer.StartPos.Y;
                    while (curr_pos.Y < current_layer.EndPos.Y)
                    {
                        curr_pos.X = current_layer.StartPos.X;
                        while (curr_pos.X < current_layer.EndPos.X)
                        {
                            byte alpha = 0xFF;
                            // The colour darkens toward black as Renderer.Fade rises, with alpha
                            // kept opaque.
                            Color color = Color.Multiply(Color.White, (1.0f - Renderer.Fade));
                            color.A = alpha;
                            Vector2 drawPos = trim_off + (curr_pos - offsetFromCenter);
                            // Only X gets Renderer.Offset added back, so the horizontal centring
                            // offset cancels out while the vertical one stays subtracted.
                            drawPos.X = (float)Math.Round(drawPos.X) + Renderer.Offset.X;
                            drawPos.Y = (float)Math.Round(drawPos.Y);
                            drawPos = drawPos * scale;
                            float extra_scale = 0.0f;
                            // When scale is not 1, a small extra scale of RenderScale/100 is added
                            // to the draw scale.
                            if (scale != 1.0f) { extra_scale = Renderer.RenderScale/100f; };
                            Sprites.Draw(current_layer.MainAnimation.Sprite.Sheet, drawPos, current_layer.MainAnimation.Sprite.Regions(current_layer.MainAnimation.CurrentFrame), color, 0.0f, Vector2.Zero, rendScale + extra_scale, current_layer.MainAnimation.Flip, current_layer.Depth);

                            // This named layer steps 9 more units per tile when the extra scale is
                            // in use.
                            if ((extra_scale != 0.0f)&&(current_layer.MainAnimation.Sprite.Name == "bkg_Mist"))
                            {
                                if (m_isforeground)
                                {
                                    curr_pos.X += 9.0f;
                                }
                                else
                                {
                                    curr_pos.X += 9.0f;
                                }
                            }

                            // Tiles advance by image size plus Location and Offset, so these also
                            // set the gap between repeats.
                            curr_pos.X += (width + current_layer.Location.X + current_layer.Offset.X);
                        }//end while curr_pos X
                        curr_pos.Y += (height + current_layer.Location.Y + current_layer.Offset.Y);
                    }//end while curr_pos Y

                }//end if layer enabled
            }//end for
        }

        
        #region Properties

        public bool IsForeground { get { return m_isforeground; } }

        public List<Layer> Layers { get { return m_layers; } }
        #endregion
        public void Clear()
        {
            for (int i = 0; i < m_layers.Count; i++)
            {
                m_layers[i].Enabled = false;
            }
        }

    }
}
