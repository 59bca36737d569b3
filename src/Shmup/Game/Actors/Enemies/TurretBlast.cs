/*
 * Builds a turret's laser blast: the actor holds the beam's hit box, while six child objects draw
 * the beam in segments spaced 118 units apart, plus one child that draws dust where the beam meets
 * a surface. Initialise anchors the blast to its parent turret and lays out the segments and boxes
 * from a direction given as the first '|'-separated parameter. Step hides the dust each frame, and
 * HandleCollision shows and moves it again on surface contact. Contact with the player is reported
 * as a hit from the parent turret.
 */
using System.Linq;

namespace Shmup.Game.Actors.Enemies {
  using Engine.Objects;
  using BoundingBox = Engine.Objects.BoundingBox;
  using Engine.Graphics;
  using Engine.Lists;
  using Engine.Physics;

  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;

  internal class TurretBlast : Actor {
    protected enum Direction {
      Up,
      Down,
      Left,
      Right
    }

    /// <summary>
    /// Shared across all blasts and added to object names, so each blast and its children get
    /// distinct names; it is raised only after the constructor has built them.
    /// </summary>
    protected static int sm_turret_blast_count = 0;

    protected Turret m_parent = null;
    protected GameObject[] m_laser = null;
    protected GameObject m_impact = null;

    /// <summary>
    /// Set only by Initialise, for Down, Up or Left; HandleCollision places dust for those same
    /// three cases.
    /// </summary>
    protected Direction m_facing;

    #region Construction

    public TurretBlast(Turret Parent) : base("obj_Turret_Blast_" + sm_turret_blast_count) {
      m_parent = Parent;

      // These sizes match the Down layout; Initialise later rewrites the hit box and copies it
      // into the bounding box.
      m_bounding_box = new BoundingBox(this, BoundingBox.BoxType.Bounding, 40.0f, 640.0f, 0.0f, 0.0f);
      m_hit_box = new BoundingBox(this, BoundingBox.BoxType.Hit, 40.0f, 640.0f, 0.0f, 0.0f);
      MoveThroughSurfaces = true;
      Weight = 0.0f;

      Sprite sprite = SpriteManager.Get("spr_Turret_Blast");
      CurrentAnimation.SetSprite(sprite);
      CurrentAnimation.OnFinish = Animation.Finish.Repeat;

      // The six segments start at offsets 0, 118, 236, 354, 472 and 590 along the beam.
      m_laser = new GameObject[6];
      for (int i = 0; i < m_laser.Count(); i++) {
        m_laser[i] = new GameObject("obj_laser_" + sm_turret_blast_count + "_" + i);
        m_laser[i].CurrentAnimation.SetSprite(sprite);
        m_laser[i].CurrentAnimation.FrameDelay = CurrentAnimation.FrameDelay;
        m_laser[i].CurrentAnimation.OnFinish = Animation.Finish.Repeat;
        m_laser[i].CurrentAnimation.Layer = -2;
        m_laser[i].CurrentAnimation.Pivot = new Vector2(m_laser[i].CurrentAnimation.Width / 2, m_laser[i].CurrentAnimation.Height / 2);
        m_laser[i].CurrentAnimation.Play();
        // Segments start disabled; SetSprite or a surface collision enables them.
        m_laser[i].Enabled = false;

        m_children.Add(m_laser[i]);
      }

      m_impact = new GameObject("obj_laser_impact_" + sm_turret_blast_count);
      m_impact.CurrentAnimation.SetSprite(SpriteManager.Get("spr_Turret_Blast_Ground"));
      m_impact.CurrentAnimation.FrameDelay = CurrentAnimation.FrameDelay;
      m_impact.CurrentAnimation.OnFinish = Animation.Finish.Repeat;
      // The dust layer is one above the segment layer, so -2 + 1 = -1.
      m_impact.CurrentAnimation.Layer = m_laser[0].CurrentAnimation.Layer + 1;
      m_impact.CurrentAnimation.Pivot = new Vector2(m_impact.CurrentAnimation.Width / 2, m_impact.CurrentAnimation.Height / 2);
      m_impact.CurrentAnimation.Play();
      m_impact.CurrentAnimation.Visible = false;

      m_children.Add(m_impact);

      m_basic_type = BasicTypes.Actor;
      sm_turret_blast_count++;
    }

    #endregion

    /// <summary>
    /// Hides the actor's own animation and hands the sprite to every segment, copying its modifier
    /// and frame delay; Stop before Play restarts each segment's animation.
    /// </summary>
    public void SetSprite(Sprite Spr) {
      CurrentAnimation.Visible = false;

      for (int i = 0; i < m_laser.Count(); i++) {
        m_laser[i].CurrentAnimation.OnFinish = Animation.Finish.Repeat;
        m_laser[i].CurrentAnimation.ActiveModifier = CurrentAnimation.ActiveModifier;
        m_laser[i].CurrentAnimation.FrameDelay = CurrentAnimation.FrameDelay;
        m_laser[i].CurrentAnimation.SetSprite(Spr);
        m_laser[i].CurrentAnimation.Stop();
        m_laser[i].CurrentAnimation.Play();
        m_laser[i].Enabled = true;
      }
    }

    #region Implementation

    public override void Step(GameTime gameTime) {
      // Cleared on every step, so the dust shows only while HandleCollision keeps re-showing it on
      // surface contact.
      m_impact.CurrentAnimation.Visible = false;

      base.Step(gameTime);
    }

