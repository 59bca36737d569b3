using Engine.Lists;
using Engine.Objects;
using Shmup.Game;
using Shmup.Game.Actors;
using Xunit;

namespace Shmup.Tests
{
    /// <summary>
    /// In the Game collection with MenuTests: one game, one test at a time.
    /// </summary>
    [Collection("Game")]
    public class PlayTests
    {
        [Fact]
        public void PlayingOneOneToItsEndTalliesAndSavesTheScoreAndTheNextLevel()
        {
            GameDriver.WriteSave("Console", GameDriver.MakeSave(1));
            GameDriver.StartLevel("btn_0");
            Assert.Equal("LEVEL 1-1", GuiManager.Get("gui_LevelIntro").GetText("txt_Level_Name").GetValue());

            // The player's fire kills the first zombie: flying level with it, shooting, the kill
            // adds its points, and its soul, once picked up, shows on the HUD.
            Player player = (Player)ObjectManager.GetObject("obj_Player");
            // The starting height; LineUp steers back to it once no zombie is there.
            float start = player.Center.Y;

            // The d-pad alone, with the stick at rest, flies the player up.
            OuyaController.SetButton(OuyaController.DPadUp, true);
            GameDriver.Until(() => player.Center.Y < start - 40, 300, "the d-pad flying the player up");
            OuyaController.SetButton(OuyaController.DPadUp, false);

            Shmup.Game.Actors.Enemies.Zombie zombie = (Shmup.Game.Actors.Enemies.Zombie)ObjectManager.GetObject("obj_Zombie_1");
            // While PlayUntil holds A, the player is steered each frame at the zombie while it is
            // enabled, else back to the start height. The loop ends on the first soul or on a
            // death, and a death fails the test.
            GameDriver.PlayUntil(() => { GameDriver.LineUp(player, zombie.Enabled ? zombie : null, start); return ScoreKeeper.Souls > 0; }, 1200, "the first zombie's soul");
            Assert.Equal(1, ScoreKeeper.Enemies);
            // A single kill gives 2000 points and one soul, and the HUD shows the soul count with
            // two digits.
            Assert.Equal(2000, ScoreKeeper.Score);
            Assert.Equal(1, ScoreKeeper.Souls);
            Assert.Equal("01", GuiManager.Get("gui_HUD").GetText("txt_Souls").GetValue());

            // Back at its start height, it flies on to the level end.
            GameDriver.PlayUntil(() => { GameDriver.LineUp(player, null, start); return GuiManager.Get("gui_LevelEnd").Enabled; }, 6000, "the level end");

            // A skips the counting up; the save already holds the result.
            GameDriver.Press(OuyaController.ButtonA);
            GameDriver.Frames(30);
            // With the tally skipped, the label shows the final score in the seven-digit form; for
            // example, 2000 shows as 0,002,000.
            Assert.Equal(ScoreKeeper.Score.ToString("0,000,000"), GuiManager.Get("gui_LevelEnd").GetText("txt_Score").GetValue());
            SaveGameData save = GameDriver.ReadSave<SaveGameData>("Console.sav");
            // Finishing 1-1 opens 1-2, so world 0 now holds two levels, and 1-1 keeps the score
            // just made.
            Assert.Equal(2, save.worlds[0].levels.Count);
            Assert.Equal(ScoreKeeper.Score, save.worlds[0].levels[0].score);

            GameDriver.Choose("btn_Button_Next_Level");
            GameDriver.Until(() => GuiManager.Get("gui_LevelIntro").GetText("txt_Level_Name").GetValue() == "LEVEL 1-2", 600, "level 1-2");
        }

        /// <summary>Puts the player where its hit box covers the other's centre.</summary>
        private static void Touch(Engine.Objects.Actor Other)
        {
            Player player = (Player)ObjectManager.GetObject("obj_Player");
            // Boxes follow their owners when they step; these may not have stepped yet.
            Other.HitBox.Update();
            player.HitBox.Update();
            // Offset of the player's hit box from its location. Example: the other's box at (300,
            // 200), 40 by 60, has its centre at (320, 230). With an offset of (5, 10) and a 20 by
            // 30 box, the player goes to (305, 205). That puts its box at (310, 215), centred on
            // (320, 230).
            Microsoft.Xna.Framework.Vector2 box = player.HitBox.m_corners[0] - player.Location;
            player.Location = Other.HitBox.m_corners[0] + new Microsoft.Xna.Framework.Vector2(Other.HitBox.Width, Other.HitBox.Height) / 2
                - box - new Microsoft.Xna.Framework.Vector2(player.HitBox.Width, player.HitBox.Height) / 2;
        }

