/*
 * A mortar shell owned by one Mortimer, which builds it once and calls Initialise each time it
 * fires. Initialise places the shell at the owner's centre, sends it left with an upward force,
 * and keeps it hidden for its first few steps. While the hit box is live, Step leaves a smoke
 * trail, and it disables the shell once the fade animation has finished. Touching the player or a
 * surface calls Pop, which freezes the shell, turns off its hit box and plays the fade once. The
 * owner also disables the shell when it falls below the screen.
 */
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
    class Mortar : Actor
    {
        /// <summary>
        /// Shared by all shells and raised once per constructed shell.
        /// </summary>
        protected static int sm_mortar_count = 0;
        protected int sm_weight = 20;
        protected Mortimer m_parent;
        /// <summary>
        /// Steps since the last smoke puff. It is reset on each puff and on each launch.
        /// </summary>
        protected int m_smoke_interval;
        protected Sprite m_shot_sprite;
        protected Sprite m_fade_sprite;
        /// <summary>
        /// Steps since launch. The shell stays invisible until this passes 2.
        /// </summary>
        protected int m_life;

        protected SoundEffect m_sfx_mortar_explode;
        
        


        public Mortar(Mortimer Parent) : base("")
        {

            m_parent = Parent;
            m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 55, 55, 19, 21);
            m_bounding_box = new BoundingBox(this, BoundingBox.BoxType.Bounding,60, 60, 10, 35);

            Weight = sm_weight;

            m_shot_sprite = SpriteManager.Get("spr_mortarshot");
            m_fade_sprite = SpriteManager.Get("spr_mortarshot_fade");

            
            CurrentAnimation.SetSprite(m_shot_sprite);
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            // Centres the pivot on the shot sprite, using the sprite's width and height as they
            // are at this point.
            CurrentAnimation.Pivot = new Vector2(CurrentAnimation.Width / 2, CurrentAnimation.Height / 2);
            CurrentAnimation.Layer = 99;

            m_sfx_mortar_explode = SoundManager.Get("sfx_Enemy_Death");
            m_basic_type = BasicTypes.Actor;

            sm_mortar_count++;
        }


        public override void HandleCollision(Collision Collision)
        {
            // The owning Mortimer is passed to HitEnemy, so the player is hit as if by the
            // launcher. The shell then pops at its own centre.
            if (Collision.Subject.Name == "obj_Player")
            {
                ((Player)Collision.Subject).HitEnemy(m_parent, Collision.Intersection, Collision.ApproachDirection);
                Pop(Center.X, Center.Y);
            }
            else if (Collision.Subject.BasicType == GameObject.BasicTypes.Surface)
            {
                Pop(Center.X, Center.Y);
            }

            // The base handling still runs after a pop.
            base.HandleCollision(Collision);
        }



        public override void Step(GameTime gameTime)
        {
            // The post-increment compares the old value. After Initialise sets 0, steps with
            // values 0, 1 and 2 stay hidden, and the shell appears on the fourth step.
            if (m_life++ > 2)
            {
                CurrentAnimation.Visible = true;
            }

            // The pre-increment counts 1, 2, 3, 4, so a puff comes every fourth step. Pop disables
            // the hit box, which stops the trail.
            if (++m_smoke_interval > 3 && m_hit_box.Enabled)
            {
                EffectsHandler.Create(Center.X, Center.Y, 1.0f, EffectsHandler.EffectType.Smoke);
                m_smoke_interval = 0;
            }

            // The fade sprite is set with Finish.None, so IsPlaying turns false after its last
            // frame. The shell then stays disabled until the next Initialise.
            if ((CurrentAnimation.Sprite == m_fade_sprite) && !CurrentAnimation.IsPlaying)
            {
                Enabled = false;
            }

            base.Step(gameTime);
        }


        public override void Initialise(string Parameters)
        {
            this.Center = m_parent.Center;

            // Starts the shell 20 units left of the owner's centre.
            m_game_pos.X -= 20;

            m_life = 0;

            Enabled = true;


            // Restores the looping shot sprite, because Pop left the one-shot fade sprite in
            // place.
            CurrentAnimation.SetSprite(m_shot_sprite);
            CurrentAnimation.OnFinish = Animation.Finish.Repeat;
            CurrentAnimation.Play();
            CurrentAnimation.Visible = false;

            HitBox.Enabled = true;

            // The shell moves left at 6 per step. The negative Y force lifts it, and the restored
            // Weight (zeroed by Pop) brings it back down.
            m_direction.X = -1;
            m_speed.X = 6;

            m_force.Y = -48;
            Weight = sm_weight;

            m_smoke_interval = 0;

            base.Initialise(Parameters);
        }


        public void Pop(float PopX, float PopY)
        {
            // Disabling the hit box first stops further collisions from popping the shell again
            // and ends the smoke trail in Step.
            HitBox.Enabled = false;
            m_direction.X = 0;
            m_speed.X = 0;
            Weight = 0;
            m_force = Vector2.Zero;

            // With no repeat, the fade plays once and then stops, which Step detects.
            CurrentAnimation.OnFinish = Animation.Finish.None;
            CurrentAnimation.SetSprite(m_fade_sprite);
            CurrentAnimation.FrameDelay = 3;
            CurrentAnimation.Play();

            SoundManager.Play(m_sfx_mortar_explode);
        }
    }
}
