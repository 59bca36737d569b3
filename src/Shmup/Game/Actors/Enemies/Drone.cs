/*
 * Drone is an enemy that follows a fixed path offset from its start position, stops at waypoint 3
 * to fire three DroneBlast shots, then speeds away; DroneBlast is the shot it owns. Initialise,
 * which calls ParseInitParams, must run before Step, because it sets the start position, speed and
 * health and restarts the path. Step reads the path's current waypoint every frame to change speed
 * and to time the shots through m_blast_delay. TakeHit counts health down; at zero it hides the
 * drone and turns its hit box off, and from then on Step no longer moves it.
 */
using Engine.Graphics;
using Engine.Lists;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Engine.Physics;
using Engine.Utilities;
using Microsoft.Xna.Framework;
using Shmup.Game.Objects;
using System;

namespace Shmup.Game.Actors.Enemies
{
    class Drone : Enemy
    {
        #region Field Region

        protected const float m_enemy_weight = 0.0f;
        /// <summary>
        /// Restarted by TakeHit; Step flashes the sprite until it runs out.
        /// </summary>
        protected Engine.Utilities.Alarms.Alarm m_hurt_alarm;
        /// <summary>
        /// Countdown in steps for the stop at waypoint 3: shots go out at 35, 20 and 5, and the
        /// drone moves again at 0 or below.
        /// </summary>
        protected int m_blast_delay;
        protected DroneBlast[] m_blast;
        protected enum Direction { Up, Down}
        /// <summary>
        /// Up is the case that mirrors the path in Y; see ParseInitParams.
        /// </summary>
        protected Direction m_vertical_direction;
        protected Path m_path;
        protected Vector2 m_start_pos;
        protected Microsoft.Xna.Framework.Audio.SoundEffect m_shot;
        protected Microsoft.Xna.Framework.Audio.SoundEffect m_explode;
        protected int m_life;
        /// <summary>
        /// Running count of drones built, used to give each drone's hurt alarm a distinct name.
        /// </summary>
        private static int sm_drone_count = 0;
        /// <summary>
        /// Cruising speed on both axes; waypoint 4 lets the speed climb to 1.5 times this, which is
        /// 22.5.
        /// </summary>
        protected static int sm_drone_speed = 15;

        /// <summary>
        /// Path points relative to m_start_pos, since Step places the drone at the start position
        /// plus the path's current position.
        /// </summary>
        protected static Vector2[] sm_vectors = { new Vector2(555, 240), new Vector2(715,  480), new Vector2(830, 775), new Vector2(720, 940), new Vector2(520, 1210), new Vector2(195, 1375) };

        #endregion Field Region

        #region Constructor Region

        public Drone(string Parameters) : base(Parameters)
        {
            m_type = "Drone";
            m_path = new Path(sm_vectors);
            m_path.TurnRate = 0.7f;
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 150, 170, 15, 85);
            m_player_collision = new BoundingBox(this, BoundingBox.BoxType.Hit, 102, 120, 47, 123);
            Weight = m_enemy_weight;
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Drone"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.FrameDelay = 3;
            CurrentAnimation.Layer = 50;
            m_max_shadow_scale = 0.6f;
            m_explosion_size = 0.7f;
            m_hurt_alarm = Alarms.New("Drone_Hurt_" + sm_drone_count, 0, 0, 200, false);
            m_explode = SoundManager.Get("sfx_Enemy_Explode");
            m_shot = SoundManager.Get("sfx_Bee_Shot");
            m_points = 3000;
            // Three shots, one for each fire point in the waypoint 3 stop, each kept in Children.
            m_blast = new DroneBlast[3];
            for (int i = 0; i < m_blast.Length; i++)
            {
                m_blast[i] = new DroneBlast(this);
                Children.Add(m_blast[i]);
            }

            // Incremented after the alarm name is built, so the first drone's alarm uses 0.
            sm_drone_count++;
        }
        #endregion Constructor Region

        #region Method Region

