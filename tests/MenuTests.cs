using System.IO;
using Engine.Lists;
using Engine.Objects;
using Microsoft.Xna.Framework.Media;
using Shmup.Game;
using Xunit;

namespace Shmup.Tests
{
    /// <summary>
    /// Same collection as PlayTests, so the tests on the one game run one at a time.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// Text of the named element in the enabled GUI that holds it.
        /// </summary>
        private static string Shown(string Element)
        {
            return GameDriver.ShownGuiWith(Element).GetText(Element).GetValue();
        }

        [Fact]
        public void GoAndClassicOpenTheLevelSelectOfTheirOwnSaves()
        {
            // World 0 with eight open levels and world 1 with one; 1-1 gets a medal and a score of
            // 1234.
            SaveGameData console = GameDriver.MakeSave(8, 1);
            console.worlds[0].levels[0].medal = true;
            console.worlds[0].levels[0].score = 1234;
            GameDriver.WriteSave("Console", console);
            File.Delete(Path.Combine(GameDriver.SaveFolder, "Classic.sav"));

            GameDriver.ToTitle();
            GameDriver.ToLevelSelect();
            Assert.Equal("THE GRAVEYARD", Shown("txt_World_Name"));
            // 1234 shows as seven digits in groups of three. txt_7, the eighth slot, reads 1-8.
            Assert.Equal("0,001,234", Shown("txt_score_0"));
            Assert.Equal("1-8", Shown("txt_7"));
            GUI select = GameDriver.ShownGuiWith("txt_World_Name");
            Assert.True(select.GetButton("btn_Next").Enabled);
            Assert.False(select.GetButton("btn_Back").Enabled);

            // Next goes behind the shutters to the next open world, Back returns.
            GameDriver.Press(OuyaController.ButtonY);
            GameDriver.Until(() => Shown("txt_World_Name") == "ROBOT FACTORY", 300, "world 1");
            GameDriver.Frames(60);
            // World 1 is the last open world and has one level, so Next and the second slot are
            // off.
            Assert.False(select.GetButton("btn_Next").Enabled);
            Assert.Equal("2-1", Shown("txt_0"));
            Assert.False(select.GetText("txt_1").Enabled);
            GameDriver.Press(OuyaController.ButtonX);
            GameDriver.Until(() => Shown("txt_World_Name") == "THE GRAVEYARD", 300, "back to world 0");

            // Classic has a new save of its own: world 0 with 1-1 open only.
            GameDriver.Frames(60);
            GameDriver.Press(OuyaController.ButtonB);
            GameDriver.Until(() => GameDriver.ShownGuiWith("btn_Go") != null, 300, "the title");
            GameDriver.Frames(30);
            GameDriver.Choose("btn_Classic");
            GameDriver.Until(() => GameDriver.ShownGuiWith("txt_World_Name") != null, 300, "the level select");
            GameDriver.Frames(60);
            Assert.Equal(0, SaveLoadHelper.GameMode);
            Assert.Equal("1-1", Shown("txt_0"));
            // select is the GUI found on the first visit; these checks hold it to be the one the
            // level select shows again.
            Assert.False(select.GetText("txt_1").Enabled);
            Assert.False(select.GetButton("btn_Next").Enabled);
            Assert.Single(GameDriver.ReadSave<SaveGameData>("Classic.sav").worlds);
        }

        [Fact]
        public void TheOptionsPageSavesTheMusicChoice()
        {
            GameDriver.ToTitle();
            GameDriver.Choose("btn_Options");
            GameDriver.Until(() => GameDriver.ShownGuiWith("btn_Music") != null, 300, "the options page");
            GameDriver.Frames(60);
            bool before = SaveLoadHelper.MusicOn;

            GameDriver.Choose("btn_Music");
            Assert.Equal(!before, GameDriver.ReadSave<GenericSaveData>("generic.sav").m_music_on);
            // If music was on before, it is now muted, and the label shows the new state.
            Assert.Equal(before, MediaPlayer.IsMuted);
            Assert.Equal(before ? "OFF" : "ON", Shown("txt_Music"));

            // Pressed again, the choice is back as it was for the tests that follow.
            GameDriver.Choose("btn_Music");
            Assert.Equal(before, GameDriver.ReadSave<GenericSaveData>("generic.sav").m_music_on);

            // Stats, then credits, with the stick held down while the shutters close on them.
            GameDriver.Frames(30);
            foreach (string page in new[] { "txt_Coins", "txt_Credit_0" })
            {
                int button = page == "txt_Coins" ? OuyaController.ButtonY : OuyaController.ButtonX;
                // A two-frame tap rather than Press, so the stick can be held while the page
                // changes.
                OuyaController.SetButton(button, true);
                GameDriver.Frames(2);
                OuyaController.SetButton(button, false);
                OuyaController.SetAxis(OuyaController.AxisLeftY, -32767);
                GameDriver.Until(() => GameDriver.ShownGuiWith(page) != null, 300, page);
                OuyaController.SetAxis(OuyaController.AxisLeftY, 0);
                GameDriver.Frames(60);
                GameDriver.Press(OuyaController.ButtonB);
                GameDriver.Until(() => GameDriver.ShownGuiWith("btn_Music") != null, 300, "back to the options");
                GameDriver.Frames(60);
            }
        }
    }
}
