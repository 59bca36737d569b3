/*
 * Defines a rectangular collision surface: an Actor of the Surface basic type with zero weight
 * that gathers no collisions itself. It stays disabled until Initialise gives it a position and
 * size, and it is drawn only when it has a current animation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Engine.Graphics;
using Engine.Lists;
using Engine.Physics;
using Engine.Input;

namespace Engine.Objects
{
    public class Surface : Actor
    {
        protected float m_width;
        protected float m_height;
        
        protected static int sm_surfaces_created = 0;

        /// <summary>
        /// A static counter gives each surface a unique name: obj_surface_0, obj_surface_1 and so
        /// on. The box is built before any size is set, so it is 0 by 0 until Initialise.
        /// </summary>
        public Surface() : base("obj_surface_" + sm_surfaces_created)
        {
            m_basic_type = BasicTypes.Surface;
            sm_surfaces_created++;

            m_bounding_box = new BoundingBox(this, BoundingBox.BoxType.Bounding, Width, Height, 0, 0);
            m_get_collisions = false;
            m_weight = 0f;

            m_enabled = false;
            
        }

        public void Initialise( Vector2 StartLocation, float Width, float Height )
        {
            m_game_pos = StartLocation;
            m_width = Width;
            m_height = Height;

            m_bounding_box.Width = Width;
            m_bounding_box.Height = Height;

            m_enabled = true;
        }

        public override void Draw( SpriteBatch Sprites, GameTime gameTime )
        {
            if (CurrentAnimation != null)
            {
                base.Draw( Sprites, gameTime );
            }
        }

        public float Width   { get { return m_width; } }
        public float Height  { get { return m_height; } }       
    }
}
