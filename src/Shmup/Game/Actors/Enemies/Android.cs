/*
 * Runs a slow walking robot enemy that loses its two arms as its health falls. Android owns both
 * AndroidLimb objects as children. Each Step, an attached limb copies the robot's location,
 * TakeHit bursts the limbs off at set health levels, and Initialise resets them, so a reused
 * Android gets its arms back. Step plays the death sequence once and otherwise drives hurt
 * flashing and footstep sounds, while a burst limb scores and drops a soul of its own.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Engine.Graphics;
using Engine.Lists;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Physics;
using Engine.Utilities;
using static Engine.Utilities.Alarms;

namespace Shmup.Game.Actors.Enemies
{
	class Android : Enemy
	{
		/// <summary>
		/// Gives each instance's alarms a unique name; the constructor reads it before incrementing
		/// it at its end.
		/// </summary>
		private static int sm_android_count = 0;
		private static int sm_android_speed = 1;

		#region Constants

		protected const float m_enemy_weight = 15.0f;

		#endregion

		#region Members

		protected Alarm m_hurt_alarm;

		protected AndroidLimb[] m_limbs;
		protected bool m_dead;

		protected int m_last_frame;

		private Alarm m_death_alarm;

		protected SoundEffect m_walk_1;
		protected SoundEffect m_walk_2;
		protected SoundEffect m_explode;

		#endregion

		#region Constructors

		public Android( string Parameters ) : base( Parameters )
		{
			m_bounding_box = new BoundingBox( this, BoundingBox.BoxType.Bounding, 60, 195, 75.0f, 0.0f );
			m_hit_box = new BoundingBox( this, BoundingBox.BoxType.Hit, 60, 195, 75.0f, 0.0f );
			m_death_alarm = Alarms.New( "Android_Death_" + sm_android_count, 0, 3, 0, false );

			m_type = "Android";
			Weight = m_enemy_weight;
			CurrentAnimation.SetSprite( SpriteManager.Get( "spr_stormbot" ) );
			CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.Repeat;
			CurrentAnimation.Pivot = new Vector2( CurrentAnimation.Width / 2, CurrentAnimation.Height );
			CurrentAnimation.FrameDelay = 13.0f;
			m_explosion_size = 1.0f;
			m_hurt_alarm = Alarms.New( "Android_Hurt_" + sm_android_count, 0, 0, 200 );

			m_explode = SoundManager.Get( "sfx_Enemy_Explode" );
			m_walk_1 = SoundManager.Get( "sfx_Cyborg_Walk_1" );
			m_walk_2 = SoundManager.Get( "sfx_Cyborg_Walk_2" );

			// Index 0 is the left arm and index 1 the right; the health thresholds in TakeHit
			// depend on this order.
			m_limbs = new AndroidLimb[ 2 ];
			m_limbs[ 0 ] = new AndroidLimb( this, AndroidLimb.Limbs.ArmLeft );
			m_limbs[ 1 ] = new AndroidLimb( this, AndroidLimb.Limbs.ArmRight );

			m_children.Add( m_limbs[ 0 ] );
			m_children.Add( m_limbs[ 1 ] );

			m_points = 4000;

			++sm_android_count;
		}

		#endregion

		#region Methods

		public override void Step( GameTime gameTime )
		{
			if ( m_health <= 0.0f )
			{
				// Health stays at or below zero on later steps, so m_dead limits the soul, score,
				// explosions and sound to once per life; Initialise clears it again.
				if ( !m_dead )
				{
					DropSoul( Center );

					AwardScore();

					m_dead = true;
					HitBox.Enabled = false;
					EffectsHandler.Create( Center.X, Center.Y, m_explosion_size, EffectsHandler.EffectType.Explosion );
					EffectsHandler.Create( Center.X + 100.0f, Center.Y, m_explosion_size, EffectsHandler.EffectType.Robot_Death );
					SoundManager.Play( m_explode );
					CurrentAnimation.Visible = false;
				}
			}
			else if ( !m_dead )
			{
				// While the hurt alarm runs, body and limbs flash using its remaining time; after
				// it ends, a body still flashing is turned off with ToggleFlash(0).
				if ( !m_hurt_alarm.IsDone )
				{
					ToggleFlash( m_hurt_alarm.Remaining.TotalMilliseconds );
					foreach ( AndroidLimb limb in m_limbs )
						limb.ToggleFlash( m_hurt_alarm.Remaining.TotalMilliseconds );
				}
				else
				{
					if ( m_flashing )
					{
						ToggleFlash( 0 );
						foreach ( AndroidLimb limb in m_limbs )
							limb.ToggleFlash( 0 );
					}
				}

				// Footsteps sound only on the step where the frame changes, so a frame held for
				// several steps plays once, and not while the robot is more than 200 units off the
				// left of the screen.
				if ( m_last_frame != CurrentAnimation.CurrentFrame && ScreenPos.X > -200.0f )
				{
					if ( CurrentAnimation.CurrentFrame == 2 )
						SoundManager.Play( m_walk_1 );
					else if ( CurrentAnimation.CurrentFrame == 5 )
						SoundManager.Play( m_walk_2 );
				}

				m_last_frame = CurrentAnimation.CurrentFrame;
			}

			base.Step( gameTime );
		}

		public override void Initialise( string Parameters )
		{
			HitBox.Enabled = true;
			Enabled = true;
			m_death_alarm.ReStart();
			m_dead = false;

			float x = 0.0f;
			float y = 0.0f;
			string[] args = Parameters.Split( ',' );
			// Parameters are "x,y"; an unparsable x spawns at the right edge of the camera view,
			// an unparsable y at 0.
			if ( !Single.TryParse( args[ 0 ], out x ) )
				x = CameraManager.m_active.m_location.X + CameraManager.ActiveWidth;
			if ( !Single.TryParse( args[ 1 ], out y ) )
				y = 0.0f;

			X = x;
			Y = y;

			m_direction.X = -1;
			m_speed.X = sm_android_speed;

			CurrentAnimation.SetSprite( SpriteManager.Get( "spr_stormbot" ) );
			CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.Repeat;
			CurrentAnimation.Visible = true;
			CurrentAnimation.FrameDelay = 13.0f;
			CurrentAnimation.Play();
			m_last_frame = 0;

			for ( int i = 0; i < m_limbs.Length; ++i )
			{
				m_limbs[ i ].Reset();
				m_limbs[ i ].Enabled = true;
			}
			m_dead = false;

			m_health = 25;

			base.Initialise( Parameters );
		}

		public override void TakeHit( float Damage, Vector2 Location )
		{
			// Health drops only when the hurt alarm has finished, so hits during the flash window
			// do no damage.
			if ( m_hurt_alarm.IsDone )
			{
				m_hurt_alarm.ReStart();
				m_health -= Damage;

				// At most one limb bursts per hit. From 25 health, a 10-damage hit leaves 15 and
				// bursts the right arm, and a second leaves 5 and bursts the left. One 17-damage
				// hit leaves 8 and bursts the left arm first, and the right goes on the next
				// counted hit because the left is no longer attached.
				if ( m_health <= 10.0f && m_limbs[ 0 ].Attached )
					m_limbs[ 0 ].Burst( m_explode );
				else if ( m_health <= 20.0f && m_limbs[ 1 ].Attached )
					m_limbs[ 1 ].Burst( m_explode );
			}

			// Runs on every hit, even inside the hurt window, shifting the robot right by
			// sm_android_speed, against its -1 direction.
			m_game_pos.X += sm_android_speed;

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
	/// One detachable arm. While attached, Step places it at the owner's location, with the right
	/// arm 15 units higher; after Burst it spins 35 degrees per Step.
	/// </summary>
	class AndroidLimb : Enemy
	{
		public enum Limbs
		{
			ArmLeft,
			ArmRight
		}

		#region Constants

		protected const float m_enemy_weight = 10.0f;
		protected static float sm_limb_spin = MathHelper.ToRadians( 35.0f );

		#endregion

		#region Members

		protected Android m_owner;

		protected bool m_attached;

		protected Sprite m_limb_sprite;
		protected Limbs m_limb_type;

		#endregion

		#region Constructors

		public AndroidLimb( Android Owner, Limbs LimbType ) : base( null )
		{
			// The owner and limb sprite must be set before Reset below, which reads the owner's
			// frame delay and re-applies m_limb_sprite.
			m_owner = Owner;

			Weight = 0;

			m_limb_type = LimbType;
			switch ( LimbType )
			{
				case Limbs.ArmLeft:
					m_limb_sprite = SpriteManager.Get( "spr_stormbot_arm_left" );
					CurrentAnimation.Pivot = new Vector2( 60, 75 );
					CurrentAnimation.Layer -= 1;
					break;
				case Limbs.ArmRight:
					m_limb_sprite = SpriteManager.Get( "spr_stormbot_arm_right" );
					CurrentAnimation.Layer += 1;
					break;
			}
			CurrentAnimation.SetSprite( m_limb_sprite );
			CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.Repeat;
			Reset();
			m_points = 500;
			m_name = Owner.Name.Replace( "Android", "AndroidLimb" );
		}

		#endregion

		#region Methods

		public override void Step( GameTime gameTime )
		{
			if ( m_attached )
			{
				m_game_pos = m_owner.Location;
				if ( m_limb_type == Limbs.ArmRight )
					m_game_pos.Y -= 15.0f;
			}
			else
			{
				CurrentAnimation.Rotation += sm_limb_spin;
			}

			base.Step( gameTime );
		}

		public void Reset()
		{
			m_attached = true;

			CurrentAnimation.CurrentFrame = 0;
			CurrentAnimation.Rotation = 0.0f;
			CurrentAnimation.SetSprite( m_limb_sprite );
			CurrentAnimation.FrameDelay = m_owner.CurrentAnimation.FrameDelay;
			CurrentAnimation.OnFinish = Animation.Finish.Repeat;
			CurrentAnimation.Play();

			Weight = 0;

			// Each call adds one, and this includes the call from the constructor and the calls
			// from every Android.Initialise.
			ScoreKeeper.MaxEnemies++;
		}

		public void Burst( SoundEffect Burst )
		{
			m_attached = false;

			// Once m_attached is false, Step stops copying the owner's location. The limb is then
			// left with the force (15, -25) and weight 15 set below, and scores and drops its soul
			// at its position plus its pivot.
			CurrentAnimation.Stop();

			m_force.X = 15;
			m_force.Y = -25;

			Weight = 15;

			CurrentAnimation.Rotation = 1.0f;
			EffectsHandler.Create(
				m_game_pos.X + CurrentAnimation.Pivot.X,
				m_game_pos.Y + CurrentAnimation.Pivot.Y,
				0.5f,
				EffectsHandler.EffectType.Explosion
				);
			CurrentAnimation.Rotation = 0.0f;
			SoundManager.Play( Burst );

			DropSoul( m_game_pos + CurrentAnimation.Pivot );

			AwardScore();
		}

		#endregion

		#region Properties

		public bool Attached { get { return m_attached; } }

		#endregion
	}
}
