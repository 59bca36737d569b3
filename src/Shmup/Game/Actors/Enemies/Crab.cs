/*
 * Runs a walking crab enemy that stops near the right of the view, charges, then destroys itself
 * and launches three CrabBombs. Crab owns the bombs as children and fires them from Step when its
 * 50-step charge ends. Each bomb starts at the crab's centre and flies for up to 200 steps,
 * carried along with the camera, and starts fading early after it touches a surface. A crab above
 * y 320 is drawn upside down, and bombs launched below y 320 fly upward.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Lists;
using Engine.Graphics;
using Engine.Physics;
using static Engine.Utilities.Alarms;
using Engine.Utilities;

namespace Shmup.Game.Actors.Enemies
{
	class Crab : Enemy
	{
		protected enum Facing
		{
			Left,
			Right
		}

		private static int sm_crab_count = 0;

		#region Constants

		protected static float m_crab_speed = 8.0f;
		protected const float m_enemy_weight = 0.0f;

		#endregion

		#region Members

		protected Alarm m_hurt_alarm;
		/// <summary>
		/// Counts the charge steps left while m_blasting. While walking it keeps dropping below
		/// zero, so the walking branch of Step runs every step.
		/// </summary>
		protected int m_blast_delay;
		protected bool m_blasting;

		protected CrabBomb[] m_bombs;

		protected Facing m_facing;

		protected SoundEffect m_walk_1;
		protected SoundEffect m_walk_2;
		protected SoundEffect m_prepare;
		protected SoundEffect m_explode;
		protected SoundEffect m_shot;

		protected int m_last_frame;

		#endregion

		#region Constructors

		public Crab( string Parameters )
			: base( Parameters )
		{
			m_type = "Crab";
			m_hit_box = new BoundingBox( this, BoundingBox.BoxType.Hit, 135, 90, 130, 10 );
			m_player_collision = new BoundingBox( this, BoundingBox.BoxType.Hit, 135, 77, 130, 23 );
			Weight = m_enemy_weight;
			CurrentAnimation.SetSprite( SpriteManager.Get( "spr_crab" ) );
			CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.Repeat;
			CurrentAnimation.FrameDelay = 3.0f;
			m_max_shadow_scale = 0.6f;
			m_explosion_size = 0.9f;
			m_hurt_alarm = Alarms.New( "Crab_Hurt_" + sm_crab_count, 0, 0, 200 );
			m_points = 4000;

			m_bombs = new CrabBomb[ 3 ];
			for ( int i = 0; i < m_bombs.Length; ++i )
			{
				m_bombs[ i ] = new CrabBomb( this );
				m_children.Add( m_bombs[ i ] );
			}

			CurrentAnimation.Layer = 10;

			m_explode = SoundManager.Get( "sfx_Enemy_Explode" );
			m_shot = SoundManager.Get( "sfx_Bee_Shot" );
			m_walk_1 = SoundManager.Get( "sfx_Crab_Walk_1" );
			m_walk_2 = SoundManager.Get( "sfx_Crab_Walk_2" );
			m_prepare = SoundManager.Get( "sfx_Crab_Charge" );

			++sm_crab_count;
		}

		#endregion

		#region Methods

		public override void Step( GameTime gameTime )
		{
			if ( m_blasting )
			{
				ToggleFlash( m_blast_delay );
			}
			else
			{
				if ( !m_hurt_alarm.IsDone )
					ToggleFlash( m_hurt_alarm.Remaining.TotalMilliseconds );
				else
				{
					if ( m_flashing )
						ToggleFlash( 0 );
				}
			}

			// Adding the camera's movement keeps the charging crab fixed on screen.
			if ( m_blasting )
				m_game_pos.X += CameraManager.ActiveDelta.X;

			// Example: the charge sets m_blast_delay to 50, and fifty decrements later it reaches
			// 0 and the crab explodes.
			if ( --m_blast_delay <= 0 )
			{
				if ( m_blasting )
				{
					EffectsHandler.Create( Center.X, Center.Y, m_explosion_size, EffectsHandler.EffectType.Explosion );
					SoundManager.Play( m_explode );

					Enabled = false;
					HitBox.Enabled = false;

					// The bombs fire down-left, straight down and down-right; CrabBomb.Initialise
					// sends them upward when launched below y 320.
					m_bombs[ 0 ].Initialise( "-1,1" );
					m_bombs[ 1 ].Initialise( "0,1" );
					m_bombs[ 2 ].Initialise( "1,1" );

					SoundManager.Play( m_shot );

				}
				else
				{
					if ( m_last_frame != CurrentAnimation.CurrentFrame )
					{
						if ( CurrentAnimation.CurrentFrame % 2 == 0 )
							SoundManager.Play( m_walk_1 );
						else
							SoundManager.Play( m_walk_2 );
					}
					m_last_frame = CurrentAnimation.CurrentFrame;

					// Charging starts while the crab's centre is between 480 and 500 units right
					// of the camera location.
					if ( Center.X - CameraManager.m_active.m_location.X > 480.0f && Center.X - CameraManager.m_active.m_location.X < 500.0f )
						m_blasting = true;

					if ( m_blasting )
					{
						m_blast_delay = 50;

						m_speed.X = 0;

						CurrentAnimation.SetSprite( SpriteManager.Get( "spr_crab_sit" ) );
						CurrentAnimation.OnFinish = Animation.Finish.None;
						SoundManager.Play( m_prepare );
					}
				}
			}

			base.Step( gameTime );
		}

		public override void Initialise( string Parameters )
		{
			// Speed must be set before ParseInitParams, which adds the scroll speed for a
			// right-facing crab; the other order would overwrite that sum.
			m_speed.X = m_crab_speed;

			ParseInitParams( Parameters );
			Enabled = true;

			for ( int i = 0; i < m_bombs.Length; ++i )
				m_bombs[ i ].Enabled = false;

			CurrentAnimation.SetSprite( SpriteManager.Get( "spr_crab" ) );
			CurrentAnimation.OnFinish = Animation.Finish.Repeat;
			CurrentAnimation.Rotation = 0.0f;
			CurrentAnimation.Play();
			CurrentAnimation.FrameDelay = 7.0f;
			m_last_frame = 0;

			HitBox.Enabled = true;
			m_blast_delay = 0;
			m_blasting = false;

			m_health = 15;
			Weight = m_enemy_weight;
			base.Initialise( Parameters );
		}

		public override void ParseInitParams( string Params )
		{
			// Parameters are "x,y" with an optional third value "Right". float.Parse throws if x
			// or y is missing or cannot be parsed.
			string[] vars = Params.Split( ',' );
			m_game_pos.X = float.Parse( vars[ 0 ] );
			m_game_pos.Y = float.Parse( vars[ 1 ] );
			m_direction.X = -1;

			// A crab with y below 320 hangs upside down.
			if ( m_game_pos.Y < 320 )
				CurrentAnimation.Flip = SpriteEffects.FlipVertically;
			else
				CurrentAnimation.Flip = SpriteEffects.None;

			m_facing = Facing.Left;
			if ( vars.Length > 2 && vars[ 2 ].Trim() == "Right" )
			{
				CurrentAnimation.Flip |= SpriteEffects.FlipHorizontally;
				m_direction.X = 1;
				m_speed.X += VariableSettings.ScrollSpeed;
				m_facing = Facing.Right;
			}

			base.ParseInitParams( Params );
		}

		public override void TakeHit( float Damage, Vector2 Location )
		{
			// Unlike Android, every hit counts and restarts the flash; there is no grace window.
			m_hurt_alarm.ReStart();
			m_health -= Damage;
			if ( m_health <= 0 )
			{
				m_speed = Vector2.Zero;

				DropSoul( Center );

				AwardScore();

				EffectsHandler.Create( Center.X, Center.Y, m_explosion_size, EffectsHandler.EffectType.Explosion );
				EffectsHandler.Create( Center.X + 100.0f, Center.Y, m_explosion_size, EffectsHandler.EffectType.Robot_Death );
				SoundManager.Play( m_explode );

				Enabled = false;
				HitBox.Enabled = false;
			}

			base.TakeHit( Damage, Location );
		}

		public void DropSmoke()
		{
			int smoke_count = RandomNumber.GetInt( 3, 5 );
			for ( int i = 0; i < smoke_count; ++i )
			{
				Vector2 center = Center;
				float x = RandomNumber.GetFloat( center.X - 150.0f, center.X + 150.0f );
				float y = RandomNumber.GetFloat( center.Y - 100.0f, center.Y + 100.0f );

				EffectsHandler.Create( x, y, 1.0f, EffectsHandler.EffectType.Smoke, 7.0f );
			}
		}

		#endregion
	}

	/// <summary>
	/// A projectile launched by a Crab. It damages the player in the parent crab's name, counts its
	/// own life in steps, and swaps to a fading blast sprite when that life runs out.
	/// </summary>
	class CrabBomb : Actor
	{
		protected static int sm_crab_blast_count = 0;

		protected Crab m_parent;
		protected int m_life;
		protected int m_trail_interval;

		public CrabBomb( Crab Parent )
			: base( "obj_Crab_Bomb_" + sm_crab_blast_count )
		{
			m_parent = Parent;

			m_hit_box = new BoundingBox( this, BoundingBox.BoxType.Hit, 60.0f, 60.0f, 15.0f, 10.0f );
			m_bounding_box = new BoundingBox( this, BoundingBox.BoxType.Bounding, 60.0f, 60.0f, 15.0f, 10.0f );

			Weight = 0.0f;

			CurrentAnimation.SetSprite( SpriteManager.Get( "spr_crab_bomb" ) );
			CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.Repeat;
			CurrentAnimation.Pivot = new Vector2( 45.0f, 44.0f );
			CurrentAnimation.Layer = 99;

			m_basic_type = BasicTypes.Actor;

			++sm_crab_blast_count;
		}

		/// <summary>
		/// On hitting the player, it reports the parent crab as the enemy and disables itself. On
		/// touching a surface, it cuts its life to 1 so the next Step starts the fade.
		/// </summary>
		public override void HandleCollision( Collision Collision )
		{
			if ( Collision.Subject.Name == "obj_Player" )
			{
				( (Player)Collision.Subject ).HitEnemy( m_parent, Collision.Intersection, Collision.ApproachDirection );
				Enabled = false;
			}
			else if ( Collision.Subject.BasicType == BasicTypes.Surface && m_life > 1 )
			{
				m_life = 1;
			}

			base.HandleCollision( Collision );
		}

		public override void Step( GameTime gameTime )
		{
			// While life remains, the bomb moves with the camera and leaves an energy trail every
			// second step: the counter reaches 1, then 2, which fires the trail and resets it to
			// 0.
			if ( --m_life > 0 )
			{
				m_game_pos.X += CameraManager.ActiveDelta.X;

				if ( ++m_trail_interval > 1 )
				{
					EffectsHandler.Create( Center.X, Center.Y, 1.0f, EffectsHandler.EffectType.EnergyTrail, 3.0f );
					m_trail_interval = 0;
				}
			}
			else
			{
				// The fade starts only on the step where life is exactly 0, and negative values
				// after that do nothing. Example: a surface hit at life 150 sets it to 1, and the
				// next Step brings it to 0.
				if ( m_life == 0 )
				{
					CurrentAnimation.FrameDelay = 3;
					CurrentAnimation.OnFinish = Animation.Finish.Disappear;
					CurrentAnimation.SetSprite( SpriteManager.Get( "spr_Drone_Blast_fade" ) );

					m_hit_box.Enabled = false;
					m_bounding_box.Enabled = true;
				}
			}

			base.Step( gameTime );
		}

		public override void Initialise( string Parameters )
		{
			Center = new Vector2( m_parent.Center.X, m_parent.Center.Y );
			Enabled = true;
			HitBox.Enabled = true;
			BoundingBox.Enabled = true;
			m_life = 200;
			m_trail_interval = 0;

			string[] direction_string = Parameters.Split( ',' );
			float dir_x = float.Parse( direction_string[ 0 ] );
			float dir_y = float.Parse( direction_string[ 1 ] );

			m_direction.X = dir_x;
			m_direction.Y = dir_y;
			// The start point is the crab's centre, so a bomb launched below y 320 always flies
			// upward, whatever y was passed.
			if ( m_game_pos.Y > 320.0f )
				m_direction.Y = -1.0f;

			m_speed.X = 13;
			m_speed.Y = 13;

			CurrentAnimation.FrameDelay = 7.0f;
			CurrentAnimation.SetSprite( SpriteManager.Get( "spr_crab_bomb" ) );
			CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.Repeat;
			CurrentAnimation.Play();

			base.Initialise( Parameters );
		}
	}
}