        [Fact]
        public void PauseCoinsTheDangerAlertAndDeathThenRetry()
        {
            GameDriver.WriteSave("Console", GameDriver.MakeSave(1));
            GameDriver.StartLevel("btn_0");
            // Two seconds of game time into the level before the pause.
            GameDriver.Frames(120);

            // Start pauses and resumes.
            GameDriver.Press(OuyaController.ButtonStart);
            // Press holds Start for four frames, then lets go for four, so the pause is in place
            // when it returns.
            Assert.True(GuiManager.Get("gui_LevelPause").Enabled);
            Assert.True(Engine.Core.Pause);
            GameDriver.Press(OuyaController.ButtonStart);
            Assert.False(GuiManager.Get("gui_LevelPause").Enabled);
            Assert.False(Engine.Core.Pause);

            // A coin counts once, on the HUD too.
            Coin coin = (Coin)ObjectManager.GetObject("obj_coin_1");
            GameDriver.Until(() => coin.Enabled, 1200, "the first coin");
            // The player keeps moving, so it is put on the coin again each frame until the pickup
            // registers.
            GameDriver.Until(() => { Touch(coin); return coin.Collected; }, 60, "the coin picked up");
            // A second touch after the pickup must not count again.
            Touch(coin);
            GameDriver.Frames(2);
            Assert.Equal(1, ScoreKeeper.Coins);
            Assert.Equal("01", GuiManager.Get("gui_HUD").GetText("txt_Coins").GetValue());

            // Dying to a zombie while the danger alert shows counts in the stats.
            GameDriver.Until(() => GuiManager.Get("gui_Danger").Enabled, 1200, "the danger alert");
            // Read before the death, so only this one death is checked.
            int danger_deaths = SaveLoadHelper.Stats.DangerDeaths;
            Shmup.Game.Actors.Enemies.Zombie zombie = (Shmup.Game.Actors.Enemies.Zombie)ObjectManager.GetObject("obj_Zombie_5");
            GameDriver.Until(() => zombie.Enabled && zombie.HitBox.Enabled, 600, "a zombie");
            Player player = (Player)ObjectManager.GetObject("obj_Player");
            // Put on the zombie each frame until the hit kills it.
            GameDriver.Until(() => { Touch(zombie); return player.Dead; }, 60, "the player's death");
            GameDriver.Until(() => GuiManager.Get("gui_LevelPause").Enabled, 300, "the game over menu");
            Assert.NotEqual("", GuiManager.Get("gui_LevelPause").GetText("txt_Insult").GetValue());
            Assert.Equal(danger_deaths + 1, SaveLoadHelper.Stats.DangerDeaths);

            // Retry plays the level again from its start.
            int retries = SaveLoadHelper.TotalRetries;
            GameDriver.Frames(30);
            GameDriver.Choose("btn_Retry");
            GameDriver.Until(() => !player.Dead && !GuiManager.Get("gui_LevelPause").Enabled, 600, "the level again");
            Assert.Equal(retries + 1, SaveLoadHelper.TotalRetries);
            // The level starts over, so the coin count is back to zero and the first coin is off
            // again until it is reached.
            Assert.Equal(0, ScoreKeeper.Coins);
            Assert.False(coin.Enabled);
        }

