using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using Engine.Graphics;
using Engine.Physics;
using Engine.Utilities;
using static Engine.Utilities.Alarms;
using static Engine.Core;
using Engine.Lists;

using Shmup.Game.Actors.Enemies;
using Engine.Objects;
using Engine.Input;

using BoundingBox = Engine.Objects.BoundingBox;

namespace Shmup.Game.Actors
{
    /// <summary>
    /// Player object
    /// </summary>
    public class Player : Actor, IControllable
    {
        #region FIELDS
        protected bool m_is_flying_in; //< Value indicating whether the player is flying in

        protected bool m_exit_level; //< Value indicating whether the player jetpack should be leaving the level

        protected Vector2 m_jets_offset; //< Offset of the jets relative to the position of the player

        protected Vector2 m_gun_position; //< Muzzle flash animation muzzle position

        protected Vector2 m_death_postion; //< Stores last death position


        protected bool m_dead; //< Value that stores whether the player is dead or not

        protected string m_death_source;

        protected bool m_up; //< Value indicating whether the player is acclerating upwards

        protected bool m_down; //< Value indicating whether the player is acclerating donwards

        protected bool m_can_boost; //< Value indicating if the player can boost atm


        protected float m_player_mod_bob; //< Amount by which the player should bob

        protected float m_curr_player_bob; //< Current amount of bob

        protected float m_max_player_bob; //< Amount of bob at max

        protected float m_vertical_speed; //< The updown speen of the player

        protected float m_acceleration; //< The amount by which the player should accelerate

        protected bool m_lock_acceleration; //< Value whether the acceleration will be locked to the current state

        protected bool m_is_boosting; //< Value indicating whether the player is currently boosting

        protected bool m_is_decelerating; //< Value indicating whether the player is current decelerating

        protected int m_invulnerable_time; // for flickering and display delays

        // Alarms
        protected Alarm m_display_data_alarm; //< Alarm for the time delay between showing updated sprite tinting values

        protected Alarm m_last_shot_alarm; //< Alarm for the player taking time in between each shot

        protected Alarm m_death_alarm; //< The amount of time in frames between death and appearance of the lost life screen

        // Gameobjects
        protected Shadow m_shadow; //< The shadow our player is casting

        protected GameObject m_muzzle_flash; //< left arm muzzle flash of player for gun

        protected GameObject m_muzzle_flash_2; // another muzzle flash from the right arm ( for powerup )

        protected GameObject m_jets; //< The rocket jet

        protected GameObject m_dust; //< The dust

        protected GameObject m_arms;

        protected Vector2 m_arms_offset;

        protected GameObject m_head;

        protected GameObject m_shield;

        protected static int m_mask_count = 20;

        protected Vector2 m_head_offset , m_fly_in_head_offset;

        protected Vector2 m_dust_offset;

        protected Vector2 m_shield_offset;

        protected Vector2 m_muzzle_flash_offset;

        protected Vector2 m_muzzle_flash_offset_2;

        protected float m_max_shadow_scale;

        protected bool m_is_shooting;

        protected int m_shot_touch_id;

        protected int m_boost_touch_id;

        protected int m_decelerate_delay;
        /// <summary>
        /// Bullet pool
        /// </summary>
        protected PlayerBullet[] m_bullets;

        /// <summary>
        /// The current bullet in the pool
        /// </summary>
        protected int m_current_bullet;

        /// <summary>
        /// Sounds for the shooting of the gun
        /// </summary>
        protected SoundEffect[] m_gun_shots;

        protected SoundEffect m_fly_in;

        protected SoundEffect m_sfx_death;

        protected Sprite m_spr_arms_idle;

        protected Sprite m_spr_arms_fire;

        protected Sprite m_spr_player_body;

        protected float m_shot_volume;

        protected int m_current_mask;
        #endregion

