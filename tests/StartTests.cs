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
            GameDriver.Until(() => ObjectManager.GetObject("obj_Evnedor_Dino") != null, 300, "the splash");
            GameObject dino = ObjectManager.GetObject("obj_Evnedor_Dino");
            GameDriver.Until(() => dino.CurrentAnimation.CurrentFrame > 0, 300, "the dino walking");

            GameDriver.Until(() => GameDriver.ShownGuiWith("btn_Go") != null, 600, "the title screen");
            GUI title = GameDriver.ShownGuiWith("btn_Go");
            Assert.NotNull(title.GetButton("btn_Classic"));
            Assert.NotNull(title.GetButton("btn_Options"));
        }
    }
}