    public override void HandleCollision(Collision Collision) {
      // Matched by name; the cast relies on the object with that name being a Player.
      if (Collision.Subject.Name == "obj_Player") {
        ((Player)Collision.Subject).HitEnemy(m_parent, Collision.Intersection, Collision.ApproachDirection);
      }
      else if (Collision.Subject.BasicType == BasicTypes.Surface) {
        m_impact.CurrentAnimation.Visible = true;

        for (int i = 0; i < m_laser.Count(); i++) {
          m_laser[i].Enabled = true;

          switch (m_facing) {
            case Direction.Down: {
                // show dust
                if (m_laser[i].Enabled) {
                  // The dust sits 20 units left of the blast and 55 units less than the Y of the
                  // surface's corner 0.
                  m_impact.X = X - 20.0f;
                  m_impact.Y = Collision.Subject.BoundingBox.m_corners[0].Y - 55.0f;
                }

                // rotate/flip dust
                m_impact.CurrentAnimation.Flip = SpriteEffects.FlipVertically;
                m_impact.CurrentAnimation.Rotation = 0.0f;
                break;
              }
            case Direction.Up: {
                // show dust
                m_impact.X = X - 20.0f;
                m_impact.Y = Collision.Subject.BoundingBox.m_corners[3].Y;

                // rotate/flip dust
                m_impact.CurrentAnimation.Flip = SpriteEffects.None;
                m_impact.CurrentAnimation.Rotation = 0.0f;
                break;
              }
            // The dust is placed 30 units short of the X of the surface's corner 3 and turned 90
            // degrees to face sideways.
            case Direction.Left: {
                // show dust
                m_impact.X = Collision.Subject.BoundingBox.m_corners[3].X - 30.0f;
                m_impact.Y = Y + 15.0f;

                // rotate/flip dust
                m_impact.CurrentAnimation.Flip = SpriteEffects.FlipVertically;
                m_impact.CurrentAnimation.Rotation = MathHelper.ToRadians(90);
                break;
              }
          }
        }
      }

      base.HandleCollision(Collision);
    }

    /// <summary>
    /// Parameters must carry the direction as its first field. If it matches no case, the segments
    /// and boxes keep the values from the last run.
    /// </summary>
    public override void Initialise(string Parameters) {
      Enabled = true;

      m_impact.CurrentAnimation.Visible = false;

      CurrentAnimation.Play();
      HitBox.Enabled = false;

      string[] Arguments = Parameters.Split('|');

      // The beam starts at the turret's position plus (95, 50).
      X = m_parent.X + 95.0f;
      Y = m_parent.Y + 50.0f;

      for (int i = 0; i < m_laser.Count(); i++) {
        m_laser[i].CurrentAnimation.Visible = true;

        switch (Arguments[0]) {
          case "Down": {
              m_laser[i].X = X;
              // Down stacks segments below the origin, so segment 2 sits at Y + 236.
              m_laser[i].Y = Y + (118 * i);

              HitBox.OffsetY = 0.0f;

              m_facing = Direction.Down;

              CurrentAnimation.Rotation = 0.0f;
              m_laser[i].CurrentAnimation.Rotation = 0.0f;

              m_hit_box.Width = 40.0f;
              m_hit_box.Height = 640.0f;
              m_hit_box.OffsetX = 20.0f;
              m_hit_box.OffsetY = 0.0f;
              break;
            }
          case "Up": {
              m_laser[i].X = X;
              m_laser[i].Y = Y - (118 * i);

              m_facing = Direction.Up;

              CurrentAnimation.Rotation = 0.0f;
              m_laser[i].CurrentAnimation.Rotation = 0.0f;

              m_hit_box.Width = 40.0f;
              m_hit_box.Height = 640.0f;
              m_hit_box.OffsetX = 20.0f;
              // With offset -530, the 640-tall box spans from 530 above the origin to 110 below
              // it.
              m_hit_box.OffsetY = -530.0f;
              break;
            }
          case "Left": {
              m_laser[i].X = X - (118 * i);
              m_laser[i].Y = Y - 10.0f;

              m_facing = Direction.Left;

              CurrentAnimation.Rotation = MathHelper.ToRadians(90);
              m_laser[i].CurrentAnimation.Rotation = CurrentAnimation.Rotation;

              // In the Left layout, the last segment, at X - 590, is hidden.
              if (i == m_laser.Length - 1) {
                m_laser[i].CurrentAnimation.Visible = false;
              }

              m_hit_box.Width = 640.0f;
              m_hit_box.Height = 40.0f;
              // This mirrors the Up case horizontally: the 640-wide box spans from 530 left of the
              // origin to 110 right of it.
              m_hit_box.OffsetX = -530.0f;
              m_hit_box.OffsetY = 20.0f;
            break;
            }
        }
      }

      // Keeps the bounding box the same size and offset as the hit box for the chosen direction.
      m_bounding_box.OffsetX = m_hit_box.OffsetX;
      m_bounding_box.OffsetY = m_hit_box.OffsetY;
      m_bounding_box.Width = m_hit_box.Width;
      m_bounding_box.Height = m_hit_box.Height;

      m_direction.X = 1.0f;
      m_direction.Y = 1.0f;

      // Lowers ScoreKeeper.MaxEnemies by one on every call to Initialise.
      ScoreKeeper.MaxEnemies--;

      base.Initialise(Parameters);
    }

    #endregion
  }
}