        #region METHODS
        /// <summary>
        /// Constructs our player object
        /// </summary>
        public Player()
            : base("obj_Player")
        {
            m_arms_offset.X = 95;
            m_arms_offset.Y = 47;
            m_arms = new GameObject("obj_Player_Arms");
            m_arms.CurrentAnimation.OnFinish = Animation.Finish.None;
            this.Children.Add(m_arms);

            m_head_offset.X = -12;
            m_head_offset.Y = -65;

            m_fly_in_head_offset.X = -38;
            m_fly_in_head_offset.Y = -83;
            m_head = new GameObject("obj_Player_Head");
            m_head.CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            m_head.CurrentAnimation.Play();
            this.Children.Add(m_head);

            m_shield_offset.X = 20;
            m_shield_offset.Y = 0;
            m_shield = new GameObject("obj_Player_Shield");
            m_shield.CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            m_shield.CurrentAnimation.Play();
            this.Children.Add(m_shield);

            m_current_mask = SaveLoadHelper.ActiveMaskID;

            m_dust_offset = new Vector2(-210, -70);

            // setup gun sound effect array
            m_gun_shots = new SoundEffect[2];

            // setup bounding and hit boxes
            m_bounding_box = new BoundingBox(this, BoundingBox.BoxType.Bounding, 90, 110, 70, 70);
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 60, 75, 90, 75);

            // setting up shadow object
            m_shadow = new Shadow(this);
            this.Children.Add(m_shadow);

            // setup muzzle flash
            m_muzzle_flash = new GameObject("obj_Player_Gun_Flash");
            m_muzzle_flash_2 = new GameObject("obj_Player_Gun_Flash_2");
            this.Children.Add(m_muzzle_flash);
            this.Children.Add(m_muzzle_flash_2);
            
            // setup jets
            m_jets = new GameObject("obj_Player_Jets");
            this.Children.Add(m_jets);

            // setup dust
            m_dust = new GameObject("obj_Player_Dust");
            this.Children.Add(m_dust);

            // setup alarms
            m_display_data_alarm = Alarms.New("Display_Sprite_Size", 0, 2, 0, false);
            // Last_Shot_Time gates the fire rate: GetInput fires only when it IsDone, and FireShot
            // restarts it after every shot.
            m_last_shot_alarm = Alarms.New("Last_Shot_Time", 0, 0, 150, false);
            m_death_alarm = Alarms.New("Death_Time", 0, 1, 0, false);

            // set layers for display
            this.CurrentAnimation.Layer = 20;
            // Layers run from jets (-2) and dust (-1) behind the body (20), up through head (21),
            // arms (22), shield and second flash (23) to the first flash (24) in front.
            m_jets.CurrentAnimation.Layer = this.CurrentAnimation.Layer - 22;
            m_muzzle_flash.CurrentAnimation.Layer = CurrentAnimation.Layer + 4;
            m_muzzle_flash_2.CurrentAnimation.Layer = CurrentAnimation.Layer + 3;
            m_head.CurrentAnimation.Layer = CurrentAnimation.Layer + 1;
            m_arms.CurrentAnimation.Layer = CurrentAnimation.Layer + 2;
            m_shield.CurrentAnimation.Layer = CurrentAnimation.Layer + 3;
            m_dust.CurrentAnimation.Layer = this.CurrentAnimation.Layer - 21;

            this.m_basic_type = GameObject.BasicTypes.Actor;

            // firing pool
            m_current_bullet = 0;
            m_bullets = new PlayerBullet[20];
            for (int i = 0; i < m_bullets.Length; i++)
            {
                m_bullets[i] = new PlayerBullet();
                this.m_children.Add(m_bullets[i]);
            }
        }

        /// <summary>
        /// Clean up and dispose of resources in use by the player object
        /// </summary>
        public override void Dispose()
        {
            // Alarms are registered by name in a shared table, so they must be removed here or the
            // names stay registered after the player goes away.
            Alarms.Remove(m_display_data_alarm.Name);
            Alarms.Remove(m_last_shot_alarm.Name);
            Alarms.Remove(m_death_alarm.Name);
        }

