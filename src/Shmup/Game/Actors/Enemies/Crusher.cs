/*
 * Drives a moving solid platform that is drawn as tiled block sprites. A Surface child gives it
 * collision. Each Step copies the crusher's position to that surface, stops at an optional
 * destination, and lays up to three block objects over the surface in 240-unit tiles. Touching
 * another surface deeply enough zeroes m_block_speed, and Step applies that every step afterwards.
 */
using System;
using Microsoft.Xna.Framework;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Physics;

namespace Shmup.Game.Actors.Enemies
{
	class Crusher : Enemy
	{
		#region Constants

		protected const int m_block_dim = 240;
		protected const int m_block_offset_x = -40;
		protected const int m_block_offset_y = -40;

		#endregion

		#region Members

		private static int sm_crushers_count = 0;

		protected Surface m_surface;
		protected GameObject[] m_blocks;

		/// <summary>
		/// The y position where motion stops; -1 means no destination.
		/// </summary>
		protected float m_destination;
		protected float m_block_speed;

		#endregion

		#region Constructors

		public Crusher( string Parameters )
			: base( Parameters )
		{
			m_bounding_box = new BoundingBox( this, BoundingBox.BoxType.Bounding, 240.0f, 240.0f, 0.0f, 0.0f );
			m_surface = new Surface();
			m_children.Add( m_surface );

			++sm_crushers_count;
			m_stop_bullet = false;

			m_blocks = new GameObject[ 3 ];
			for ( int i = 0; i < m_blocks.Length; ++i )
			{
				m_blocks[ i ] = new GameObject( "obj_Crusher_" + sm_crushers_count.ToString() + "_Block_" + i.ToString() );

				m_blocks[ i ].CurrentAnimation.SetSprite( Engine.Lists.SpriteManager.Get( "spr_mover" ) );
				m_blocks[ i ].CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.Repeat;
				m_blocks[ i ].CurrentAnimation.FrameDelay = 10.0f;
				m_blocks[ i ].CurrentAnimation.Layer = 10;
				m_blocks[ i ].CurrentAnimation.Play();

				m_blocks[ i ].Enabled = false;

				m_children.Add( m_blocks[ i ] );
			}

			m_type = "Crusher";
			m_name = m_type;
			// The crusher keeps no soul object.
			Engine.Lists.ObjectManager.Remove( m_soul );
			m_soul = null;
			m_weight = 0.0f;
		}

		#endregion

		#region Methods

		public override void Step( GameTime gameTime )
		{
			// Speed is rebuilt from m_block_speed on both axes each step. A zero from
			// HandleCollision therefore lasts, and the destination stop below holds only while the
			// crusher is past the destination.
			m_speed.X = m_block_speed;
			m_speed.Y = m_speed.X;

			m_surface.Location = m_game_pos;

			if ( m_destination != -1 )
			{
				// Moving up stops once y is above the destination, and moving down once the bottom
				// passes it. Example moving down: y 100, height 240, destination 300 gives 340 >
				// 300, so speed becomes zero.
				if ( m_direction.Y == -1 )
				{
					if ( m_game_pos.Y < m_destination )
						m_speed = Vector2.Zero;
				}
				else if ( m_direction.Y == 1 )
				{
					if ( m_game_pos.Y + m_surface.Height > m_destination )
					{
						m_speed = Vector2.Zero;
					}
				}
			}

			UpdateBlocks();

			base.Step( gameTime );
		}

		public override void HandleCollision( Collision Collision )
		{
			if ( Collision.Subject.BasicType == BasicTypes.Surface && Collision.Subject != m_surface )
			{
				// The Crusher stops for good only when the overlap is at least one step's travel,
				// so glancing contacts do not halt it. Its own surface always overlaps it and is
				// not counted.
				if ( Math.Abs( Collision.Intersection.Y ) >= m_speed.Y )
					m_block_speed = 0;
			}
		}

		protected void UpdateBlocks()
		{
			// Tile counts are rounded up. A 480 by 240 surface gives 2 by 1 tiles, at x offsets
			// -40 and 200.
			int blocks_x = (int)Math.Ceiling( m_surface.Width / m_block_dim );
			int blocks_y = (int)Math.Ceiling( m_surface.Height / m_block_dim );
			int block_count = 0;

			for ( int y = 0; y < blocks_y; ++y )
			{
				for ( int x = 0; x < blocks_x; ++x )
				{
					m_blocks[ block_count ].X = ( x * m_block_dim ) + m_block_offset_x + m_game_pos.X; ;
					m_blocks[ block_count ].Y = ( y * m_block_dim ) + m_block_offset_y + m_game_pos.Y;
					m_blocks[ block_count ].Enabled = true;

					// Only three blocks exist, so any later tiles keep moving the last block, and
					// it ends up on the final tile.
					if ( block_count < m_blocks.Length - 1 )
						block_count++;
				}
			}
		}

		public override void Initialise( string Parameters )
		{
			Enabled = true;

			for ( int i = 0; i < m_blocks.Length; ++i )
				m_blocks[ i ].Enabled = false;

			// The format is "x,y,width,height,dirX,dirY,speed[,destination]" and needs at least
			// seven values. Single.TryParse sets any value that fails to parse to 0.
			string[] parameters = Parameters.Split( ',' );
			Single.TryParse( parameters[ 0 ], out m_game_pos.X );
			Single.TryParse( parameters[ 1 ], out m_game_pos.Y );
			float width = 0;
			float height = 0;
			Single.TryParse( parameters[ 2 ], out width );
			Single.TryParse( parameters[ 3 ], out height );
			Single.TryParse( parameters[ 4 ], out m_direction.X );
			Single.TryParse( parameters[ 5 ], out m_direction.Y );
			Single.TryParse( parameters[ 6 ], out m_block_speed );
			m_speed.X = m_block_speed;
			m_speed.Y = m_speed.X;

			m_destination = -1;
			if ( parameters.Length > 7 )
				Single.TryParse( parameters[ 7 ], out m_destination );

			m_surface.Initialise( m_game_pos, width, height );
			m_bounding_box.Width = width;
			m_bounding_box.Height = height;

			CurrentAnimation.Layer = 10;
			CurrentAnimation.Visible = false;

			ScoreKeeper.MaxEnemies--;

			UpdateBlocks();
			BoundingBox.Update();
			base.Initialise( Parameters );
		}

		#endregion
	}
}