        [Fact]
        public void TheMedalNeedsEveryCoinAndSoulAndCountsOnce()
        {
            GameDriver.WriteSave("Console", GameDriver.MakeSave(1));
            GameDriver.StartLevel("btn_0");
            GameDriver.Frames(60);
            int medals = SaveLoadHelper.TotalMedals;

            // Every soul, but one coin short of 20: no medal is given and the total of medals
            // stays.
            ScoreKeeper.Coins = 19;
            ScoreKeeper.Souls = ScoreKeeper.MaxEnemies;
            // Called directly, without playing to the level end; it writes the save read below.
            GameDriver.Level().FinishLevel();
            Assert.False(GameDriver.ReadSave<SaveGameData>("Console.sav").worlds[0].levels[0].medal);
            Assert.Equal(medals, SaveLoadHelper.TotalMedals);

            ScoreKeeper.Coins = 20;
            GameDriver.Level().FinishLevel();
            Assert.True(GameDriver.ReadSave<SaveGameData>("Console.sav").worlds[0].levels[0].medal);
            Assert.Equal(medals + 1, GameDriver.ReadSave<GenericSaveData>("generic.sav").m_total_medals);

            // A third finish, with the medal already held, adds none.
            GameDriver.Level().FinishLevel();
            Assert.Equal(medals + 1, SaveLoadHelper.TotalMedals);
        }

        [Fact]
        public void ASmallScoreIsTalliedToItsEndAndRetryAfterwardsAddsNoCoinsAgain()
        {
            GameDriver.WriteSave("Console", GameDriver.MakeSave(1));
            GameDriver.StartLevel("btn_0");
            GameDriver.Frames(60);
            int coins = SaveLoadHelper.CurrentCoins;

            // With a powerup on there is no bonus, so 30 points are all the tally has to count.
            SaveLoadHelper.ActivePowerup = 1;
            // FinishLevel adds these five coins to the current coins at once.
            ScoreKeeper.Score = 30;
            ScoreKeeper.Coins = 5;
            GameDriver.Level().FinishLevel();
            Assert.Equal(coins + 5, SaveLoadHelper.CurrentCoins);
            GameDriver.Until(() => GuiManager.Get("gui_LevelEnd").GetText("txt_Score").GetValue() == "0,000,030", 600, "the score tallied");

            // Once the tally is over, Retry: the finished level's coins are already counted.
            GameDriver.Frames(30);
            GameDriver.Choose("btn_Button_Retry");
            GameDriver.Until(() => !GuiManager.Get("gui_LevelEnd").Enabled, 600, "the level again");
            // Retry after the end adds no coins: still five more than at the start.
            Assert.Equal(coins + 5, SaveLoadHelper.CurrentCoins);
        }

        [Fact]
        public void TheEquippedMaskShieldAndMagnetWorkInPlay()
        {
            GameDriver.WriteSave("Console", GameDriver.MakeSave(1));
            // Title first, then the mask and powerup are set so the level starts with them; the
            // checks below treat 2 as the shield and 3 as the magnet.
            GameDriver.ToTitle();
            SaveLoadHelper.ActiveMaskID = 3;
            SaveLoadHelper.ActivePowerup = 2;
            GameDriver.StartLevel("btn_0");
            GameDriver.Frames(120);
            Assert.Equal("spr_Mask_3", ObjectManager.GetObject("obj_Player_Head").CurrentAnimation.Sprite.Name);

            // The shield takes the first hit.
            Player player = (Player)ObjectManager.GetObject("obj_Player");
            Shmup.Game.Actors.Enemies.Zombie zombie = (Shmup.Game.Actors.Enemies.Zombie)ObjectManager.GetObject("obj_Zombie_1");
            GameDriver.Until(() => zombie.Enabled && zombie.HitBox.Enabled, 600, "a zombie");
            Touch(zombie);
            // Two frames for the hit: the player lives and the shield is gone.
            GameDriver.Frames(2);
            Assert.False(player.Dead);
            Assert.False(ObjectManager.GetObject("obj_Player_Shield").Enabled);

            // The magnet draws the coins in.
            SaveLoadHelper.ActivePowerup = 3;
            Coin coin = (Coin)ObjectManager.GetObject("obj_coin_5");
            // Waits until the coin is on screen, left of the view's right edge.
            GameDriver.Until(() => coin.Enabled && coin.ScreenPos.X < CameraManager.ActiveWidth, 600, "a coin in view");
            float before = (coin.Location - player.Center).Length();
            GameDriver.Frames(3);
            // Within three frames the magnet halves its distance to the player.
            Assert.True((coin.Location - player.Center).Length() < before / 2);
            GameDriver.Until(() => coin.Collected, 60, "the coin reaching the player");
            // Back to no powerup, so later tests on the shared game run without one.
            SaveLoadHelper.ActivePowerup = 0;
        }
    }
}