        /// <summary>
        /// Parameterized initialisation for the player, where Params should be in the format "X,Y"
        /// </summary>
        /// <param name="Params">The split-able string of variables for initialisation</param>
        public override void Initialise(string Params)
        {
            // Params must hold at least two comma-separated numbers; fewer throws on the index and
            // non-numeric text throws in float.Parse.
            string[] paramsArray = Params.Split(new char[] { ',' });
            m_game_pos.X = float.Parse(paramsArray[0]);
            m_game_pos.Y = float.Parse(paramsArray[1]);

            // setup horizontal forces
            Weight = 0.0f;
            m_acceleration = 0.0f;
            m_lock_acceleration = false;
            m_is_boosting = false;
            m_is_decelerating = false;

            m_is_shooting = false;
            m_shot_touch_id = -1;
            m_boost_touch_id = -1;

            m_direction.X = 1;

            // Powerup 1 swaps in the two-arm sprites; FireShot and PlayerBullet.Fire read the same
            // value for the second flash and the larger bullets.
            if ( SaveLoadHelper.ActivePowerup != 1)
            {
                m_spr_arms_idle = Engine.Lists.SpriteManager.Get("spr_Player_Arms");
                m_spr_arms_fire = Engine.Lists.SpriteManager.Get("spr_Arms_Fire");
            }
            else
            {
                m_spr_arms_idle = Engine.Lists.SpriteManager.Get("spr_Player_Arms_2");
                m_spr_arms_fire = Engine.Lists.SpriteManager.Get("spr_Arms_Fire_2");
            }
            // Powerup 3 only changes the body sprite; Step compares against m_spr_player_body, so
            // it must be set before the fly-in ends.
            if (SaveLoadHelper.ActivePowerup != 3)
            {
                
                m_spr_player_body = Engine.Lists.SpriteManager.Get("spr_Player");
            }
            else
            {
                m_spr_player_body = Engine.Lists.SpriteManager.Get("spr_player_magnet");
            }
            // The shield shows only for powerup 2, and HitEnemy spends it on the first hit.
            m_shield.CurrentAnimation.Visible = SaveLoadHelper.ActivePowerup == 2 ;
            for ( int i = 0; i < 2 ; ++i )
            {
                // Sound names are numbered from 1, so i = 0 and 1 load "sfx_Player_Shot_1" and
                // "sfx_Player_Shot_2".
                m_gun_shots[i] = SoundManager.Get("sfx_Player_Shot_" + (i + 1));
            }
            m_fly_in = SoundManager.Get("sfx_Player_Fly_In");
            m_sfx_death = SoundManager.Get("sfx_Player_Death");


            // setup gun positioning
            m_gun_position.X = 215;
            m_gun_position.Y = 90;

            // setup speed
            m_vertical_speed = VariableSettings.VerticalSpeed;
            m_speed.Y = m_vertical_speed;

            // setup enabled
            this.Enabled = true;

            // initialise the shadow
            m_shadow.Initialise("0.7");

            // setup animation
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.FrameDelay = 4;
            CurrentAnimation.Visible = true;
            CurrentAnimation.Play();

            // setup dust animation
            m_dust.CurrentAnimation.SetSprite(SpriteManager.Get("spr_dust"));
            m_dust.CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            m_dust.CurrentAnimation.FrameDelay = 3;
            m_dust.CurrentAnimation.Visible = true;
            m_dust.Enabled = true;

            // setup muzzle flash animation
            m_muzzle_flash.Location = m_gun_position;
            m_muzzle_flash.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player_Gun_Flash"));
            m_muzzle_flash.CurrentAnimation.OnFinish = Animation.Finish.Disappear;
            m_muzzle_flash.CurrentAnimation.Stop();
            m_muzzle_flash.CurrentAnimation.FrameDelay = 4;
            m_muzzle_flash.CurrentAnimation.Pivot = new Vector2(-100, 65);
            m_muzzle_flash.CurrentAnimation.Visible = false;

            m_muzzle_flash_2.Location = m_gun_position;
            m_muzzle_flash_2.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player_Gun_Flash"));
            m_muzzle_flash_2.CurrentAnimation.OnFinish = Animation.Finish.Disappear;
            m_muzzle_flash_2.CurrentAnimation.Stop();
            m_muzzle_flash_2.CurrentAnimation.FrameDelay = 4;
            m_muzzle_flash_2.CurrentAnimation.Pivot = new Vector2(-100, 65);
            m_muzzle_flash_2.CurrentAnimation.Visible = false;

            // setup head animation
            m_head.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Mask_" + SaveLoadHelper.ActiveMaskID));
            m_head.CurrentAnimation.FrameDelay = this.CurrentAnimation.FrameDelay;
            m_head.Location = this.Location + m_head_offset;

            // setup "Champion image" bob
            m_curr_player_bob = 0;
            m_max_player_bob = VariableSettings.PlayerBob;
            m_player_mod_bob = VariableSettings.PlayerBobSpeed;

            // store last mask's id
            m_current_mask = SaveLoadHelper.ActiveMaskID;

            // death
            m_death_source = null;
            m_dead = false;

            // disable up and down acceleration
            this.m_up = false;
            this.m_down = false;

            m_shot_volume = 1;

            // setup the first shot
            m_current_bullet = 0;
        } // Initialise()


