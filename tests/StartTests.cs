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
            Assert.NotNull(GameDriver.Game);
            Assert.True(GameDriver.DinoWalked);

            GameDriver.ToTitle();
            GUI title = GameDriver.ShownGuiWith("btn_Go");
            Assert.NotNull(title.GetButton("btn_Classic"));
            Assert.NotNull(title.GetButton("btn_Options"));
        }
    }
}