        /// <summary>
        /// Flash while the hurt alarm runs, and make sure flashing is cleared once it ends so the
        /// sprite is not left in its flashed state. A dead drone does neither, as a flash would
        /// show its hidden sprite again.
        /// </summary>
        public override void Step(GameTime gameTime)
        {
            if (!m_hurt_alarm.IsDone && m_health > 0)
            {
                ToggleFlash(m_hurt_alarm.Remaining.TotalMilliseconds);
            }
            else if (m_flashing && m_health > 0)
            {
                ToggleFlash(0);
            }
            // Only a live drone moves; a dead one keeps its last Center.
            if (m_health > 0)
            {
                // The path advances by the current Speed, so while the speed is zero at waypoint 3
                // the drone stays where it is.
                m_path.Step(Speed);
                Center = m_start_pos + m_path.CurrentPos;
                switch (m_path.CurrentWaypoint)
                {
                    // Brake by 0.2 per step, but never below 1, so the drone keeps moving toward
                    // waypoint 3; from 15 the floor is reached after 70 steps.
                    case 2:
                        m_speed.X -= 0.2f;
                        m_speed.Y -= 0.2f;
                        if (m_speed.X < 1) m_speed.X = 1;
                        if (m_speed.Y < 1) m_speed.Y = 1;
                        m_blast_delay = 50;
                        break;
                    // Hold here: speed is forced to zero each step and the start point shifts with
                    // the camera, so the drone keeps its horizontal place on screen while
                    // m_blast_delay runs down from 50.
                    case 3:
                        m_speed.X = 0;
                        m_speed.Y = 0;
                        m_start_pos.X += CameraManager.ActiveDelta.X;
                        // The speed is zeroed first and only restored afterwards, once the
                        // countdown reaches 0; reversing the order would let the zeroing win and
                        // the drone would never leave waypoint 3.
                        if (--m_blast_delay <= 0)
                        { 
                            m_speed.X = sm_drone_speed;
                            m_speed.Y = sm_drone_speed;
                        }
                        // Shots are 15 steps apart: from 50 the countdown hits 35, 20 and 5 on the
                        // 15th, 30th and 45th step of the stop, each firing its own blast.
                        if (m_blast_delay == 35)
                        {
                            m_blast[0].Initialise(null);
                            SoundManager.Play(m_shot);
                        }
                        else if (m_blast_delay == 20)
                        {
                            m_blast[1].Initialise(null);
                            SoundManager.Play(m_shot);
                        }
                        else if (m_blast_delay == 5)
                        {
                            m_blast[2].Initialise(null);
                            SoundManager.Play(m_shot);
                        }
                        break;
                    // Speed up by 0.1 per step, capped at 22.5, and put m_blast_delay back to 50.
                    case 4:
                        m_speed.X += 0.1f;
                        m_speed.Y += 0.1f;
                        if (m_speed.X > sm_drone_speed * 1.5f) m_speed.X = sm_drone_speed * 1.5f;
                        if (m_speed.Y > sm_drone_speed * 1.5f) m_speed.Y = sm_drone_speed * 1.5f;
                        m_blast_delay = 50;
                        break;
                }
            }
            base.Step(gameTime);
        }

        /// <summary>
        /// Readies the drone for another run: parameters first so start position and speed are set,
        /// then visuals, shots, a health of 20, and a restarted path.
        /// </summary>
        public override void Initialise(string Parameters)
        {
            ParseInitParams(Parameters);
            m_life = 0;
            Enabled = true;
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Drone"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.Play();
            // Shots from an earlier run are switched off.
            foreach (DroneBlast d in m_blast) d.Enabled = false;
            HitBox.Enabled = true;
            CurrentAnimation.Visible = true;
            m_blast_delay = 50;
            m_health = 20;
            Weight = m_enemy_weight;

            m_path.Start();

            base.Initialise(Parameters);
        }

        /// <summary>
        /// Expects "x,y" with an optional third field "Down"; anything else, or no third field,
        /// means Up. float.Parse throws on a bad coordinate, and fewer than two fields throws
        /// IndexOutOfRangeException.
        /// </summary>
        public override void ParseInitParams(string Params)
        {
            string[] strargs = Params.Split(',');
            m_start_pos.X = float.Parse(strargs[0]);
            m_start_pos.Y = float.Parse(strargs[1]);
            m_vertical_direction = Direction.Up;
            if (strargs.Length > 2 && strargs[2].Trim() == "Down")
            {
                m_vertical_direction = Direction.Down;
            }
            if (m_vertical_direction == Direction.Up)
            {
                m_path.MirrorY = true;
            }
            else
            {
                m_path.MirrorY = false;
            }
            // Center starts at the start position; Step then places it at the start plus the path
            // offset.
            Center = m_start_pos;
            m_speed.X = sm_drone_speed;
            m_speed.Y = sm_drone_speed;
            base.ParseInitParams(Params);

        }

        /// <summary>
        /// Any hit restarts the hurt flash. At zero or below the drone stops, drops its soul,
        /// scores, shows an explosion plus a second effect 100 to the right, and hides with its hit
        /// box off; it is not disabled.
        /// </summary>
        public override void TakeHit(float Damage, Vector2 Location)
        {
            m_hurt_alarm.ReStart();
            m_health -= Damage;
            if (m_health <= 0)
            {
                m_speed = Vector2.Zero;
                DropSoul(Center);
                AwardScore();
                EffectsHandler.Create(Center.X, Center.Y, m_explosion_size, EffectsHandler.EffectType.Explosion);
                EffectsHandler.Create(Center.X + 100, Center.Y, m_explosion_size, EffectsHandler.EffectType.Robot_Death);
                SoundManager.Play(m_explode);
                HitBox.Enabled = false;
                CurrentAnimation.Visible = false;
            }
            base.TakeHit(Damage, Location);
        }