        /// <summary>
        /// Gets and applies input from an input device if input is being issued.
        /// </summary>
        /// <param name="Input">The input device to extract input from</param>
        public void GetInput(InputDevice Input)
        {
            // if the player is not dead and the fly in sequence is not happening get input
            if ((!this.Dead) && (!m_is_flying_in))
            {
                // check for up and down input
                this.m_up = false;
                this.m_down = false;
                if (Input.IsControlIssued("Up"))
                {
                    m_direction.Y = -1;
                    this.m_up = true;
                }
                else if (Input.IsControlIssued("Down"))
                {
                    m_direction.Y = 1;
                    this.m_down = true;
                }

                Point touch;
                // Returns the id of a touch inside that screen rectangle, or -1 when none, which
                // is what the shooting test below checks.
                m_shot_touch_id = Input.CheckForTouch(-180, -50, 480, 690, out touch);
                int touchY = touch.Y;

                // Sensitivity 0 means a factor of 1, which would leave the touch unchanged, so the
                // scaling is skipped.
                if (SaveLoadHelper.Sensitivity + 1 != 1)
                {
                    touchY = AdjustForSensitivity(touchY, SaveLoadHelper.Sensitivity + 1);
                }

                // check for shooting input
                if (m_shot_touch_id > -1 || Input.IsControlIssued("Shoot"))
                {
                    m_is_shooting = true;

                    // Holding shoot fires only when the alarm has run out, so the rate does not
                    // depend on how often input is polled.
                    if (m_last_shot_alarm.IsDone)
                    {
                        this.Fire();

                        // Each shot in a held burst is 0.05 quieter, down to 0.5; releasing resets
                        // it to 1.
                        m_shot_volume -= 0.05f;
                        if (m_shot_volume < 0.5f)
                        {
                            m_shot_volume = 0.5f;
                        }
                    }

                    HudManager.PressShoot(touchY);
                }
                else
                {
                    HudManager.ReleaseShoot();

                    m_is_shooting = false;
                    m_shot_volume = 1;
                }

               
                // check if the player is accelerating or decelerating or holding a constant vertical speed
                if (m_down || m_up)
                {
                    // Stick tilt sets the vertical speed; full tilt (|Y| = 1) gives 20, and so does
                    // a digital press with the stick at rest.
                    m_speed.Y = Input.GetSticks().Left.Y != 0 ? 20 * Math.Abs(Input.GetSticks().Left.Y) : 20;
                }
                else
                {
                    m_direction.Y = 0;
                    m_vertical_speed = VariableSettings.VerticalSpeed;
                    m_speed.Y = m_vertical_speed;
                }


                bool accsButtons = Input.IsControlIssued("Accelerate") || Input.IsControlIssued("Accelerate2") || Input.IsControlIssued("Accelerate3") || Input.IsControlIssued("Accelerate4");
                // detect whether the player issued the boost (forward) input
                if ((accsButtons)
                    && m_can_boost)
                {
                    // Mode 0 builds boost by AccelerationStep each frame up to MaxAcceleration;
                    // other modes take it straight from stick X, e.g. X = 0.5 gives half of
                    // MaxAcceleration.
                    if ( SaveLoadHelper.GameMode == 0 )
                    {
                        m_acceleration += VariableSettings.AccelerationStep;
                        if ( m_acceleration > VariableSettings.MaxAcceleration )
                        {
                            m_acceleration = VariableSettings.MaxAcceleration;
                        }
                        
                    }
                    else
                    {
                        m_acceleration = VariableSettings.MaxAcceleration * Math.Abs(Input.GetSticks().Left.X);
                    }

                    m_lock_acceleration = true;
                    m_is_boosting = true;
                    m_decelerate_delay = 0;
                        
                }
                else if( (SaveLoadHelper.GameMode == 0 ||
                            Input.IsControlIssued("Decelerate")) && m_can_boost)
                {
                    if (ScreenPos.X >= VariableSettings.LeftEdge)
                    {
                        if (SaveLoadHelper.GameMode != 0)
                        {
                            // Stick X may be negative here, giving a negative acceleration that
                            // slows the player against the scroll.
                            m_acceleration = VariableSettings.MaxAcceleration * Input.GetSticks().Left.X;
                        }
                        else
                        {
                            m_acceleration = 0;
                        }
                        m_lock_acceleration = true;
                        m_is_decelerating = true;
                        m_is_boosting = false;
                        m_decelerate_delay = 0;
                    }
                    else
                    {
                        m_acceleration = 0;
                        m_lock_acceleration = true;
                        m_is_decelerating = false;
                    }
                }
                else if( SaveLoadHelper.GameMode == 0 )
                {
                    // The counter is post-decremented, so it keeps going below zero while no input
                    // is held; boost sets it to 0, so the reset runs on the next idle frame.
                    if ( m_decelerate_delay-- <= 0 )
                    {
                        m_acceleration = 0;
                        m_is_boosting = false;
                        if (m_lock_acceleration)
                        {
                            // Acceleration stays locked until the player drops back behind the
                            // camera's left edge.
                            if (X < CameraManager.m_active.m_location.X + VariableSettings.LeftEdge)
                            {
                                m_lock_acceleration = false;
                                m_acceleration = 0;
                            }
                        }
                    }
                }
                else
                {
                    m_acceleration = 0;
                    m_is_boosting = false;
                    m_is_decelerating = false;
                    m_lock_acceleration = false;
                }
            }
        }// GetInput()

