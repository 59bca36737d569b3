/*
 * A stationary enemy that fires one reusable Mortar shell on a countdown. Initialise parses "x,y"
 * (x shifted 20 right), resets the sprites and muzzle flash, and schedules the first shot 10 steps
 * later. While the Mortimer is visible, Step flashes it during the hurt alarm. When the countdown
 * runs out, Step relaunches the shell, resets the countdown to 100, restarts the body and
 * muzzle-flash animations, and plays the fire sound. TakeHit hides the Mortimer at zero health,
 * which stops further shots. A shell already in the air keeps flying until it pops or drops below
 * the screen.
 */
using System;
using Engine;
using Engine.Physics;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Utilities;
using static Engine.Utilities.Alarms;
using Engine.Lists;
using Engine.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Shmup.Game.Actors.Enemies
{
    class Mortimer : Enemy
    {
        protected const float m_enemy_weight = 0.0f;
        protected Alarm m_hurt_alarm;
        /// <summary>
        /// Steps left until the next shot. It is decremented before the test, so Initialise's 10
        /// fires on the tenth visible step, and each later shot comes 100 steps after the one
        /// before.
        /// </summary>
        protected int m_mortar_delay = 0;
        /// <summary>
        /// A single shell that is built once and reused. Calling its Initialise while it is still
        /// in flight restarts it from the launcher.
        /// </summary>
        protected Mortar m_mortar;
        /// <summary>
        /// Shared counter used to make the names of the alarm and muzzle object unique. For
        /// example, the second Mortimer built gets "Mortimer_Hurt_1".
        /// </summary>
        private static int sm_mortimer_count = 0;

        protected GameObject m_muzzle_flash;
        protected Vector2 m_muzzle_flash_offset;

        protected SoundEffect m_sfx_fire;

        public Mortimer(string Parameters)
            : base(Parameters)
        {

            m_type = "Mortarmer";

            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit,
                110.0f,
                145.0f,
                30.0f,
                10.0f);

            m_player_collision = new BoundingBox(this, BoundingBox.BoxType.Hit,
                60.0f,
                105.0f,
                75.0f,
                50.0f);

            Weight = m_enemy_weight;

            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Mortarmer"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.FrameDelay = 3;
            CurrentAnimation.Layer = 33;

            // The muzzle flash position is relative to the launcher's position.
            m_muzzle_flash_offset = new Vector2(-9, -61);

            m_muzzle_flash = new GameObject("obj_Mortimer_Muzzle_" + sm_mortimer_count);
            m_muzzle_flash.CurrentAnimation.Layer = CurrentAnimation.Layer + 2;
            Children.Add(m_muzzle_flash);

            m_max_shadow_scale = 0.5f;
            m_explosion_size = 0.6f;
            m_hurt_alarm = Alarms.New("Mortimer_Hurt_" + sm_mortimer_count, 0, 0, 200, false);
            m_sfx_fire = SoundManager.Get("sfx_Mortar_Shot");

            m_points = 4000;
            // The shell keeps a reference to this Mortimer, which it uses for its start position
            // and for hits on the player.
            m_mortar = new Mortar(this);
            this.Children.Add(m_mortar);
            sm_mortimer_count++;
        }


        public override void Step(GameTime gameTime)
        {
            if (CurrentAnimation.Visible)
            {
                // While the hurt alarm runs, the remaining milliseconds drive the flash. Once it
                // ends, ToggleFlash(0) clears any flash still on.
                if (!m_hurt_alarm.IsDone)
                {
                    ToggleFlash(m_hurt_alarm.Remaining.TotalMilliseconds);
                }
                else if (m_flashing)
                {
                    ToggleFlash(0);
                }

                // Firing happens only inside the visibility check, so a destroyed (hidden)
                // Mortimer never fires again.
                if (--m_mortar_delay <= 0)
                {
                    m_mortar.Initialise(null);

                    m_mortar_delay = 100;

                    // Stop followed by Play restarts the firing animation from its start.
                    // Initialise sets Finish.None, so it plays once per shot.
                    CurrentAnimation.Stop();
                    CurrentAnimation.Play();

                    m_muzzle_flash.Location = m_game_pos + m_muzzle_flash_offset;
                    m_muzzle_flash.CurrentAnimation.Stop();
                    m_muzzle_flash.CurrentAnimation.Play();
                    m_muzzle_flash.CurrentAnimation.Visible = true;

                    SoundManager.Play(m_sfx_fire);

                }

                // The flash follows the launcher only while it plays. Its Disappear finish, set in
                // Initialise, hides it afterwards.
                if (m_muzzle_flash.CurrentAnimation.IsPlaying)
                {
                    m_muzzle_flash.Location = this.Location + m_muzzle_flash_offset;
                }
            }

            // Once the shell's Y passes the render buffer height, it is off the bottom and is
            // disabled. This check runs even after the Mortimer is destroyed.
            if (m_mortar.Enabled && m_mortar.Y > Renderer.BufferHeight)
            {
                m_mortar.Enabled = false;
            }


            base.Step(gameTime);
        }


        public override void Initialise(string Parameters)
        {
            // Expects at least "x,y". float.Parse throws on a missing or malformed field, and a
            // null string fails at Split.
            string[] str_pos = Parameters.Split(',');

            m_game_pos.X = float.Parse(str_pos[0]) + 20;
            m_game_pos.Y = float.Parse(str_pos[1]) ;

            Enabled = true;
            // The shell stays disabled until the first countdown expires.
            m_mortar.Enabled = false;
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Mortarmer"));
            CurrentAnimation.OnFinish = Animation.Finish.None;
            CurrentAnimation.Rotation = 0f;
            CurrentAnimation.FrameDelay = 7;
            CurrentAnimation.CurrentFrame = 1;
            CurrentAnimation.Visible = true;
            // Holds only the offset until a shot places the flash relative to the launcher.
            m_muzzle_flash.Location = m_muzzle_flash_offset;
            m_muzzle_flash.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Mortarmer_gunflash"));
            m_muzzle_flash.CurrentAnimation.OnFinish = Animation.Finish.Disappear;
            m_muzzle_flash.CurrentAnimation.Stop();
            m_muzzle_flash.CurrentAnimation.FrameDelay = 4;
            m_muzzle_flash.CurrentAnimation.Visible = false;

            m_mortar_delay = 10;
            m_health = 15f;
            Weight = m_enemy_weight;
            CurrentAnimation.Visible = true;
            HitBox.Enabled = true;

            base.Initialise(Parameters);
        }

        public override void TakeHit(float Damage, Vector2 Location)
        {
            // The alarm restarts on every hit, including a lethal one, and base.TakeHit still runs
            // afterwards.
            m_hurt_alarm.ReStart();

            m_health -= Damage;
            // With 15 health, three hits of 5 destroy it. The explosion appears at the hit
            // location, while the soul drops at the centre.
            if (m_health <= 0)
            {
                m_speed = Vector2.Zero;
                DropSoul(Center);
                AwardScore();
                EffectsHandler.Create(Location.X, Location.Y, m_explosion_size, EffectsHandler.EffectType.Explosion);
                CurrentAnimation.Visible = false;
                HitBox.Enabled = false;
            }
            base.TakeHit(Damage, Location);
        }
    }
}
