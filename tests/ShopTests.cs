/*
 * Drives the running game through the shop from the level select. It buys a powerup with souls and
 * a mask with coins, and checks the values and the saved file. It then tries a mask it cannot
 * afford, and presses back twice while the shutters close. Each step relies on the state and the
 * open page left by the step before it.
 */
using Engine.Lists;
using Engine.Objects;
using Shmup.Game;
using Xunit;

namespace Shmup.Tests
{
    /// <summary>
    /// Tests in the shared "Game" collection run one after another, not in parallel, since they
    /// drive one game and its save files.
    /// </summary>
    [Collection("Game")]
    public class ShopTests
    {
        /// <summary>
        /// Returns the shown GUI that has a btn_Action button, taken here as the shop; it is null
        /// until the shop opens, which the first wait relies on.
        /// </summary>
        private static GUI Shop()
        {
            return GameDriver.ShownGuiWith("btn_Action");
        }

        [Fact]
        public void BuyingAPowerupAndAMaskSpendsSoulsAndCoinsAndIsSaved()
        {
            GameDriver.WriteSave("Console", GameDriver.MakeSave(1));
            GameDriver.ToTitle();
            GameDriver.ToLevelSelect();
            // The values are set after reaching the level select, so the amounts checked below
            // start from 100 coins and 30 souls.
            SaveLoadHelper.CurrentCoins = 100;
            SaveLoadHelper.CurrentSouls = 30;
            SaveLoadHelper.ActivePowerup = 0;
            SaveLoadHelper.ActiveMaskID = 0;

            // Start on the level select opens the shop, on its powerups page.
            GameDriver.Press(OuyaController.ButtonStart);
            GameDriver.Until(() => Shop() != null, 600, "the shop");
            GameDriver.Frames(120);
            GameDriver.Choose("btn_powerup_0");
            GameDriver.Until(() => Shop().GetText("txt_Mask_Name").Enabled, 60, "the item window");
            GameDriver.Choose("btn_Action");
            Assert.Equal(1, SaveLoadHelper.ActivePowerup);
            // The first powerup took 25 souls: 30 minus 25 leaves 5.
            Assert.Equal(5, SaveLoadHelper.CurrentSouls);

            // Start again turns to the masks.
            GameDriver.Frames(30);
            GameDriver.Press(OuyaController.ButtonStart);
            GameDriver.Frames(120);
            GameDriver.Choose("btn_1");
            GameDriver.Until(() => Shop().GetText("txt_Mask_Name").Enabled, 60, "the item window");
            Assert.Equal("PAPER BAG", Shop().GetText("txt_Mask_Name").GetValue());
            // The price shows as three digits; 100 coins less 15 gives the 85 saved below.
            Assert.Equal("015", Shop().GetText("txt_Modal_Coins").GetValue());
            GameDriver.Choose("btn_Action");

            // Reading the file shows that the mask purchase and the earlier powerup purchase were
            // both written.
            GenericSaveData saved = GameDriver.ReadSave<GenericSaveData>("generic.sav");
            Assert.True(saved.masks[1].bought);
            Assert.Equal(1, saved.m_active_mask_id);
            Assert.Equal(85, saved.m_current_coins);
            Assert.Equal(1, saved.m_active_powerup);
            Assert.Equal(5, saved.m_current_souls);

            // A mask dearer than the coins left brings the alert and changes nothing.
            GameDriver.Frames(30);
            // With only 10 coins, mask 2 is out of reach, so the buy must leave coins, ownership
            // and the active mask as they were.
            SaveLoadHelper.CurrentCoins = 10;
            GameDriver.Choose("btn_2");
            GameDriver.Until(() => Shop().GetText("txt_Mask_Name").Enabled, 60, "the item window");
            GameDriver.Choose("btn_Action");
            Assert.True(Shop().GetButton("btn_Alert_Okay").Enabled);
            Assert.Equal(10, SaveLoadHelper.CurrentCoins);
            Assert.False(SaveLoadHelper.IsMaskBought(2));
            Assert.Equal(1, SaveLoadHelper.ActiveMaskID);

            // Back twice from page two while the shutters close stops at the first page.
            GameDriver.Frames(30);
            GameDriver.Choose("btn_Alert_Okay");
            GameDriver.Press(OuyaController.ButtonY);
            GameDriver.Frames(60);
            // Each tap is held for two frames and released for two, so both register as separate
            // presses before the close ends.
            for (int tap = 0; tap < 2; tap++)
            {
                OuyaController.SetButton(OuyaController.ButtonX, true);
                GameDriver.Frames(2);
                OuyaController.SetButton(OuyaController.ButtonX, false);
                GameDriver.Frames(2);
            }
            GameDriver.Frames(60);
            // A disabled back button means the shop is on its first page.
            Assert.False(Shop().GetButton("btn_Back").Enabled);
        }
    }
}