        private static int AdjustForSensitivity( int TouchY , float Sensitivity ) 
        {
            // Touch Y is scaled around 320: with factor 2, a touch at 400 (80 below centre)
            // becomes 480.
            int center = 320;
            float delta = ( TouchY - center );
            return center + (int)( delta * Sensitivity );
        }

        private void FireShot()
        {
            m_muzzle_flash_offset.X = m_gun_position.X + 5;
            m_muzzle_flash_offset.Y = m_gun_position.Y - m_muzzle_flash.CurrentAnimation.Height/2;

            m_muzzle_flash_offset_2 = m_muzzle_flash_offset;
            m_muzzle_flash_offset_2.X += 20;
            m_muzzle_flash_offset_2.Y -= 15;

            // The search resumes from m_current_bullet without wrapping, so free bullets before it
            // are skipped until the index is reset below.
            while (m_current_bullet < m_bullets.Length)
            {
                if (!m_bullets[m_current_bullet].Enabled)
                {
                    // fire off the round!
                    m_bullets[m_current_bullet].Fire(m_gun_position + m_game_pos);

                    break;
                }
                else
                {
                    m_current_bullet++;
                }
            }

            // reset the bullet pool
            if (m_current_bullet >= m_bullets.Length - 1)
            {
                m_current_bullet = 0;
            }

            // viusally play the animation for the muzzl
            m_muzzle_flash.Location = m_game_pos + m_muzzle_flash_offset;
            m_muzzle_flash.CurrentAnimation.Stop();
            m_muzzle_flash.CurrentAnimation.Play();
            m_muzzle_flash.CurrentAnimation.Visible = true;

            // #2 flashes
            if (SaveLoadHelper.ActivePowerup == 1)
            {
                m_muzzle_flash_2.Location = m_game_pos + m_muzzle_flash_offset_2;
                m_muzzle_flash_2.CurrentAnimation.Stop();
                m_muzzle_flash_2.CurrentAnimation.Play();
                m_muzzle_flash_2.CurrentAnimation.Visible = true;
            }
            else
            {
                m_muzzle_flash_2.CurrentAnimation.Visible = false;
            }

            this.m_last_shot_alarm.ReStart();


            // GetInt(0, 2) must return 0 or 1 to index the two-entry shot array.
            int index = RandomNumber.GetInt(0, 2);

            SoundManager.Play(m_gun_shots[index], m_shot_volume, 0, 0);


        } // FireShot()

        /// <summary>
        /// Fires an instance of the bullet pool from the gun
        /// </summary>
        private void Fire()
        {

            m_arms.CurrentAnimation.SetSprite(m_spr_arms_fire);
            m_arms.CurrentAnimation.Stop();
            m_arms.CurrentAnimation.Play();
            
            FireShot();
            
        } // Fire()

