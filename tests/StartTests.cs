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
        }
    }
}
