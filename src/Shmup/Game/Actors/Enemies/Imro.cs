/*
 * An enemy that follows a fixed waypoint path laid relative to a start point. The start point
 * scrolls with the camera, and each new waypoint reached fires an ImroBlast, at most three per
 * run. The constructor builds the path, collision boxes, three blasts, a muzzle flash and jets,
 * and leaves the actor disabled. Initialise uses ParseInitParams for position and up/down variant,
 * resets health to 20 and restarts the path and shot count. TakeHit applies damage only outside
 * the hurt window. At zero health the Imro hides and drops its hit box but stays enabled, and Step
 * stops moving and firing it.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Lists;
using Engine.Physics;
using Engine.Graphics;
using Engine.Utilities;

using Shmup.Game.Objects;

#endregion

namespace Shmup.Game.Actors.Enemies
{
    class Imro : Enemy
    {
        #region "Declarations"

        /// <summary>
        /// Marks the hurt window: TakeHit ignores damage while it runs and Step flashes the sprite
        /// until it finishes.
        /// </summary>
        protected Alarms.Alarm m_hurt_alarm;
        /// <summary>
        /// Compared with the path's current waypoint each step to detect the step on which a new
        /// waypoint is reached.
        /// </summary>
        protected int m_last_waypoint;
        /// <summary>
        /// Index of the next blast to fire; Step only fires while it is below 3, which keeps it
        /// inside m_blasts.
        /// </summary>
        protected int m_current_blast;
        protected Vector2 m_start_pos;
        protected ImroBlast[] m_blasts;
        protected Path m_path;
        protected Vector2 m_gun_offset;  //Position of the gun to mount the start position of the blasts
        protected GameObject m_muzzle_flash;  //At the end of the gun to create the illusion of a gun-blast
        protected Vector2 m_muzzle_flash_offset;
        protected GameObject m_jets;
        protected Vector2 m_jets_offset;
        protected eDirection m_vertical_direction;  //Upward or downward preference for Imro
        protected Sprite[] m_fire_sequence;

        private SoundEffect m_sfx_blast;

        private static int sm_imro_count = 0;
        protected static int sm_imro_speed = 8;
        /// <summary>
        /// Waypoints shared by every Imro; ParseInitParams picks the path's MirrorY setting for the
        /// up or down variant.
        /// </summary>
        protected static Vector2[] sm_vectors = new Vector2[] { new Vector2(130, 190), new Vector2(175, 390), new Vector2(130, 590), new Vector2(0, 800), new Vector2(0, 1200) };

        protected enum eDirection { Up, Down};
        
        #endregion

        public Imro(string Parameters) : base(Parameters)
        {
            m_type = "Imro";
            // Each instance gets its own Path object over the shared waypoint array, so their
            // progress is separate.
            m_path = new Path(sm_vectors);
            m_path.TurnRate = 0.2f;

            m_jets_offset = new Vector2(130, 160);

            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 120.0f, 140.0f, 90.0f, 40.0f);
            // A second, narrower box kept apart from the hit box used for shots.
            m_player_collision = new BoundingBox(this, BoundingBox.BoxType.Hit, 63.0f, 131.0f, 126.0f, 46.0f);
            Weight = 0;

            // Played as a sequence on each shot, recoil frame first, then back to the normal
            // sprite; Initialise resets to the normal sprite.
            m_fire_sequence = new Sprite[2];
            m_fire_sequence[0] = SpriteManager.Get("spr_imro_recoil");
            m_fire_sequence[1] = SpriteManager.Get("spr_imro");

            CurrentAnimation.SetSprite(m_fire_sequence[1]);
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.FrameDelay = 3;
            CurrentAnimation.Layer = 10;
            m_max_shadow_scale = 0.6f;

            m_explosion_size = 0.7f;

            // The instance count makes each alarm name unique; it is raised only at the end of the
            // constructor.
            m_hurt_alarm = Alarms.New("Imro_Hurt_" + sm_imro_count, 0, 0, 100, false);
            m_points = 500 * 10;

            m_blasts = new ImroBlast[3];
            for(int a=0; a < m_blasts.Length; a++)
            {
                m_blasts[a] = new ImroBlast(this);
                m_blasts[a].Enabled = false;
                Children.Add(m_blasts[a]);
            }

            // Offset from the centre where blasts spawn; the muzzle flash offset is derived from
            // it when firing.
            m_gun_offset = new Vector2(-100, -30);
            m_muzzle_flash_offset = m_gun_offset;
            m_muzzle_flash = new GameObject("obj_Imro_Muzzle_" + sm_imro_count);
            m_muzzle_flash.CurrentAnimation.Layer = CurrentAnimation.Layer + 1;
            Children.Add(m_muzzle_flash);

            m_jets = new GameObject("obj_Imro_Jets_" + sm_imro_count);
            m_jets.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Imro_Jets"));
            Children.Add(m_jets);
            m_jets.CurrentAnimation.Layer = -2;

            m_sfx_blast = SoundManager.Get("sfx_Imro_Blast");
            
            Enabled = false;  //Toggle via parent object (Attack Formation)
            sm_imro_count++;
        }

        public override void Step(GameTime gameTime)
        {
            // While the hurt alarm runs the flash is driven by its remaining milliseconds; once it
            // is done, a still-flashing sprite is switched off with a single call of 0.
            if (!m_hurt_alarm.IsDone)
            {
                ToggleFlash(m_hurt_alarm.Remaining.TotalMilliseconds);
            }
            else if (m_flashing)
            {
                ToggleFlash(0);
            }

            m_jets.Location = Location + m_jets_offset;

            if (m_health > 0)
            {
                // Moving the path's anchor by the camera's X delta keeps the flight pattern fixed
                // on screen horizontally as the level scrolls.
                m_start_pos.X += CameraManager.ActiveDelta.X;

                m_path.Step(Speed);  //pass in the speed property to ensure that the path turning rates match
                // Once the path is no longer active, Center is not overwritten from the path.
                if (m_path.Active)
                    Center = m_start_pos + m_path.CurrentPos;
                
                //Check to see if we've hit a new waypoint and are in a firing mode
                if (m_last_waypoint != m_path.CurrentWaypoint && m_current_blast < 3)
                {
                    // The flash sits 5 units left of the gun and is lowered by half the flash
                    // sprite's height.
                    m_muzzle_flash_offset.X = m_gun_offset.X - 5;
                    m_muzzle_flash_offset.Y = m_gun_offset.Y + (m_muzzle_flash.CurrentAnimation.Height / 2);
                    m_muzzle_flash.Location = m_game_pos + m_muzzle_flash_offset;

                    m_muzzle_flash.CurrentAnimation.Stop();
                    m_muzzle_flash.CurrentAnimation.Play();
                    m_muzzle_flash.CurrentAnimation.Visible = true;

                    // Post-increment fires the blast at the current index, then advances, so a run
                    // fires blasts 0, 1 and 2 on the first three waypoint changes.
                    m_blasts[m_current_blast++].Initialise(m_gun_offset);
                    // Stop then Play restarts the recoil sequence from its first frame even if a
                    // previous shot is still playing.
                    CurrentAnimation.SetSequence(m_fire_sequence, null);
                    CurrentAnimation.Stop();
                    CurrentAnimation.Play();

                    SoundManager.Play(m_sfx_blast);
                }

                //Keep the muzzle flash following the gun
                if (m_muzzle_flash.CurrentAnimation.IsPlaying)
                {
                    // Follows Location only while playing; the flash's Disappear finish hides it
                    // afterwards.
                    m_muzzle_flash.Location = Location + m_muzzle_flash_offset;
                }

                // Recorded after the firing check so the next step compares against this waypoint.
                m_last_waypoint = m_path.CurrentWaypoint;
            }

            base.Step(gameTime);
        }

        public override void Initialise(string Parameters)
        {
            // Must run first: it sets the start and game positions that the path and children rely
            // on.
            ParseInitParams(Parameters);

            Enabled = true;
            
            for (int a = 0; a < m_blasts.Length; a++)
            {
                m_blasts[a].Enabled = false;
            }

            CurrentAnimation.SetSprite(m_fire_sequence[1]);
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.Play();
          
            m_muzzle_flash.Location = m_muzzle_flash_offset;
            m_muzzle_flash.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Gun_Flash"));
            m_muzzle_flash.CurrentAnimation.OnFinish = Animation.Finish.Disappear;
            m_muzzle_flash.CurrentAnimation.Stop();
            m_muzzle_flash.CurrentAnimation.FrameDelay = 4;
            // The muzzle flash is set to disappear when it finishes and starts hidden; Step shows
            // and replays it on each shot.
            m_muzzle_flash.CurrentAnimation.Flip = SpriteEffects.FlipHorizontally;
            m_muzzle_flash.CurrentAnimation.Pivot = new Vector2(-100, 65);
            m_muzzle_flash.CurrentAnimation.Visible = false;

            m_jets.CurrentAnimation.Visible = true;
            m_jets.CurrentAnimation.FrameDelay = 3;
            m_jets.CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            m_jets.CurrentAnimation.Play();
           
            CurrentAnimation.Visible = true;

            HitBox.Enabled = true;

            // Health of 20 means, for example, four hits of 5 damage, each landing only after the
            // previous hurt window ends.
            m_health = 20;
            Weight = 0;

            // Restarting the path and zeroing both counters lets a reused Imro fly its route and
            // fire its three blasts again.
            m_path.Start();
            m_last_waypoint = 0;
            m_current_blast = 0;


            m_speed.X = sm_imro_speed;
            m_speed.Y = sm_imro_speed;

            base.Initialise(Parameters);
        }

        public override void ParseInitParams(string Params)
        {
            // Expects "x,y" with an optional third field; float.Parse throws on a malformed
            // number, and a missing field throws on indexing.
            string[] t = Params.Split(',');
            m_start_pos.X = float.Parse(t[0]);
            m_start_pos.Y = float.Parse(t[1]);

            //Default values
            m_vertical_direction = eDirection.Up;
            // Upward is the default; only an exact "Down" after trimming switches the vertical
            // direction and turns path mirroring off.
            m_direction.Y = -1;
            m_path.MirrorY = true;

            if (t.Length > 2 && t[2].Trim() == "Down")
            {
                m_vertical_direction = eDirection.Down;
                m_direction.Y = 1;
                m_path.MirrorY = false;
            }

            //Toss out any lingering positional difference to be sure everything's in place
            m_game_pos = m_start_pos;

            base.ParseInitParams(Params);
        }

        public override void TakeHit(float Damage, Vector2 Location)
        {
            // Hits during the hurt window skip this block and leave health unchanged; a surviving
            // hit restarts the window. Example: 20 health, 5 damage gives 15 and a new window.
            if (m_hurt_alarm.IsDone)
            {
                m_health -= Damage;
                if (m_health <= 0)
                {
                    // Zeroing speed and hiding the sprites leaves the blasts flying; the health
                    // check in Step stops further path movement and firing.
                    m_speed = Vector2.Zero;
                    DropSoul(Center);
                    AwardScore();

                    EffectsHandler.Create(Location.X, Location.Y, m_explosion_size, EffectsHandler.EffectType.Explosion);
                    HitBox.Enabled = false;  //Turn off the hitbox, rather than Disabling the Actor, so the remaining blasts can fly around this level
                    CurrentAnimation.Visible = false;
                    m_jets.CurrentAnimation.Visible = false;
                }
                else
                {
                    m_hurt_alarm.ReStart();
                }
            }

            base.TakeHit(Damage, Location);
        }

        #region ImroBlast

        /// <summary>
        /// A spinning projectile that flies left from the parent's gun for 100 steps. It disables
        /// itself on touching the player, after reporting the hit against the parent Imro.
        /// </summary>
        protected class ImroBlast : Actor
        {
            protected Imro m_parent;
            protected Player m_player_ref;
            protected static int sm_imro_laser_count = 0;
            protected int m_life;
            
            
            public ImroBlast(Imro Parent) : base("obj_imro_blast")
            {
                m_parent = Parent;
                m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 45.0f, 45.0f, 0.0f, 0.0f);
                Weight = 0;  //oh, sweet mercy, please don't let any old falling ground hit these!

                CurrentAnimation.SetSprite(SpriteManager.Get("spr_imro_laser"));
                CurrentAnimation.FrameDelay = 3;
                CurrentAnimation.Layer = 99;
                CurrentAnimation.Rotation = 0;
                CurrentAnimation.Pivot = new Vector2(CurrentAnimation.Width / 2, CurrentAnimation.Height / 2);
                m_basic_type = GameObject.BasicTypes.Actor;

                sm_imro_laser_count++;
            }

            public override void HandleCollision(Collision Collision)
            {
                if (Collision.Subject.Name == "obj_Player")
                {
                    ((Player)Collision.Subject).HitEnemy(m_parent, Collision.Intersection, Collision.ApproachDirection);
                    // Pop shows a bullet flash at the blast's centre and disables it.
                    Pop(Center.X, Center.Y);
                }

                base.HandleCollision(Collision);
            }

            public override void Step(GameTime gameTime)
            {
                // With a life of 100 the blast is disabled on its 101st step.
                if ((--m_life) < 0)
                    Enabled = false;
                else
                {
                    // Spins 35 degrees a step; past 6.3 radians, 6.3 is subtracted to keep the
                    // rotation bounded.
                    if ((CurrentAnimation.Rotation += MathHelper.ToRadians(35.0f)) > 6.3f)  //In radians to set the direction
                        CurrentAnimation.Rotation -= 6.3f;
                }

                base.Step(gameTime);
            }


            public void Initialise(Vector2 Offset)
            {
                Enabled = true;
                // Spawns at the parent's centre plus the gun offset passed by Imro's Step.
                Center = m_parent.Center + Offset;

                m_player_ref = (Player)ObjectManager.GetObject("obj_Player");

                m_direction.X = -1;  //only left-firing lasers
                m_direction.Y = 0;
                // Both speed components are 15, but with the Y direction at 0 only horizontal
                // movement results.
                m_speed = new Vector2(15);

                m_life = 100;

                base.Initialise("");
            }

            public void Pop(float PopX, float PopY)
            {
                EffectsHandler.Create(Center.X, Center.Y, 1.0f, EffectsHandler.EffectType.Bullet_Flash);
                Enabled = false;
            }
        }

        #endregion
    }
}
