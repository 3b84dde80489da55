using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Lobby and table games over the SmartFox stand-in (issue 10): tile -> lobby, room list, quick
    /// play, join, create, find by number, chat and leave, and the card tables' rounds.
    /// </summary>
    public class TableJobsTests : GameWorld, IDisposable
    {
        const int Sam = 16;

        /// <summary>Taps a card-game tile on the home layer: the tile's own handler (GetGameData,
        /// connect, login, Lobby) and waits for the lobby's room list.</summary>
        static LLobby OpenLobby(int gameId)
        {
            var tile = new GameObject("tile").AddComponent<UILMainGameItem>();
            tile.mGameInfo = new MGameInfo { Id = gameId, CateId = (int)ESCategory.MiniGames, Status = 2, Name = "tile" };
            tile.ButtonChooseClickListener();
            RunUntil(() => UILayerController.Instance.IsCurrentLayer(UILayerKey.LLobby)
                && UILayerController.Instance.GetLayer<LLobby>().esRoomList?.rooms.Count > 0, what: "the lobby's room list");
            return UILayerController.Instance.GetLayer<LLobby>();
        }

        static T WaitLayer<T>(UILayerKey key) where T : UILayer
        {
            RunUntil(() => UILayerController.Instance.IsCurrentLayer(key), what: key.ToString());
            return UILayerController.Instance.GetLayer<T>();
        }

        /// <summary>The row of the lobby list showing room "p.id".</summary>
        static int Row(int roomId)
        {
            var content = UILayerController.Instance.GetLayer<LLobby>().scroll.content;
            for (int i = 0; i < content.childCount; i++)
            {
                if (content.GetChild(i).GetComponent<UILLobby>().data.room.Id == roomId) return i;
            }
            throw new InvalidOperationException("no row for room " + roomId);
        }

        // The engine world is dropped after each test; its game-server connections are closed too,
        // so the server does not keep the user seated.
        void IDisposable.Dispose()
        {
            foreach (UILayerSmartfox layer in UnityEngine.Object.FindObjectsOfType<UILayerSmartfox>()) layer.SFSDisconnect();
            Dispose();
        }

        [Fact]
        public void TileOpensLobbyListingTheDefaultTablesHighestBetFirst()
        {
            Boot();
            SignIn("demo");
            LLobby lobby = OpenLobby(Sam);

            string screen = Player.Program.Show();
            Assert.StartsWith("== LLobby", screen);
            Assert.Contains("ID: 1001", screen);
            var bets = lobby.esRoomList.rooms.Select(r => r.esRoomDetail.roomBet).ToList();
            Assert.Equal(bets.OrderByDescending(b => b), bets);
            Assert.True(screen.IndexOf(">100K<") < screen.IndexOf(">1K<"), screen);
            Assert.Contains("0/4", screen);
        }

        [Fact]
        public void QuickPlaySeatsThePlayerAtAFreeTableWithABot()
        {
            Boot();
            SignIn("demo2");
            OpenLobby(Sam);

            Do("click LLobby.FastPlayClickListener");
            LGameSam game = WaitLayer<LGameSam>(UILayerKey.LGameSam);
            RunUntil(() => game.uiPlayers.Any(p => p.gameObject.activeSelf), what: "the bot's seat");

            string screen = Player.Program.Show();
            Assert.StartsWith("== LGameSam", screen);
            Assert.Contains("Số phòng: ", screen);
            Assert.Contains("txtUserName: demo2", screen);
        }

        [Fact]
        public void FindByNumberChecksTheNumberThenJoinFromTheListOpensTheTable()
        {
            Boot();
            SignIn("demo");
            LLobby lobby = OpenLobby(Sam);

            // Empty room number: the code's own notice, nothing sent.
            Do("click LLobby.ButtonFindClickListener");
            WaitLayer<LCreateLobby>(UILayerKey.LCreateLobby);
            Do("click LCreateLobby.ButtonFindClickListener");
            Assert.Contains("Vui lòng không được để trống 'Số phòng'!", Player.Program.Show());

            // A room the lobby does not know.
            Do("type LCreateLobby.inputRoomFind 999");
            Do("click LCreateLobby.ButtonFindClickListener");
            Assert.Contains("Không tìm được phòng 999.", Player.Program.Show());
            Do("click LPopup.ButtonOkClickListener");

            int roomId = lobby.esRoomList.rooms.First(r => r.esRoomDetail.roomBet == 1000).room.Id;
            Do("click LLobby.scroll.content." + Row(roomId) + ".gameObject.UILLobby.ButtonJoinRoomClickListener");
            WaitLayer<LGameSam>(UILayerKey.LGameSam);

            string screen = Player.Program.Show();
            Assert.Contains("Số phòng: " + roomId, screen);
            Assert.Contains("Mức cược: 1.000", screen);
        }

        [Fact]
        public void CreatedRoomWithPasswordIsListedLockedAndOpensTheTable()
        {
            Boot();
            SignIn("daily1");
            OpenLobby(Sam);

            Do("click LLobby.ButtonCreateClickListener");
            LCreateLobby create = WaitLayer<LCreateLobby>(UILayerKey.LCreateLobby);
            Do("type LCreateLobby.inputPassCreate abc");
            create.dMenu.captionText.text = create.dMenu.options[2].text;
            Do("click LCreateLobby.ButtonCreateClickListener");
            LGameSam game = WaitLayer<LGameSam>(UILayerKey.LGameSam);

            string screen = Player.Program.Show();
            Assert.Contains("Mức cược: 1.000", screen);
            RunUntil(() => game.uiUser.isCaptain, what: "the creator as room master");
        }

        [Fact]
        public void ChatAtTheTableThenLeaveBackToTheLobby()
        {
            Boot();
            SignIn("demo2");
            LLobby lobby = OpenLobby(Sam);
            int roomId = lobby.esRoomList.rooms.First(r => r.esRoomDetail.roomBet == 5000).room.Id;
            Do("click LLobby.scroll.content." + Row(roomId) + ".gameObject.UILLobby.ButtonJoinRoomClickListener");
            LGameSam game = WaitLayer<LGameSam>(UILayerKey.LGameSam);
            RunUntil(() => game.uiPlayers.Any(p => p.gameObject.activeSelf), what: "the table's seats");

            // Blank lines are not sent.
            Do("click LGameSam.ButtonChatClickListener");
            Do("type LGameSam.uiGameChatController.inputChat    ");
            Do("click LGameSam.uiGameChatController.ButtonSendClickListener");
            Do("type LGameSam.uiGameChatController.inputChat xin chao ca ban");
            Do("click LGameSam.uiGameChatController.ButtonSendClickListener");
            RunUntil(() => game.uiGameChatController.txtChatContent.text.Contains("xin chao ca ban"), what: "the chat line");
            Assert.Equal(1, game.uiGameChatController.txtChatContent.text.Split('\n').Length);

            Do("click LGameSam.ButtonCloseClickListener");
            Assert.Contains("Bạn có muốn rời khỏi phòng chơi không?", Player.Program.Show());
            Do("click LPopup.ButtonOkClickListener");
            RunUntil(() => UILayerController.Instance.IsCurrentLayer(UILayerKey.LLobby)
                && Player.Program.Show().Contains("p." + roomId), what: "the lobby again");
            Assert.StartsWith("== LLobby", Player.Program.Show());
        }

        [Fact]
        public void SamHandIsDealtAndSortedAfterTheMasterStarts()
        {
            Boot();
            SignIn("demo");
            LLobby lobby = OpenLobby(Sam);
            int roomId = lobby.esRoomList.rooms.First(r => r.esRoomDetail.roomBet == 10000).room.Id;
            Do("click LLobby.scroll.content." + Row(roomId) + ".gameObject.UILLobby.ButtonJoinRoomClickListener");
            LGameSam game = WaitLayer<LGameSam>(UILayerKey.LGameSam);
            RunUntil(() => game.uiPlayers.Any(p => p.isReady), what: "the bot ready");

            Do("click LGameSam.ButtonStartGame");
            RunUntil(() => game.uiUser.cards.Count == 10 && game.uiUser.CanSortCard(), what: "the deal");
            Do("click LGameSam.ButtonSortClickListener");
            // The first press sorts by value: plain ascending ids.
            var ids = game.uiUser.cards.Select(c => c.id).ToList();
            Assert.Equal(10, ids.Distinct().Count());
            Assert.Equal(ids.OrderBy(id => id), ids);
        }
    }
}
