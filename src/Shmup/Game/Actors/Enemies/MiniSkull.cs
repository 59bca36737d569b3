/*
 * A small skull enemy that flies left across the screen, either straight or on a sine wave, or
 * enters facing right and turns back near the camera's right edge. Initialise parses the spawn
 * string, resets state and records the start position. Step then runs one of three branches each
 * frame: death, turning, or normal flight with hurt flashing. TakeHit lowers health and sets
 * m_dying, and the next Step plays the break-up sprite, awards score and drops a soul once, then
 * disables the skull when that animation ends. A static counter gives each instance's hurt alarm a
 * distinct name.
 */
using System;

using Engine.Graphics;
using Engine.Lists;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Utilities;
using Engine.Physics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Shmup.Game.Actors.Enemies
{
    class MiniSkull : Enemy
    {
        public enum MoveType
        {
            Straight,
            Wave
        }

        /// <summary>
        /// Weight 0 is applied again in the constructor and in Initialise, and death also sets
        /// Weight to 0.
        /// </summary>
        protected const float m_enemy_weight = 0;
        private MoveType m_move_type;
        private bool m_dying;
        private bool m_turn;
        protected Alarms.Alarm m_hurt_alarm;
        /// <summary>
        /// Shared by all instances and only ever incremented, so alarm names such as Skull_Hurt_0
        /// and Skull_Hurt_1 stay unique for as long as the program runs.
        /// </summary>
        private static int sm_miniskull_count = 0;
        /// <summary>
        /// Wave phase in degrees. Step adds 5 per frame and resets it to 0 once it goes above 360,
        /// so the values used are 0, 5, ..., 360 and then 0 again: a cycle of 73 frames.
        /// </summary>
        private float m_wave;
        protected Vector2 m_wave_height;
        protected bool m_done_death;

        /// <summary>
        /// Location captured in Initialise after parsing. A skull that has turned climbs until it
        /// is 200 above this Y.
        /// </summary>
        protected Vector2 m_start_position;
        protected bool m_has_turned;

        protected SoundEffect m_explode;
        
        public MiniSkull(string Parameters) : base(Parameters)
        {
            m_type = "Skull";
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 105, 135, 30, 60);
            m_player_collision = new BoundingBox(this, BoundingBox.BoxType.Hit, 75, 133, 46, 60);
            
            Weight = m_enemy_weight;
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Skull"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            // Pivot sits at the horizontal centre, three quarters of the way down the sprite.
            CurrentAnimation.Pivot = new Vector2(CurrentAnimation.Width / 2, (CurrentAnimation.Height / 4) * 3);
            CurrentAnimation.Layer = 26;

            m_max_shadow_scale = .6f;
            m_explosion_size = .7f;
            m_wave = 0;
            m_done_death = false;

            // The static counter gives each instance its own alarm name. The alarm's remaining
            // time drives the flash in Step.
            m_hurt_alarm = Alarms.New("Skull_Hurt_" + sm_miniskull_count, 0, 0, 200, false);
            m_explode = SoundManager.Get("sfx_Skull_Explode");

            m_points = 1000;

            m_wave_height = new Vector2(-1, 1);

            sm_miniskull_count++;
        }

        public override void Step(GameTime gameTime)
        {

            // Handle Death
            if (m_dying)
            {
                // m_done_death makes the death effects run only once. Later frames just wait for
                // the Disappear animation to stop before disabling the skull.
                if (!m_done_death)
                {
                    // Handle Death
                    CurrentAnimation.SetSprite(SpriteManager.Get("spr_Bits_O_Skull"));
                    CurrentAnimation.OnFinish = Animation.Finish.Disappear;
                    DropSoul(Center);

                    AwardScore();
                    EffectsHandler.Create(Center.X - 30, Center.Y - 30, m_explosion_size, EffectsHandler.EffectType.Explosion);

                    SoundManager.Play(m_explode);

                    m_done_death = true;
                    Weight = 0;
                }
                else if (!CurrentAnimation.IsPlaying)
                {
                    Enabled = false;
                }
            }
            else if (m_turn)
            {
                // The turn lasts until the sequence set by Flip reaches its last frame, and then
                // the horizontal flip is cleared. Flashing and wave motion are skipped while
                // turning.
                if (CurrentAnimation.CurrentFrame == CurrentAnimation.FrameCount - 1)
                {
                    m_turn = false;
                    CurrentAnimation.Flip = SpriteEffects.None;
                }
            }
            else
            {
                // Handle Flash
                if (!m_hurt_alarm.IsDone)
                {
                    // The flash follows the alarm's remaining time. Once the alarm is done, a
                    // skull that is still flashing is switched back by passing 0.
                    ToggleFlash(m_hurt_alarm.Remaining.TotalMilliseconds);
                }
                else if (m_flashing)
                {
                    ToggleFlash(0);
                }

                if (m_move_type == MoveType.Wave)
                {
                    // Only Y changes here, with an amplitude of 3 scaled by Physics.GameSpeed. At
                    // a phase of 90 degrees and a game speed of 1, Y grows by 3 that frame.
                    Y += 3 * (float)Math.Sin(MathHelper.ToRadians(m_wave)) * Physics.GameSpeed;
                }

                m_wave += 5;

                if (m_wave > 360)
                {
                    m_wave = 0;
                }

                

                float _camera_edge = CameraManager.m_active.m_location.X + CameraManager.m_active.m_width;
                // Only a right-moving skull, one spawned with Right, can turn, and it does so once
                // it is within 160 of the camera's right edge.
                if (m_game_pos.X > (_camera_edge - 160) && Direction.X == 1)
                {
                  
                    Flip();
                    m_turn = true;
                    m_has_turned = true;
                }
            }

            // This runs on every frame after a turn, including during the turn itself. The skull
            // climbs 10 per frame until it is 200 above its start Y, then its direction is set to
            // left.
            if (m_has_turned)
            {
                if (m_game_pos.Y > m_start_position.Y - 200)
                {
                    m_game_pos.Y -= 10;
                }
                else
                {
                    m_direction.X = -1;
                }
            }

            base.Step(gameTime);
        }

        public MoveType MovementType
        {
            get { return m_move_type; }
        }

        /// <summary>
        /// Resets all per-spawn state so the instance can be initialised again. ParseInitParams
        /// must run first so that Location holds the spawn point before it is stored as
        /// m_start_position.
        /// </summary>
        public override void Initialise(string Parameters)
        {
            ParseInitParams(Parameters);
            m_start_position = Location;
            m_has_turned = false;

            Enabled = true;
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Skull"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.Rotation = 0;
            CurrentAnimation.Play();
            CurrentAnimation.FrameDelay = 7;
            HitBox.Enabled = true;
            m_health = 10;


            Weight = m_enemy_weight;

            m_wave = 0;
            m_turn = false;
            m_dying = false;
            Enabled = true;
            m_done_death = false;
            
            base.Initialise(Parameters);
        }

        public override void ParseInitParams(string Params)
        {
            // Expects "x,y,type[,facing]". Fewer than three fields throws, and any type other than
            // "Wave" gives Straight.
            string[] _params = Params.Split(',');

            m_game_pos.X = float.Parse(_params[0]);
            m_game_pos.Y = float.Parse(_params[1]);

            string _type = _params[2].Trim();
            if (_type == "Wave")
            {
                m_move_type = MoveType.Wave;
            }
            else
            {
                m_move_type = MoveType.Straight;
            }

            m_direction.X = -1;

            m_speed.X = 7;
            m_speed.Y = 5;

            CurrentAnimation.Flip = SpriteEffects.None;                

            if (_params.Length > 3)
            {
                string _flip = _params[3].Trim();
                if (_flip == "Right")
                {
                    CurrentAnimation.Flip = SpriteEffects.FlipHorizontally;
                    m_direction.X = 1;
                    // A right-facing skull adds VariableSettings.ScrollSpeed to the base speed of
                    // 7. Flip sets it back to 7 when the skull turns.
                    m_speed.X += VariableSettings.ScrollSpeed;
                }
            }
            

            base.ParseInitParams(Params);
        }

        /// <summary>
        /// Sets the sprites and flips the movement direction
        /// </summary>
        public void Flip()
        {
            Sprite[] _seq = new Sprite[2]
            {
                SpriteManager.Get("spr_Skull_Turn"),
                SpriteManager.Get("spr_Skull")
            };
            // Step ends the turn by comparing CurrentFrame with FrameCount for this sequence.
            CurrentAnimation.SetSequence(_seq, null);
            m_speed.X = 7;
        }

        /// <summary>
        /// Sets the health and checks if has been destoryed. Destory if not.
        /// </summary>
        /// <param name="Damage">Damage to take</param>
        /// <param name="Location">Direction of attack</param>
        public override void TakeHit(float Damage, Vector2 Location)
        {
            // Every hit restarts the hurt alarm and subtracts damage; unlike Snake and Zombie,
            // there is no window in which hits are ignored.
            m_hurt_alarm.ReStart();

            m_health -= Damage;
            if (m_health <= 0)
            {
                // Zeroing speed and disabling the hit box stop movement and further hits. The
                // death effects themselves run on the next Step.
                m_speed = Vector2.Zero;
                m_dying = true;
                CurrentAnimation.FrameDelay = 3;
                HitBox.Enabled = false;
            }


            base.TakeHit(Damage, Location);
        }
    }
}
