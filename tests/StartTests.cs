/*
 * Starts the game to the title and checks the splash, the title's buttons, and that reloading the
 * Constants sheet keeps the texture already loaded.
 */
using Engine.Lists;
using Engine.Objects;
using Xunit;

namespace Shmup.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        [Fact]
        public void TheGameShowsTheSplashThenTheTitleWithItsThreeChoices()
        {
            GameDriver.ToTitle();
            Assert.True(GameDriver.DinoWalked);
            GUI title = GameDriver.ShownGuiWith("btn_Go");
            Assert.NotNull(title.GetButton("btn_Classic"));
            Assert.NotNull(title.GetButton("btn_Options"));

            // The sheet the start loaded loads again from what is already there.
            Microsoft.Xna.Framework.Graphics.Texture2D sheet = SpriteManager.Get("spr_Loading").Sheet;
            // Loading the same sheet again must list spr_Loading and hand back the same texture
            // object, not a new one.
            Assert.Contains("spr_Loading", SpriteManager.LoadSheet("Constants", "Constants"));
            Assert.Same(sheet, SpriteManager.Get("spr_Loading").Sheet);
        }
    }
}
