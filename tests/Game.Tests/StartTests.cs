using Xunit;

namespace Game.Tests
{
    public class StartTests : GameWorld
    {
        [Fact]
        public void StartShowsLoginWithItsVersionLine()
        {
            StartServer();
            Player.Program.Boot();
            RunUntil(() => UILayerController.Instance != null && UILayerController.Instance.IsCurrentLayer(UILayerKey.LLogin)
                && WebServiceController.Instance.apiLinkConfig?.Count > 0, what: "the login layer and CheckAPI");

            string screen = Player.Program.Show();
            Assert.StartsWith("== LLogin", screen);
            Assert.Contains(Common.VersionGame(), screen);
        }
    }
}