        /// <summary>
        /// Public utility interface for handling collisions with other objects.
        /// </summary>
        /// <param name="Collision">The collision containing collision data</param>
        public override void HandleCollision(Collision Collision)
        {
            // The subject is swapped to the player so the other actor sees the player as the one
            // it hit, then restored before the base handler runs.
            Actor Source = Collision.Subject;
            Collision.Subject = this;
            Source.HandleCollision(Collision);
            Collision.Subject = Source;

            base.HandleCollision(Collision);
        }

        /// <summary>
        /// Step /proceed with the player
        /// </summary>
        /// <param name="gameTime">game time calculation </param>
        public override void Step( GameTime gameTime )
        {
            if (m_shadow.CurrentAnimation.Visible)
            {
                // Dust shows only while the shadow scale is above 0.55.
                if ( m_shadow.CurrentAnimation.Scale > 0.55f )
                {
                    m_dust.CurrentAnimation.Visible = true;
                    m_dust.Location = m_shadow.Location + m_dust_offset;
                }
                else
                {
                    m_dust.CurrentAnimation.Visible = false;
                }
            }
            else
            {
                m_dust.CurrentAnimation.Visible = false;
            }


            if (m_invulnerable_time > 0)
            {
                --m_invulnerable_time;

                // Parts are visible only when the countdown is a multiple of 7, so the player
                // flickers; the screen shakes for the first 10 frames of the 50 the shield grants.
                bool flick = m_invulnerable_time % 7 == 0;
                this.CurrentAnimation.Visible = flick;
                m_head.CurrentAnimation.Visible = flick;
                m_arms.CurrentAnimation.Visible = flick;
                m_jets.CurrentAnimation.Visible = flick;

                if ( m_invulnerable_time > 40)
                {
                    Engine.Graphics.Renderer.ScreenShake(6);
                }
                else
                {
                    Engine.Graphics.Renderer.ScreenShake(0);
                }
            }

            // if the player is dead, freeze the screen and change the sprite to hurt
            if (Dead)
            {
                this.m_speed = Vector2.Zero;
                this.m_direction = Vector2.Zero;
                // The player stays enabled until the death alarm finishes so the hurt animation
                // and explosions can play.
                if (m_death_alarm.IsDone)
                {
                    this.Enabled = false;
                }
            }
            else
            {
                // is the player fyling in? if so have the jetpack zooming in
                if (m_is_flying_in)
                {
                    this.m_direction.Y = 0;
                    this.m_direction.X = 1;

                    // jetpacks in
                    this.m_speed.X = VariableSettings.ScrollSpeed * 12.6f;
                    m_head.Location = this.Location + m_fly_in_head_offset;

                    // slow down and finish the fly in
                    if ( X > VariableSettings.LeftEdge - 3000 &&
                        !m_exit_level )
                    {
                        m_speed.X = VariableSettings.ScrollSpeed * 10.0f;
                        if (X > VariableSettings.LeftEdge)
                        {
                            this.SetFlyIn(false, true );
                        }
                    }
                }
                else
                {
                    this.m_direction.X = 1;

                    // figure out whether the player is involved in scrolling the game or not
                    float speed = 0;
                    // At or behind LeftEdge the player scrolls normally; ahead of it, speed stays
                    // 0 in mode 0 so the camera catches up, and boosting there scores 5% of the
                    // distance each frame, e.g. 200 ahead gives 10 points.
                    if (ScreenPos.X <= VariableSettings.LeftEdge)
                    {
                        // moving along normally
                        speed = VariableSettings.ScrollSpeed;
                    }
                    else if ( ScreenPos.X <= -1700 )
                    {
                        // free scroll ahead
                        speed = VariableSettings.ScrollSpeed * 2;
                    }
                    else if (m_is_boosting && SaveLoadHelper.GameMode == 0)
                    {
                        // add to distance per frame
                        int bonusScore = (int)((this.ScreenPos.X - VariableSettings.LeftEdge) * 0.05f);
                        ScoreKeeper.AddToScore(bonusScore);
                    }
                    else if ( SaveLoadHelper.GameMode != 0 )
                    {
                        speed = VariableSettings.ScrollSpeed;
                    }

                    // normal presentation
                    if(CurrentAnimation.Sprite == m_spr_player_body)
                    {
                        m_head.Enabled = true;
                        m_arms.Enabled = true;
                        // Once the fire animation reaches its last frame the arms go back to idle.
                        if (m_arms.CurrentAnimation.CurrentFrame == m_arms.CurrentAnimation.FrameCount - 1)
                        {
                            m_arms.CurrentAnimation.SetSprite(m_spr_arms_idle);
                            m_arms.CurrentAnimation.Play();
                        }
                    }

                    // decelerate
                    if (m_is_decelerating && SaveLoadHelper.GameMode != 0)
                    {
                        // In modes other than 0 deceleration adds one scroll speed on top of the
                        // (possibly negative) stick acceleration.
                        speed += VariableSettings.ScrollSpeed;
                    }

                    // add the uh boost
                    speed += m_acceleration;

                    // set the appropriate speed
                    this.m_speed.X = speed;

                    // update the positions of all child objects
                    m_head.Location = this.Location + m_head_offset;
                    m_arms.Location = this.Location + m_arms_offset;
                    m_shield.Location = this.Location + m_shield_offset;
                }
            }

            // update the location of the jets
            m_jets.Location = this.Location + m_jets_offset;

            // keep the muzzle flashes with the player while they play
            if (m_muzzle_flash.CurrentAnimation.IsPlaying)
            {
                m_muzzle_flash.Location = this.Location + m_muzzle_flash_offset;
                m_muzzle_flash_2.Location = this.Location + m_muzzle_flash_offset_2;
            }

            // call the parent method
            base.Step(gameTime);
        } // Step()


