/*
 * Controls one of the SoulGrinder's two hands as a mode machine tied to the owner's SGMode.
 * SetMode sets the position, destination, direction and speed for a new mode, and Step advances
 * it. In Enter and Move the hand eases vertically to m_destination; in Attack it winds up, swipes
 * sideways until a surface contact pins it to a wall, then exits downward or retreats to the
 * opposite wall. HandleCollision detects that contact and calls OnWall, which snaps the hand to a
 * screen edge and plays the dust and smack children. Hits cut both the hand's and the owner's
 * health and restart a hurt alarm that drives flashing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Engine.Graphics;
using Engine.Lists;
using Engine.Objects;
using Engine.Physics;


namespace Shmup.Game.Actors.Enemies
{
    class SGHand : Enemy
    {
        //-----------------------------------------------
        // Modes enum
        public enum HandMode
        {
            /// <summary>
            /// Step has no case for None or Wait, so in these modes it only flashes, scrolls and
            /// calls the base Step.
            /// </summary>
            None,
            Enter,
            Exit,
            Attack,
            Move,
            Retreat,
            Wait
        }

        // Hand types
        public enum Hands
        {
            /// <summary>
            /// The hand type picks the entry column and path in SetMode and the object name in the
            /// constructor.
            /// </summary>
            Hand1,
            Hand2
        }

        //-----------------------------------------------
        // Owner
        protected SoulGrinder m_owner;

        // Wait time
        protected int m_wait;
        
        // Trail create interval
        protected int m_trail_interval;

        // On wall?
        protected bool m_on_wall;

        // Health alarm
        protected Engine.Utilities.Alarms.Alarm m_hurt_alarm;

        // Sprites
        protected Sprite m_hand_sprite;
        /// <summary>
        /// The second sprite is shown when a swipe pins the hand to a wall; the attack sprite is
        /// shown during Attack.
        /// </summary>
        protected Sprite m_hand_sprite_2;
        protected Sprite m_hand_sprite_attack;

        // Hand type
        protected Hands m_hand_type;

        // The current mode for the SGHand
        protected HandMode m_hand_mode;

        // Destination
        protected float m_destination;

        // Extra Effects
        protected GameObject m_dust;
        /// <summary>
        /// The smack plays once at the impact point and then disappears. The dust repeats beside
        /// the hand while it sits on the wall.
        /// </summary>
        protected GameObject m_smack;

        // Sounds
        protected SoundEffect m_swipe_lr;
        /// <summary>
        /// LR plays for a rightward swipe and RL for a leftward one.
        /// </summary>
        protected SoundEffect m_swipe_rl;


        /// <summary>
        /// Constructor.
        /// </summary>

        public SGHand( SoulGrinder Owner, Hands HandType )
            : base(null)
        {
            // m_owner, m_hand_type and the sprites must all be assigned before Reset below,
            // because Reset sets the sprite and calls SetMode with the owner's mode.
            m_owner = Owner;

            // Set Type
            m_type = Owner.Type;

            // Bounding box
            m_bounding_box = new Engine.Objects.BoundingBox(this, Engine.Objects.BoundingBox.BoxType.Bounding, 80, 215, -70, -70);
            m_hit_box = new Engine.Objects.BoundingBox(this, Engine.Objects.BoundingBox.BoxType.Hit, 80, 215, -70, -70);
            Weight = 0;
            MoveThroughSurfaces = true;

            // The dust is drawn one layer below the hand and the smack one layer above it.
            CurrentAnimation.Layer = 19;

            // Create dust
            m_dust = new GameObject("obj_Hand_Dust");
            m_dust.CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.Repeat;
            m_dust.CurrentAnimation.SetSprite(SpriteManager.Get("spr_wall_dust"));
            m_dust.CurrentAnimation.FrameDelay = 5;
            m_dust.CurrentAnimation.Layer = CurrentAnimation.Layer - 1;
            Children.Add(m_dust);

            // Create smack
            m_smack = new GameObject("obj_Hand_Smack");
            m_smack.CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.Disappear;
            m_smack.CurrentAnimation.SetSprite(SpriteManager.Get("spr_smack"));
            m_smack.CurrentAnimation.Layer = CurrentAnimation.Layer + 1;
            Children.Add(m_smack);

            // Set hand type
            m_hand_type = HandType;

            // Sprites
            m_hand_sprite = SpriteManager.Get("spr_soulgrinder_hand_1");
            m_hand_sprite_2 = SpriteManager.Get("spr_soulgrinder_hand_2");
            m_hand_sprite_attack = SpriteManager.Get("spr_soulgrinder_hand_3");

            // Sounds
            m_swipe_lr = SoundManager.Get("sfx_Swipe_LR");
            m_swipe_rl = SoundManager.Get("sfx_Swipe_RL");

            // Set initial sprite
            CurrentAnimation.SetSprite(m_hand_sprite);
            CurrentAnimation.Positioning = Engine.Graphics.Animation.AnimationPositioning.Center;
            CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.Repeat;

            // Reset gives the hand 250 health and starts it in Enter mode.
            Reset();

            m_points = 500;
            // Each hand type gets its own name, so the two hands' hurt alarms do not share a key.
            m_name = (m_hand_type == Hands.Hand1 ? "obj_SoulGrinder_Hand1" : "obj_SoulGrinder_Hand2");

            // This is a 200 ms hurt alarm keyed by m_name, so m_name has to be assigned before
            // this line. Dispose removes the alarm by the same name.
            m_hurt_alarm = Engine.Utilities.Alarms.New(m_name, 0, 0, 200, false);

            // m_soul is taken out of ObjectManager and cleared, so the hand carries no soul.
            ObjectManager.Remove(m_soul);
            m_soul = null;
        }


        /// <summary>
        /// Dispose.
        /// </summary>

        public override void Dispose()
        {
            // Runs on the game thread when the hand is removed, before a later boss registers a
            // hand alarm of the same name.
            Engine.Utilities.Alarms.Remove(m_hurt_alarm.Name);

            base.Dispose();
        }


        //-------------------------------------------------------------
        // COLLISION RESPONSE

        /// <summary>
        /// Handle collision response.
        /// </summary>
 
        public override void HandleCollision(Collision Collision)
        {
            // Outside the owner's Hands1 and Hands2 modes, player bullets get no response from the
            // hand at all, because this returns before base.HandleCollision.
            if (m_owner.Mode != SoulGrinder.SGMode.Hands1 && m_owner.Mode != SoulGrinder.SGMode.Hands2 &&
                Collision.Subject.Name == "obj_Player_Bullet")
            {
                return;
            }

            // While the hand is pinned to a wall, contact with the player is skipped in the same
            // way.
            if (m_on_wall && Collision.Subject.Name == "obj_Player")
            {
                return;
            }
          
            // Only the first surface contact pins the hand; later contacts while it is on the wall
            // skip OnWall. Surface contacts still reach base.HandleCollision.
            if (Collision.Subject.BasicType == GameObject.BasicTypes.Surface)
            {
                if (!m_on_wall)
                {
                    OnWall(true);
                }
            }

            base.HandleCollision(Collision);
        }


        /// <summary>
        /// Take damage from hits from gameobjects.
        /// </summary>

        override public void TakeHit(float Damage, Vector2 Location)
        {
            // Restart alarm
            m_hurt_alarm.ReStart();

            // Take the damage - I always forget that boss paramters are called
            // Health when dealing with enemies...
            m_health -= Damage;
            
            // More bossy hacks
            m_owner.Health -= Damage;

            // Call base
            base.TakeHit(Damage, Location);
        }


        //-------------------------------------------------------------
        // GAME LOGIC

        /// <summary>
        /// Step.
        /// </summary>

        public override void Step(GameTime gameTime)
        {
            // While the owner is not Dying, the hand flashes for the time left on its alarm, and
            // the flash is switched off once the alarm is done.
            if (m_owner.Mode != SoulGrinder.SGMode.Dying)
            {
                if (!m_hurt_alarm.IsDone)
                {
                    ToggleFlash(m_hurt_alarm.Remaining.TotalMilliseconds);
                }
                else
                {
                    if (m_flashing)
                        ToggleFlash(0);
                }
            }

            // Scroll
            m_game_pos.X += CameraManager.m_active.m_delta.X;
            // The smack scrolls with the camera on its own. The dust is instead placed 45 left of
            // and 80 above the hand's X and Y on each step.
            m_smack.X += CameraManager.m_active.m_delta.X;
            m_dust.X = X - 45;
            m_dust.Y = Y - 80;

            // Move
            switch (m_hand_mode)
            {
                case HandMode.Enter:
                case HandMode.Move:
                    {
                        float distance_away = Math.Abs(m_game_pos.Y - m_destination);

                        // The move snaps to the destination once the gap is no larger than the
                        // current vertical speed. For example, a gap of 3 at speed 5 ends the move
                        // on this step.
                        if (distance_away <= m_speed.Y)
                        {
                            m_game_pos.Y = m_destination;
                            m_direction = Vector2.Zero;

                            // Enter ends in None and Move ends in Wait, each passing on the
                            // owner's current mode.
                            if (m_hand_mode == HandMode.Enter)
                                SetMode(m_owner.Mode, HandMode.None);
                            else
                                SetMode(m_owner.Mode, HandMode.Wait);
                        }
                        else if (distance_away < 160f)
                        {
                            // Inside 160 units the speed falls by 0.1 per step to a floor of 1.5.
                            // Enter's speed of 5 bottoms out after about 35 steps, and Move's 8
                            // after about 65.
                            m_speed.Y -= 0.1f;

                            if (m_speed.Y < 1.5f)
                                m_speed.Y = 1.5f;
                        }
                    } break;

                case HandMode.Exit:
                    {
                        if (Math.Abs(m_game_pos.Y - m_destination) <= m_speed.Y)
                        {
                            m_game_pos.Y = m_destination;
                            m_direction = Vector2.Zero;
                            // Exit ends with the hand disabled once it reaches the destination of
                            // 960 set by SetMode.
                            Enabled = false;
                        }
                    
                        // Restart alarm
                        if (m_owner.Mode == SoulGrinder.SGMode.Leaving)
                        {
                            // While the owner is Leaving, the alarm is restarted whenever it runs
                            // out, so the hand keeps flashing on its way out.
                            if (m_hurt_alarm.IsDone)
                                m_hurt_alarm.ReStart();
                        }
                            
                    } break;

                case HandMode.Attack:
                    {
                        // Do wait
                        if (--m_wait == 0)
                        {
                            // m_wait counts down the wind-up set by SetMode: 25 steps in Hands1
                            // and 20 otherwise. On the step it reaches zero, vertical motion stops
                            // and horizontal speed becomes 20.
                            CurrentAnimation.Stop();
                            m_direction.Y = 0;
                            m_speed.X = 20;

                            // The hand is stepped back 25 units against the swipe direction, and a
                            // rightward swipe also adds VariableSettings.ScrollSpeed. When the
                            // wall countdown brings m_wait back to zero, m_direction.X is 0, so
                            // the else path runs.
                            if (m_direction.X == 1)
                            {
                                m_speed.X += VariableSettings.ScrollSpeed;
                                m_game_pos.X -= 25;
                            }
                            else
                            {
                                m_game_pos.X += 25;
                            }
                        }
                        else
                        {
                            // Reactivate hitbox
                            if (m_wait < -20)
                                m_bounding_box.Enabled = true;

                            // Trail...
                            if (--m_trail_interval <= 0 && !m_on_wall)
                            {

                                // This branch runs on every Attack step except the one where
                                // m_wait hits zero, wind-up included. The bounding box returns
                                // once m_wait drops below -20. A trail effect spawns whenever
                                // m_trail_interval runs out and then every 5 steps, except while
                                // the hand is on the wall. A rightward swipe uses the left-hand
                                // trail.
                                if (m_direction.X == 1)
                                {
                                    EffectsHandler.Create(m_game_pos.X, m_game_pos.Y, 1f,
                                        EffectsHandler.EffectType.SoulGrinderLeftHand);
                                }
                                else
                                {
                                    EffectsHandler.Create(m_game_pos.X, m_game_pos.Y, 1f,
                                        EffectsHandler.EffectType.SoulGrinderRightHand);
                                }

                                m_trail_interval = 5;
                            }
                        }

                        // Handle wall hit
                        if (m_on_wall)
                        {
                            // During the swipe m_wait is negative, so the first step on the wall
                            // sets it to 20, and the hand stays pinned while it counts down.
                            if (m_wait < 0)
                            {
                                m_wait = 20;
                            }
                            else if (m_wait == 0)
                            {
                                // When the count reaches zero again, Hands1 sends the hand down
                                // and out, while any other mode sends it across to the other wall.
                                if (m_owner.Mode == SoulGrinder.SGMode.Hands1)
                                {
                                    SetMode(m_owner.Mode, HandMode.Exit);
                                }
                                else
                                {
                                    SetMode(m_owner.Mode, HandMode.Retreat);
                                }
                            }
                        }
                    } break;

                case HandMode.Retreat:
                    {
                        if (m_on_wall)
                        {
                            // Retreat ends at the next wall contact. The normal sprite is set here
                            // because OnWall skips its sprite change in Retreat.
                            SetMode(m_owner.Mode, HandMode.Wait);
                            CurrentAnimation.SetSprite(m_hand_sprite);
                        }
                    } break;
            }

            // Call base
            base.Step(gameTime);
        }

        
        /// <summary>
        /// Reset.
        /// </summary>

        public void Reset()
        {
            m_hit_box.Enabled = true;
            m_bounding_box.Enabled = true;
            CurrentAnimation.Rotation = 0;
            CurrentAnimation.SetSprite(m_hand_sprite);
            CurrentAnimation.OnFinish = Engine.Graphics.Animation.Finish.Repeat;
            CurrentAnimation.Stop();
            CurrentAnimation.Play();
            Weight = 0;
            m_health = 250;
            m_trail_interval = 10;

            // OnWall(false) hides the dust and smack and snaps X to a screen edge, but
            // SetMode(Enter) then sets the position from scratch.
            OnWall(false);
            SetMode(m_owner.Mode, HandMode.Enter);
        }


        /// <summary>
        /// On wall.
        /// </summary>

        protected void OnWall(bool On)
        {
            // These are offsets from the camera's left edge: 140 on the left and 870 on the right
            // by default, used when leaving a wall or arriving in Retreat. An impact uses 75 and
            // 880 instead.
            m_on_wall = On;

            float offset = 140;
            float edge = 870;

            if (On)
            {
                // The bounding box is off while the hand is pinned; the Attack step turns it back
                // on later.
                m_bounding_box.Enabled = false;
                m_direction.X = 0;

                if (m_hand_mode != HandMode.Retreat)
                {
                    offset = 75;
                    edge = 880;

                    CurrentAnimation.SetSprite(m_hand_sprite_2);
                    CurrentAnimation.Stop();
                    CurrentAnimation.Play();
                
                    // The dust and smack copy the hand's flip. For a flipped hand, the smack sits
                    // 200 units to its left.
                    if ((CurrentAnimation.Flip & SpriteEffects.FlipHorizontally) == SpriteEffects.FlipHorizontally)
                    {
                        m_dust.CurrentAnimation.Flip |= SpriteEffects.FlipHorizontally;
                        m_smack.X = m_game_pos.X - 200;
                    }
                    else
                    {
                        m_dust.CurrentAnimation.Flip &= ~SpriteEffects.FlipHorizontally;
                        m_smack.X = m_game_pos.X;
                    }
                    m_smack.Y = m_game_pos.Y;
                    m_smack.Y -= m_smack.CurrentAnimation.Height / 2;
                    
                    m_smack.CurrentAnimation.Flip = CurrentAnimation.Flip;
                    m_smack.CurrentAnimation.Stop();
                    m_smack.CurrentAnimation.Play();
                
                    m_dust.Enabled = true;
                    m_smack.Enabled = true;
                }
            }
            else
            {
                m_hit_box.Enabled = true;
                CurrentAnimation.SetSprite(m_hand_sprite);
                CurrentAnimation.Stop();
                CurrentAnimation.Play();
                m_dust.Enabled = false;
                m_smack.Enabled = false;
            }

            // The side is chosen by comparing screen X with 480. With the camera at X 1000, an
            // impact on the left puts the hand at 1075, and one on the right puts it at 1880.
            if (ScreenPos.X < 480)
            {
                m_game_pos.X = CameraManager.m_active.m_location.X;
                m_game_pos.X += offset;
            }
            else
            {
                m_game_pos.X = CameraManager.m_active.m_location.X;
                m_game_pos.X += edge;
            }
        }

        
        /// <summary>
        /// Mode property.
        /// </summary>
        
        public HandMode Mode
        {
            get
            {
                return m_hand_mode;
            }
        }

        /// <summary>
        /// Leave mode.
        /// </summary>
        
        private void LeaveMode()
        {
        }


        // Set mode

        public void SetMode(SoulGrinder.SGMode PMode, HandMode Mode)
        {
            // Handle leaving mode
            LeaveMode();

            // Head1 and Head2 share the entry paths from above.
            bool head_mode = (PMode == SoulGrinder.SGMode.Head1 || PMode == SoulGrinder.SGMode.Head2);

            // Switch mode
            switch (Mode)
            {
                // Enter
                case HandMode.Enter:
                    {
                        // Each entry path starts from the camera's left edge and adds its own
                        // column.
                        m_game_pos.X = CameraManager.m_active.m_location.X;

                        if (m_hand_type == Hands.Hand1)
                        {
                            m_direction.X = 0;

                            if (PMode == SoulGrinder.SGMode.Hands1)
                            {
                                // In Hands1, Hand1 drops from Y -320 to 156 at column 75,
                                // unflipped.
                                m_game_pos.X += 75;
                                m_game_pos.Y = -320;
                                m_destination = 156;
                                m_direction.Y = 1;
                                CurrentAnimation.Flip = SpriteEffects.None;
                            }
                            else if (head_mode)
                            {
                                // In the head modes, Hand1 drops from -340 to 0.
                                m_game_pos.X += 75;
                                m_game_pos.Y = -340;
                                m_destination = 0;
                                m_direction.X = 0;
                                m_direction.Y = 1;
                                CurrentAnimation.Flip = SpriteEffects.None;
                            }
                            else
                            {
                                // In every other owner mode, Hand1 rises from 960 to 447 at column
                                // 140, flipped.
                                m_game_pos.X += 140;
                                m_game_pos.Y = 960;
                                m_destination = 447;
                                m_direction.Y = -1;
                                CurrentAnimation.Flip = SpriteEffects.FlipHorizontally;
                            }
                        }
                        else if (m_hand_type == Hands.Hand2)
                        {
                            m_direction.X = 0;

                            if (head_mode)
                            {
                                // In the head modes, Hand2 drops from -340 to 0 at column 910,
                                // flipped.
                                m_game_pos.X += 910;
                                m_game_pos.Y = -340;
                                m_destination = 0;
                                m_direction.Y = 1;
                                CurrentAnimation.Flip = SpriteEffects.FlipHorizontally;
                            }
                            else
                            {
                                // Otherwise Hand2 rises from 960 to 447 at column 885, unflipped.
                                m_game_pos.X += 885;
                                m_game_pos.Y = 960;
                                m_destination = 447;
                                m_direction.Y = -1;
                                CurrentAnimation.Flip = SpriteEffects.None;
                            }
                        }
                        
                        m_speed.X = 0;
                        // Entry is purely vertical at speed 5, and Step slows it near the end.
                        m_speed.Y = 5;
                    } break;

                case HandMode.Move:
                    {
                        m_speed.X = 0;
                        m_speed.Y = 8;
                        
                        // Move reads m_destination, so it has to be set through Destination first.
                        // An equal value picks -1, and Step then snaps at once, since a gap of 0
                        // is within speed 8.
                        if (m_destination > m_game_pos.Y)
                            m_direction.Y = 1;
                        else
                            m_direction.Y = -1;

                    } break;

                case HandMode.Exit:
                    {
                        m_direction.X = 0;
                        m_direction.Y = 1;
                        // Exit drops the hand at speed 10 to Y 960, where Step disables it.
                        m_speed.Y = 10;

                        m_destination = 960;
                    } break;

                // Attack
                case HandMode.Attack:
                    {
                        // The hand leaves the wall first, so its X moves to the default edge
                        // offset before the attack sprite is set.
                        if (m_on_wall)
                            OnWall(false);

                        CurrentAnimation.SetSprite(m_hand_sprite_attack);
                        // Zero speed holds the hand still for the wind-up.
                        m_speed = Vector2.Zero;

                        // The swipe heads toward the far side: from the right half of the screen
                        // it goes left and plays the right-to-left sound.
                        if (ScreenPos.X > 480)
                        {
                            m_direction.X = -1;
                            SoundManager.Play(m_swipe_rl);
                        }
                        else
                        {
                            m_direction.X = 1;
                            SoundManager.Play(m_swipe_lr);
                        }

                        // The hand is drawn unflipped when going left and flipped when going
                        // right.
                        if (m_direction.X == -1)
                            CurrentAnimation.Flip &= ~SpriteEffects.FlipHorizontally;
                        else
                            CurrentAnimation.Flip |= SpriteEffects.FlipHorizontally;

                        if (PMode == SoulGrinder.SGMode.Hands1)
                            m_wait = 25;
                        else
                            m_wait = 20;
                    } break;

                case HandMode.Retreat:
                    {
                        if (m_on_wall)
                            OnWall(false);

                        // Retreat crosses at speed 20, plus VariableSettings.ScrollSpeed when
                        // heading right, the same as the swipe.
                        m_speed.X = 20;

                        if (ScreenPos.X > 480)
                        {
                            m_direction.X = -1;
                        }
                        else
                        {
                            m_direction.X = 1;
                            m_speed.X += VariableSettings.ScrollSpeed;
                        }

                        m_wait = 25;
                    } break;
            }

            // The mode is stored last, so any code run inside the switch still sees the previous
            // mode.
            m_hand_mode = Mode;
        }


        // Destination property

        public float Destination
        {
            get { return m_destination; }
            set { m_destination = value; }
        }
    } // End of class
} // End of namespace