        /// <summary>
        /// Scatters a random number of smoke effects, drawn from RandomNumber.GetInt(3, 5), within
        /// 150 horizontally and 100 vertically of Center.
        /// </summary>
        public void DropSmoke()
        {
            int smokes = RandomNumber.GetInt(3, 5);
            for (int i = 0; i < smokes; i++)
            {
                Vector2 p = Center;
                float x = RandomNumber.GetFloat(p.X - 150, p.X + 150);
                float y = RandomNumber.GetFloat(p.Y - 100, p.Y + 100);
                EffectsHandler.Create(x, y, 1, EffectsHandler.EffectType.Smoke, 7);
            }
        }
        #endregion Method Region
    }


    /// <summary>
    /// Shot owned by a Drone. It starts disabled; Initialise fires it left from the drone's centre,
    /// Step counts m_life down to a fade, and HandleCollision can cut it short.
    /// </summary>
    class DroneBlast : Actor
    {
        #region Field Region
        /// <summary>
        /// Gives each shot a distinct object name.
        /// </summary>
        protected static int sm_drone_blast_count = 0;
        protected Drone m_parent;
        /// <summary>
        /// Steps left before the fade; set to 100 when fired.
        /// </summary>
        protected int m_life;
        protected int m_trail_interval;
        #endregion Field Region

        #region Constructor Region
        public DroneBlast(Drone Parent) : base("obj_Drone_Blast_" + sm_drone_blast_count) {
            m_parent = Parent;
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 50, 55, 25, 20);
            m_bounding_box = new BoundingBox(this, BoundingBox.BoxType.Bounding, 50, 55, 25, 20);
            Weight = 0;
            Enabled = false;
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Drone_Blast"));
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.Pivot = new Vector2(50, 50);
            // Drawn one layer above its drone.
            CurrentAnimation.Layer = m_parent.CurrentAnimation.Layer + 1;

            sm_drone_blast_count++;
        }
        #endregion Constructor Region

        #region Method Region

        public override void  HandleCollision(Collision Collision)
        {
            // Hitting the player reports the parent drone as the enemy and switches the shot off
            // at once.
            if (Collision.Subject.Name == "obj_Player")
            {
                ((Player)Collision.Subject).HitEnemy(m_parent, Collision.Intersection, Collision.ApproachDirection);
                Enabled = false;
            }
            else if (Collision.Subject.BasicType == BasicTypes.Surface)
            {
                // Hitting a surface shortens life to 1 so the next Step starts the fade; a shot
                // with life 1 or less is left as it is.
                if (m_life > 1) m_life = 1;
            }
            base.HandleCollision(Collision);
        }

        public override void Step(GameTime gameTime)
        {
            // Life reaches 0 exactly once: on that step the shot stops, swaps to the fade sprite
            // that disappears when done, and turns collision off. After that life is negative and
            // neither branch runs.
            if (--m_life == 0)
            {
                m_speed = Vector2.Zero;
                m_direction = Vector2.Zero;
                CurrentAnimation.FrameDelay = 3;
                CurrentAnimation.OnFinish = Animation.Finish.Disappear;
                CurrentAnimation.SetSprite(SpriteManager.Get("spr_Drone_Blast_fade"));
                HitBox.Enabled = false;
                BoundingBox.Enabled = false;
            }
            else if (m_life > 0)
            {
                // Spin by a fixed angle each step, wrapping back by 6.3 once past it.
                CurrentAnimation.Rotation += 0.61086524f;
                if (CurrentAnimation.Rotation > 6.3f)
                {
                    CurrentAnimation.Rotation -= 6.3f;
                }

                // The counter goes 1, 2, 3, so a trail puff appears on every third step.
                if (++m_trail_interval > 2)
                {
                    EffectsHandler.Create(Center.X, Center.Y, 1, EffectsHandler.EffectType.EnergyTrail);
                    m_trail_interval = 0;
                }
            }
            base.Step(gameTime);
        }

        public override void Initialise(string Parameters)
        {
            // Fires from the drone's centre; the boxes are updated right away so they match the
            // new position.
            Center = m_parent.Center;
            HitBox.Update();
            BoundingBox.Update();
            Enabled = true;
            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Drone_Blast"));
            CurrentAnimation.FrameDelay = 7;
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.Visible = true;
            CurrentAnimation.Rotation = 0;
            CurrentAnimation.Play();
            HitBox.Enabled = true;
            BoundingBox.Enabled = true;
            // Travels left at speed 7 for 100 steps unless it hits something first.
            m_direction.X = -1;
            m_speed.X = 7;
            m_trail_interval = 0;
            m_life = 100;
            base.Initialise(Parameters);
        }
        #endregion Method Region
    }
}
