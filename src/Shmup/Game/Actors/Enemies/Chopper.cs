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

#endregion

namespace Shmup.Game.Actors.Enemies
{
    /// <summary>
    /// Enemy that flies a single attack run, either vertically (Strafe) or horizontally (Charge),
    /// firing from a fixed pool of two missiles that belong to it as children.
    /// </summary>
    class Chopper : Enemy
    {
        #region "Declarations"

        protected Vector2 m_start_position;  //The start point of the current attack run
        protected int m_current_wait;
        protected static int m_thrust_wait = 20;
        protected static Vector2 sm_rotor_offset = new Vector2(-31, -20);
        protected static int sm_chopper_count = 0;

        protected ChopperMode m_curr_mode;  //Whether the Chopper is charging or strafing
        protected Player m_player_ref;  //Reference to the player
        protected bool m_drop;  //If true, The Chopper will "drop in" from the top of the screen
        protected GameObject m_rotor;  //Handle to the rotor object
        protected ChopperMissile[] m_missiles; //Up to 2 rockets can be in flight at a time for each instance of a chopper
        protected int m_curr_missile;
        protected SoundEffect m_sfx_rocket;  //Rocket launch sound
        protected SoundEffectInstance m_sfx_rotor; //Rotor noise

        #endregion

        public Chopper(string Parameters)
            : base(Parameters)
        {
            m_type = "Chopper";
            // Shared across all instances so each rotor child gets a distinct object name.
            sm_chopper_count++;

            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 560.0f, 320.0f, 0.0f, 0.0f);
            Weight = 0;

            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Choppah"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.Pivot = new Vector2(CurrentAnimation.Width / 2, CurrentAnimation.Height / 2);

            m_explosion_size = 1.0f;

            // The name carries the running count so two choppers never share a rotor name.
            m_rotor = new GameObject("obj_Helirotor_" + sm_chopper_count);
            m_rotor.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Choppah_propeller"));
            m_rotor.CurrentAnimation.Layer = CurrentAnimation.Layer + 1;
            m_rotor.CurrentAnimation.FrameDelay = 5;
            m_rotor.CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            m_rotor.CurrentAnimation.Pivot = new Vector2(332.0f, 180.0f);
            m_rotor.Enabled = false;  //So that it doesn't "tick" when active
            Children.Add(m_rotor);

            // Two pooled missiles; a slot is reused only once its missile has disabled itself, so
            // at most two are in flight per chopper.
            m_missiles = new ChopperMissile[2];
            for (int a = 0; a < m_missiles.Length; a++)
            {
                m_missiles[a] = new ChopperMissile(this);
                Children.Add(m_missiles[a]);
            }
            m_sfx_rocket = SoundManager.Get("sfx_Helirocket");

            if (m_sfx_rotor == null || m_sfx_rotor.IsDisposed)
            {
                m_sfx_rotor = SoundManager.GetInstance("sfx_Helicopter");
                m_sfx_rotor.IsLooped = true;
            }

            m_points = 2500 * 100;

            //Don't create a Soul
            ObjectManager.Remove(m_soul);
            m_soul = null;
        }

        public override void HandleCollision(Collision Collision)
        {
            if (Collision.Subject.Name == "Brick")
            {
                Brick b = (Brick)Collision.Subject;
                b.TakeHit(100.0f, Collision.Intersection);
            }

            base.HandleCollision(Collision);
        }
        
        public override void Step(GameTime gameTime)
        {
            // Unless flying left, ride along with the camera so the chopper keeps its screen
            // position while the level scrolls.
            if (m_direction.X != -1)
                m_game_pos.X += CameraManager.ActiveDelta.X;

            // The rotor is disabled and does not step itself, so its position is pushed here every
            // frame.
            m_rotor.Location = m_game_pos + sm_rotor_offset;

            Vector2 temp_pos = ScreenPos;

            switch (m_curr_mode)
            {
                case(ChopperMode.Charge):  //Charging attack (more rockets)

                    if (m_drop)  //"drop in" mode
                    {
                        // Each 20-pixel screen window is wider than one 10-pixel step, so a drop
                        // missile is fired once as the chopper crosses it, and the Enabled check
                        // stops a second launch while that missile still flies.
                        if (temp_pos.X > 380 && temp_pos.X < 400 && !m_missiles[0].Enabled)
                        {
                            m_missiles[0].Initialise("Drop");
                            SoundManager.Play(m_sfx_rocket);
                        }
                        else if (temp_pos.X > 60 && temp_pos.X < 80 && !m_missiles[1].Enabled)
                        {
                            m_missiles[1].Initialise("Drop");
                            SoundManager.Play(m_sfx_rocket);
                        }
                    }
                    
                    
                    break;

                case (ChopperMode.Strafe):

                    // The distance is compared against one step of vertical speed, so the check is
                    // true on exactly the frame the chopper passes Y = 120 (and, below, Y = -240).
                    if (Math.Abs(m_game_pos.Y - 120) < m_speed.Y && !m_missiles[0].Enabled)
                    {
                        m_missiles[0].Initialise(null);
                        SoundManager.Play(m_sfx_rocket);
                    }
                    else if (Math.Abs(m_game_pos.Y - -240) < m_speed.Y && !m_missiles[1].Enabled)
                    {
                        m_missiles[1].Initialise(null);
                        SoundManager.Play(m_sfx_rocket);
                    }

                    break;
            }

            //Adjust volume based on proximity to the screen
            if ((m_direction.Y == 0 && temp_pos.X < 960) || (m_direction.X == 0 && temp_pos.Y > -240))
            {
                // Steps of 0.03 let the volume pass 0.96 slightly, so it snaps to 1.0 there.
                if (m_sfx_rotor.Volume < 0.96)
                {
                    m_sfx_rotor.Volume += 0.03f;
                }
                else
                {
                    m_sfx_rotor.Volume = 1.0f;
                }

            }
            else
            {
                // Below 0.4 the volume snaps to silence, so the fade out never drops below zero.
                if (m_sfx_rotor.Volume > 0.4)
                {
                    m_sfx_rotor.Volume -= 0.03f;
                }
                else
                {
                    m_sfx_rotor.Volume = 0;
                }
            }

            base.Step(gameTime);
        }  //end Step()

