using System.Reflection;
using Engine.Lists;
using Engine.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Shmup.Game;
using Shmup.Game.Actors;
using Shmup.Game.Actors.Enemies;
using Xunit;

namespace Shmup.Tests
{
    /// <summary>Enemies of each world, brought on where the level's camera is, as its triggers do.</summary>
    [Collection("Game")]
    public class EnemyTests
    {
        /// <summary>The first level of a world, from a save with worlds 0 to 2 open.</summary>
        private static void StartWorld(int World)
        {
            SaveGameData save = GameDriver.MakeSave(8, 8, 8);
            save.m_current_world = World;
            GameDriver.WriteSave("Console", save);
            GameDriver.StartLevel("btn_0");
            GameDriver.Frames(60);
        }

        /// <summary>The named enemy, initialised 700 right of the camera's left edge.</summary>
        private static T BringOn<T>(string Name, string Rest) where T : Enemy
        {
            T enemy = (T)ObjectManager.GetObject(Name);
            enemy.Initialise((CameraManager.m_active.m_location.X + 700) + "," + Rest);
            return enemy;
        }

        [Fact]
        public void ASnakeKilledHalfOutOfItsHoleCrumblesFromItsNextSegment()
        {
            StartWorld(0);
            Snake snake = BringOn<Snake>("obj_Snake_1", "520");
            GameDriver.Frame();

            // Risen 400 out of its hole: its lowest segment is still in it, the next one is out.
            snake.Location = snake.Location - new Vector2(0, 400);
            snake.TakeHit(20, snake.Center);
            GameDriver.Frames(3);
            Assert.True(snake.m_dying);
            Assert.Contains(ObjectManager.Objects, obj => obj is ParticleEffect && obj.Enabled && obj.CurrentAnimation.Sprite.Name == "spr_Snake_Crumble");
        }

        [Fact]
        public void AChargingSquidFollowsThePlayerSlowlyAndAMineHitStopsItsHum()
        {
            StartWorld(1);
            Player player = (Player)ObjectManager.GetObject("obj_Player");

            // Level with the player it charges; once it lunges, the player dropping away is
            // followed only a little each frame.
            Squid squid = BringOn<Squid>("obj_Squid_1", "0");
            squid.Center = new Vector2(squid.Center.X, player.Center.Y);
            GameDriver.Until(() => squid.CurrentAnimation.Sprite.Name == "spr_jellyfish_attack" && squid.CurrentAnimation.CurrentFrame > 2, 300, "the squid's lunge");
            float height = squid.Center.Y;
            player.Location = player.Location + new Vector2(0, 200);
            GameDriver.Frame();
            Assert.InRange(squid.Center.Y, height - 5, height + 5);

            // A mine the player flies into goes quiet with it.
            squid.Enabled = false;
            Mine mine = (Mine)ObjectManager.GetObject("obj_Mine_1");
            SoundEffectInstance hum = (SoundEffectInstance)typeof(Mine).GetField("m_sfx_mine_hum", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mine);
            mine.Initialise(player.Center.X + "," + player.Center.Y + "," + player.Center.X + "," + player.Center.Y);
            Assert.Equal(SoundState.Playing, hum.State);
            GameDriver.Until(() => !mine.Enabled, 10, "the mine hit");
            Assert.Equal(SoundState.Stopped, hum.State);
        }

        [Fact]
        public void AStrafingChopperRightOfTheViewKeepsItsPlaceOnScreen()
        {
            StartWorld(2);
            Chopper chopper = BringOn<Chopper>("obj_Chopper_1", "700,Strafe");
            GameDriver.Frame();
            float x = chopper.ScreenPos.X;
            GameDriver.Frames(30);
            Assert.InRange(chopper.ScreenPos.X, x - 1, x + 1);
        }
    }
}
