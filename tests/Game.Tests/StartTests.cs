/*
 * Boots the game and checks that the first screen is the login layer showing the game's version
 * text.
 */
using Xunit;

namespace Game.Tests
{
    public class StartTests : GameWorld
    {
        [Fact]
        public void StartShowsLoginWithItsVersionLine()
        {
            Boot();

            string screen = Player.Program.Show();
            Assert.StartsWith("== LLogin", screen);
            Assert.Contains(Common.VersionGame(), screen);
        }
    }
}