        /// <summary>
        /// Handles the logic of the player dying and leaving through the screen
        /// </summary>
        public void Die()
        {
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player_Hurt"));
            CurrentAnimation.OnFinish = Animation.Finish.Disappear;

            // setup the particle emitters for maximum boom
            EffectsHandler.Create (X + 0, Y + 0, 1, EffectsHandler.EffectType.Explosion);
            EffectsHandler.Create(X + 67, Y + 33, 0.8f, EffectsHandler.EffectType.Explosion);
            EffectsHandler.Create(X + 33, Y + 100, 0.6f, EffectsHandler.EffectType.Explosion);

            SaveLoadHelper.CurrentStreak = 0;
            m_jets.Enabled = false;
            m_head.Enabled = false;
            m_arms.Enabled = false;
            m_dust.Enabled = false;
            m_shield.Enabled = false;

            // reset the player's physical values
            this.m_direction = Vector2.Zero;
            this.m_speed = Vector2.Zero;
            m_dead = true;

            m_death_alarm.ReStart();

            SoundManager.Play(m_sfx_death);
        } // Die()

        /// <summary>   
        /// Handles a hit on the player
        /// </summary>
        /// <param name="Enemy">The enemy that did the hitting</param>
        /// <param name="Intersection">The intersection point of collision</param>
        /// <param name="Direction">The direction the player was going</param>
        public void HitEnemy(Enemy Enemy, Vector2 Intersection, Vector2 Direction)
        {
            if (VariableSettings.PlayerInvulnerable)
            {
                return;
            }

            if (!this.Dead && m_invulnerable_time <= 0 )
            {
                // A playing shield absorbs the hit and gives 50 frames of invulnerability instead
                // of death.
                if (SaveLoadHelper.ActivePowerup == 2 && m_shield.CurrentAnimation.IsPlaying)
                {
                    m_shield.CurrentAnimation.SetSprite(SpriteManager.Get("spr_player_shield_lost"));
                    m_shield.CurrentAnimation.OnFinish = Animation.Finish.Disappear;
                    m_shield.CurrentAnimation.Visible = false  ;
                    m_shield.Enabled = false;
                    m_invulnerable_time = 50;
                }
                else
                {
                    this.m_direction = Vector2.Zero;
                    this.m_speed = Vector2.Zero;
                    // Records the enemy type so DeathSource can report what killed the player.
                    m_death_source = Enemy.Type;

                    this.Die();
                }
            }
        }

