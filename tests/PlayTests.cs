using Engine.Lists;
using Engine.Objects;
using Shmup.Game;
using Shmup.Game.Actors;
using Xunit;

namespace Shmup.Tests
{
    [Collection("Game")]
    public class PlayTests
    {
        /// <summary>From the title, Go, then the level select's first open level.</summary>
        public static void StartLevel(string Button)
        {
            GameDriver.ToTitle();
            GameDriver.Choose("btn_Go");
            GameDriver.Until(() => GameDriver.ShownGuiWith("txt_World_Name") != null, 300, "the level select");
            GameDriver.Frames(60);
            GameDriver.Choose(Button);
            GameDriver.Until(() => GuiManager.Get("gui_HUD") != null && GuiManager.Get("gui_HUD").Enabled, 600, "the level's HUD");
        }

        /// <summary>Flies on, shooting, until the condition holds.</summary>
        public static void PlayUntil(System.Func<bool> Condition, int MaxFrames, string What)
        {
            OuyaController.SetButton(OuyaController.ButtonA, true);
            try
            {
                GameDriver.Until(() => Condition() || ((Player)ObjectManager.GetObject("obj_Player")).Dead, MaxFrames, What);
            }
            finally
            {
                OuyaController.SetButton(OuyaController.ButtonA, false);
                GameDriver.Frames(4);
            }
            Assert.False(((Player)ObjectManager.GetObject("obj_Player")).Dead, "the player died before " + What);
        }

        [Fact]
        public void PlayingOneOneToItsEndTalliesAndSavesTheScoreAndTheNextLevel()
        {
            GameDriver.WriteSave("Console", GameDriver.MakeSave(1));
            StartLevel("btn_0");
            Assert.Equal("LEVEL 1-1", GuiManager.Get("gui_LevelIntro").GetText("txt_Level_Name").GetValue());

            PlayUntil(() => GuiManager.Get("gui_LevelEnd").Enabled, 6000, "the level end");
            Assert.True(ScoreKeeper.Score > 0);

            // A skips the counting up; the save already holds the result.
            GameDriver.Press(OuyaController.ButtonA);
            GameDriver.Frames(30);
            Assert.Equal(ScoreKeeper.Score.ToString("0,000,000"), GuiManager.Get("gui_LevelEnd").GetText("txt_Score").GetValue());
            SaveGameData save = GameDriver.ReadSave<SaveGameData>("Console.sav");
            Assert.Equal(2, save.worlds[0].levels.Count);
            Assert.Equal(ScoreKeeper.Score, save.worlds[0].levels[0].score);

            GameDriver.Choose("btn_Button_Next_Level");
            GameDriver.Until(() => GuiManager.Get("gui_LevelIntro").GetText("txt_Level_Name").GetValue() == "LEVEL 1-2", 600, "level 1-2");
        }
    }
}
