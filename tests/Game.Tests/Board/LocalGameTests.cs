using System.Linq;
using Evolution.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.Board
{
    public class LocalGameTests : BoardTest
    {
        [Fact]
        public void TwoPlayersOnOneDevice_ALitFieldMovesThePiece_TheTurnPasses_TheNextForcedPieceIsSelected()
        {
            StartBoard();
            var builder = OpenOfflineSetUp();
            builder.Score = 3;
            builder.StartGame();
            Changed(UIScreen.InGame, UIScreen.StartOfflineGame);
            Assert.Equal(PlayerType.Human, Board.GameConfig.BlackPlayer.Type);
            Assert.Equal(3, Board.GameConfig.MaxScore);
            Assert.True(Board.AllowInput);

            Click(PieceAt(5, 7));
            Assert.True(Selected(PieceAt(5, 7)));
            Assert.True(Lit(5, 2));
            Assert.False(Lit(2, 5));
            Move(5, 7, 5, 2);

            Assert.True(Game.Board.IsBlacksTurn);
            Assert.True(Board.AllowInput);
            Assert.True(Selected(PieceAt(7, 0)));
            Assert.True(Lit(7, 4));
            Assert.True(ViewsMatchBoard());
            Move(7, 0, 7, 4);

            Assert.False(Game.Board.IsBlacksTurn);
            Assert.True(Selected(PieceAt(4, 7)));
            Assert.True(Lit(3, 6));
            Assert.True(ViewsMatchBoard());
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
