/*
 * Runs an enemy that carries a Surface and a cargo sprite 480 below its own position; bringing its
 * 80-by-80 hit box to zero health makes the surface and cargo fall. Initialise places the parts
 * and resets the hit box. TakeHit only applies damage once the object is left of the camera's
 * right edge. Step flashes while the hurt alarm runs and, after the snap, moves the surface, cargo
 * and hit box down together.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Engine.Objects;
using BoundingBox = Engine.Objects.BoundingBox;
using Microsoft.Xna.Framework.Graphics;
using Engine.Lists;
using Engine.Graphics;
using Microsoft.Xna.Framework.Audio;
using static Engine.Utilities.Alarms;
using Engine.Physics;

namespace Shmup.Game.Actors.Enemies
{
    class Hanger : Enemy
    {
        private static int sm_hanger_count = 0;

        protected Surface m_surface;
        protected GameObject m_cargo;
        protected Alarm m_hurt_alarm;

        protected SoundEffect m_sfx_hanger_snap;

        public Hanger(string Parameters) : base(Parameters)
        {
            // Clears the children set up by the base constructor, so the surface and cargo are the
            // only children.
            m_children.Clear();

            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 80, 80, -40, -40);
            m_surface = new Surface();
            m_children.Add(m_surface);
            MoveThroughSurfaces = true;

            m_get_collisions = false;

            m_cargo = new GameObject("obj_Hanger_Cargo_" + sm_hanger_count);
            m_cargo.CurrentAnimation.SetSprite(SpriteManager.Get("spr_hangercargo"));
            // The cargo stays hidden until Initialise shows it.
            m_cargo.CurrentAnimation.Visible = false;
            m_children.Add(m_cargo);

            m_hurt_alarm = Engine.Utilities.Alarms.New("Hanger_Hurt_" + sm_hanger_count, 0, 0, 600, false);
            sm_hanger_count++;

            CurrentAnimation.SetSprite(SpriteManager.Get("spr_Hanger"));
            CurrentAnimation.Layer = 27;
            m_cargo.CurrentAnimation.Layer = CurrentAnimation.Layer + 1;

            m_sfx_hanger_snap = SoundManager.Get("sfx_Hanger_Snap");

            m_stop_bullet = true;

            m_type = "Hanger";
            m_name = m_type;

            m_explosion_size = 0.8f;

            m_weight = 0;

            //no souls for this one
            ObjectManager.Remove(m_soul);
            m_soul = null;
        }

        public override void Step(GameTime gameTime)
        {
            // Flashes only while alive, as a flash would show the hidden sprite again.
            if (!m_hurt_alarm.IsDone && m_health > 0)
            {
                ToggleFlash(m_hurt_alarm.Remaining.TotalMilliseconds);
            }
            else if (m_flashing && m_health > 0)
            {
                ToggleFlash(0);
            }

            // After the snap, the surface and hit box drop by 15 each step, and the cargo stays 20
            // above the surface.
            if (m_health <= 0)
            {
                m_surface.Y += 15;
                m_cargo.Y = m_surface.Y - 20;
                m_hit_box.OffsetY += 15;
            }

            base.Step(gameTime);
        }

        public override void TakeHit(float Damage, Vector2 Location)
        {
            // Ignores hits while it is right of the camera's far edge, so it cannot be broken
            // before it shows on screen, and once it has snapped.
            if (m_health > 0 && X < (CameraManager.m_active.m_location.X + CameraManager.ActiveWidth))
            {
                m_health -= Damage;
                if (m_health <= 0)
                {
                    CurrentAnimation.Visible = false;
                    EffectsHandler.Create(Location.X, Location.Y, m_explosion_size, EffectsHandler.EffectType.Explosion);
                    // Moves the hit box onto the surface: offset (0, 480) is where Initialise
                    // placed the surface, and the box takes the surface's size, so the falling
                    // platform can still be hit.
                    m_hit_box.OffsetX = 0;
                    m_hit_box.OffsetY = 480;
                    m_hit_box.Width = m_surface.Width;
                    m_hit_box.Height = m_surface.Height;
                    SoundManager.Play(m_sfx_hanger_snap);
                }
                // Restarted on each accepted hit; Step only flashes while the hanger is alive.
                m_hurt_alarm.ReStart();
            }

            base.TakeHit(Damage, Location);
        }

        public override void Initialise(string Parameters)
        {
            Enabled = true;

            string[] Pars = Parameters.Split(',');

            // TryParse leaves 0 in any coordinate it cannot read.
            float.TryParse(Pars[0], out m_game_pos.X);
            float.TryParse(Pars[1], out m_game_pos.Y);

            Vector2 Pos = m_game_pos;
            // The surface sits 480 below the position and is 240 wide by 80 high.
            Pos.Y += 480;

            // Restores the hit box that a snap moved, so a reused hanger gets its 80-by-80 box
            // back at offset (80, 300).
            m_hit_box.Width = 80;
            m_hit_box.Height = 80;
            m_hit_box.OffsetX = 80;
            m_hit_box.OffsetY = 300;

            m_surface.Initialise(Pos, 240, 80);
            m_cargo.CurrentAnimation.Visible = true;
            // The cargo sits 40 left of the surface and 20 above it.
            m_cargo.X = m_surface.X - 40;
            m_cargo.Y = m_surface.Y - 20;
            
            CurrentAnimation.Visible = true;
            CurrentAnimation.Play();
            m_health = 10;

            m_weight = 0;

            // Runs once per Initialise call, so each reuse lowers the count again.
            ScoreKeeper.MaxEnemies--;

            base.Initialise(Parameters);
        }

        public override void HandleCollision(Collision Collision)
        {
            // Player contacts are dropped here and never reach the base handler.
            if (Collision.Subject.Name == "obj_Player")
            {
                return;
            }
            base.HandleCollision(Collision);
        }
    }
}