        /// <summary>
        /// Draws the sprite to the current surface buffer.
        /// </summary>
        /// <param name="Sprites">The XNA spritebatch to draw the sprite object</param>
        public override void Draw(SpriteBatch Sprites , GameTime gameTime)
        {
            // do the bob if the game is not paused
            if (!Engine.Core.Pause)
            {
                // Bob resets to 0 and reverses direction once it passes the max, so it swings
                // between 0 and about ±max.
                if (Math.Abs(m_curr_player_bob) > m_max_player_bob)
                {
                    m_player_mod_bob = -m_player_mod_bob;
                    m_curr_player_bob = 0;
                }

                // do the bobbing
                m_curr_player_bob += m_player_mod_bob;
                // The offset is added only for drawing and taken off again after base.Draw, so the
                // bob never moves the real position; it runs along X, three times as strong, while
                // flying in.
                if (m_is_flying_in)
                    m_game_pos.X += ( m_curr_player_bob * 3 );
                else 
                    m_game_pos.Y += m_curr_player_bob;

                // reposition the head
                if (m_is_flying_in)
                {
                    m_head.Location = m_game_pos + m_fly_in_head_offset;
                }
                else
                {
                    m_head.Location = m_game_pos + m_head_offset;
                    m_arms.Location = m_game_pos + m_arms_offset;
                    m_shield.Location = m_game_pos + m_shield_offset;
                }
            }

            // call the parent drawing method
            base.Draw(Sprites , gameTime);

            // unbob it
            if ( !Engine.Core.Pause )
            {
                if (m_is_flying_in)
                    m_game_pos.X -= (m_curr_player_bob * 3);
                else 
                    m_game_pos.Y -= m_curr_player_bob;
            }
        } // Draw()

        ////////////////
        // PROPERTIES //
        ////////////////
        public bool Dead
        {
            get { return m_dead; }
        }

       public void SetFlyIn( bool FlyIn , bool ExitLevel )
        {
            m_is_flying_in = FlyIn;

            if (m_is_flying_in)
            {
                m_exit_level = ExitLevel;
                CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player_Fly_In"));
                m_arms.Enabled = false;
                // The fly-in jets sprite trails far behind the body; the offsets change back when
                // the fly-in ends.
                m_jets_offset.X = - 860;
                m_jets_offset.Y = -75;
                m_jets.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player_Fly_In_Jets"));

                if (m_fly_in != null)
                {
                    SoundManager.Play ( m_fly_in );
                }
            }
            else
            {
                CurrentAnimation.SetSprite(m_spr_player_body);

                m_shield.CurrentAnimation.SetSprite(SpriteManager.Get("spr_player_shield"));
                m_shield.CurrentAnimation.FrameDelay = CurrentAnimation.FrameDelay;
                m_shield.CurrentAnimation.OnFinish = Animation.Finish.Repeat;
                m_shield.CurrentAnimation.Play();
                m_shield.Location = this.Location + m_shield_offset;

                m_arms.CurrentAnimation.SetSprite(m_spr_arms_idle);
                m_arms.CurrentAnimation.OnFinish = Animation.Finish.Repeat;
                m_arms.CurrentAnimation.FrameDelay = CurrentAnimation.FrameDelay;
                m_arms.Location = this.Location + m_arms_offset;
                // Arms stay disabled here; Step re-enables them once the body sprite is
                // m_spr_player_body.
                m_arms.Enabled = false;
                m_arms.CurrentAnimation.Play();
                
                m_jets_offset.X = 20;
                m_jets_offset.Y = 140;
                m_jets.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Player_Jets"));
            }

            m_jets.Location = m_game_pos + m_jets_offset;
            m_jets.CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            m_jets.CurrentAnimation.FrameDelay = 3;
        }

        /// <summary>
        /// Gets or sets the type of the source that killed the player.
        /// </summary>
        public string DeathSource
        {
            get { return m_death_source; }
            set { m_death_source = value; }
        }

        /// <summary>
        /// Kills all input to the player and freezes the player in the y axis immediately
        /// </summary>
        public void KillInput()
        { this.m_direction.Y = 0; }

        /// <summary>
        /// Determines whether the player can boost or not.
        /// </summary>
        public bool CanBoost
        {
            get { return this.m_can_boost; }
            set { this.m_can_boost = value; }
        }
        #endregion
    } // Player
} // namespace 