        /// <summary>
        /// Parameters are "x,y,Mode[,Drop]", where Mode is a ChopperMode name and Drop is "True" or
        /// "False". A missing field or bad number makes the parse throw.
        /// </summary>
        public override void Initialise(string Parameters)
        {
            string[] param = Parameters.Split(',');
            m_game_pos.X = float.Parse(param[0]);
            m_game_pos.Y = float.Parse(param[1]);

            m_direction.X = 1;
            m_speed.X = 5;

            m_sfx_rotor.Volume = 0;  //Prevent a noisy initial chopping noise

            if(SaveLoadHelper.SoundEffectsOn)
                m_sfx_rotor.Play();

            // The mode is parsed after the defaults above are set; Strafe or Charge then overrides
            // them.
            m_curr_mode = (ChopperMode)Enum.Parse(typeof(ChopperMode), param[2]);

            if (m_curr_mode == ChopperMode.Strafe)
            {
                m_direction.X = 0;  //Vertical
                m_direction.Y = -1;
                m_speed.X = 7;
                m_speed.Y = 7;

                m_hit_box.Width = 560.0f;
                m_hit_box.Height = 320.0f;
                m_hit_box.OffsetX = 0.0f;
                m_hit_box.OffsetY = 0.0f;

                CurrentAnimation.Rotation = 0;
            }
            else if (m_curr_mode == ChopperMode.Charge)
            {
                m_direction.X = 1;  //Horizontal
                m_direction.Y = 0;
                m_speed.X = 10;

                m_hit_box.Width = 560.0f;  //a wide, horizontal box to not clip out on the corners
                m_hit_box.Height = 320.0f;
                m_hit_box.OffsetX = 0.0f;
                m_hit_box.OffsetY = 0.0f;

                CurrentAnimation.Rotation = MathHelper.ToRadians(20);
            }

            // Spawned left of the camera it flies right and is drawn mirrored; otherwise it flies
            // left and the tilt is reversed. A strafer keeps its X direction of 0 either way.
            if (m_game_pos.X < CameraManager.m_active.m_location.X)
                CurrentAnimation.Flip = SpriteEffects.FlipHorizontally;
            else
            {
                CurrentAnimation.Flip = SpriteEffects.None;
                // A charger's -1 here also stops the camera-follow in Step.
                if (m_curr_mode == ChopperMode.Charge)
                    m_direction.X = -1;
                CurrentAnimation.Rotation *= -1;
            }

            // The rotor copies the flip, and later the rotation, only after both are final.
            m_rotor.CurrentAnimation.Flip = CurrentAnimation.Flip;

            m_start_position = Location;

            //Optional parameters
            if (param.Length > 3)
                m_drop = param[3].Trim() == "True";

            m_player_ref = (Player)ObjectManager.GetObject("obj_Player");
            m_current_wait = m_thrust_wait;

            m_curr_missile = 0;

            m_rotor.CurrentAnimation.Rotation = CurrentAnimation.Rotation;
            m_rotor.CurrentAnimation.Play();

            if (SaveLoadHelper.SoundEffectsOn)
                SoundManager.Play(m_sfx_rotor);  //careful to never "Stop" this SoundInstance

            m_health = 100000.0f;  //essentially invincible
            Enabled = true;

            for (int a = 0; a < m_missiles.Length; a++)
                m_missiles[a].Enabled = false;

            // The chopper cannot be killed, so it is taken out of the enemy total the score is
            // measured against.
            ScoreKeeper.MaxEnemies--;

            base.Initialise(Parameters);  //should be after the main init so that the child animations pick up the right position
        }

        public enum ChopperMode { Strafe, Charge };  //Strafe flies vertically, Charge flies horizontally
    }
}
