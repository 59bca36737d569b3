using System;
using Engine.Objects;
using Engine.Physics;
using Engine.Utilities;
using Microsoft.Xna.Framework;
using Xunit;
using Physics = Engine.Physics.Physics;

namespace Shmup.Tests
{
    /// <summary>The engine's collision and alarm rules that every job rests on.</summary>
    public class RuleTests
    {
        /// <summary>An actor with a box of its own size at its location.</summary>
        private class Box : Actor
        {
            public Box(float X, float Y, float Width, float Height, bool Collects) : base("box")
            {
                m_game_pos = new Vector2(X, Y);
                m_hit_box = new Engine.Objects.BoundingBox(this, Engine.Objects.BoundingBox.BoxType.Hit, Width, Height, 0, 0);
                m_bounding_box = new Engine.Objects.BoundingBox(this, Engine.Objects.BoundingBox.BoxType.Bounding, Width, Height, 0, 0);
                m_get_collisions = Collects;
                Enabled = true;
            }

            public int Hits;
            public Collision Last;

            public override void HandleCollision(Collision Collision)
            {
                Hits++;
                Last = new Collision();
                Last.Intersection = Collision.Intersection;
                Last.ApproachDirection = Collision.ApproachDirection;
                base.HandleCollision(Collision);
            }
        }

        private static Surface Ground(float X, float Y, float Width, float Height)
        {
            Surface ground = new Surface();
            ground.Initialise(new Vector2(X, Y), Width, Height);
            // The box follows its owner when the owner steps, as the level does each frame.
            ground.BoundingBox.Update();
            return ground;
        }

        [Fact]
        public void AnActorIsPushedOutOfASurfaceThroughTheNearestActiveEdge()
        {
            // 10 into the top of the ground, far from its sides: pushed straight up.
            Box faller = new Box(100, 490, 50, 20, true);
            Surface ground = Ground(0, 500, 1000, 100);
            Physics.GetActorCollisions(faller, ground);
            faller.DoCollisions();
            Assert.Equal(new Vector2(0, 10), faller.Last.Intersection);
            Assert.Equal(new Vector2(100, 480), faller.Location);

            // Only the left side is active: the same overlap goes out sideways instead.
            Box walker = new Box(-40, 490, 50, 20, true);
            Surface wall = Ground(0, 500, 1000, 100);
            wall.BoundingBox.ActiveEdges = Engine.Objects.BoundingBox.Edges.Left;
            Physics.GetActorCollisions(walker, wall);
            walker.DoCollisions();
            Assert.Equal(new Vector2(10, 0), walker.Last.Intersection);

            // No overlap, or a disabled surface, gives nothing.
            Box clear = new Box(100, 400, 50, 20, true);
            Physics.GetActorCollisions(clear, ground);
            ground.Enabled = false;
            Physics.GetActorCollisions(faller, ground);
            clear.DoCollisions();
            faller.DoCollisions();
            Assert.Equal(0, clear.Hits);
            Assert.Equal(1, faller.Hits);
        }

        [Fact]
        public void TwoActorsMeetOnceAtTheMiddleOfTheirOverlap()
        {
            Box low = new Box(0, 100, 100, 100, true);
            Box high = new Box(50, 20, 100, 100, true);

            // Both collect, so the pair is logged once, whichever is checked first.
            Physics.GetActorCollisions(low, high);
            Physics.GetActorCollisions(high, low);
            Physics.GetActorCollisions(low, low);
            low.DoCollisions();
            high.DoCollisions();
            Assert.Equal(1, low.Hits + high.Hits);

            Box checker = low.Hits == 1 ? low : high;
            Assert.Equal(new Vector2(75, 110), checker.Last.Intersection);
            // The other came down onto the lower one from above.
            Assert.Equal(checker == low, checker.Last.ApproachDirection.Y > 0);

            // One that does not collect is still met by one that does; a disabled box is not.
            Box still = new Box(0, 100, 100, 100, false);
            Physics.GetActorCollisions(high, still);
            high.DoCollisions();
            Assert.Equal(2, low.Hits + high.Hits);
            still.HitBox.Enabled = false;
            Physics.GetActorCollisions(high, still);
            high.DoCollisions();
            Assert.Equal(2, low.Hits + high.Hits);
        }

        [Fact]
        public void AlarmsRunDownInGameTimeAndAreDoneWhenStopped()
        {
            Alarms.Alarm never = Alarms.New("test_never", 0, 1);
            Assert.True(never.IsDone);

            Alarms.Alarm alarm = Alarms.New("test_alarm", 0, 0, 100, true);
            Assert.False(alarm.IsDone);
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(40));
            Alarms.Update(frame);
            Alarms.Update(frame);
            Assert.Equal(TimeSpan.FromMilliseconds(20), alarm.Remaining);
            Assert.False(alarm.IsDone);
            Alarms.Update(frame);
            Assert.True(alarm.IsDone);

            alarm.ReStart();
            Assert.Equal(alarm.Total, alarm.Remaining);
            alarm.Stop();
            Assert.True(alarm.IsDone);

            Alarms.Remove("test_alarm");
            Alarms.Remove("test_alarm");
            Assert.Null(Alarms.Get("test_alarm"));
            Assert.Same(never, Alarms.Get("test_never"));
            Alarms.Remove("test_never");
        }
    }
}
