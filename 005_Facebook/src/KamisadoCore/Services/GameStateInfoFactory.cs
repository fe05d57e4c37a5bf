/*
 * Builds the first payload of an online session: a starting board, both players taken from the
 * session's ids and names, the Running state and the online match length. The challenger is put on
 * white, so both clients agree on which person plays which colour.
 */
using Evolution.Multiplayer;
using KamisadoCore.Controller;
using KamisadoCore.Model;

namespace KamisadoCore.Services
{
    /// <summary>
    /// The first payload of an online session. The player who sent the challenge plays white, so both
    /// clients assign the same colours.
    /// </summary>
    public class GameStateInfoFactory : IPayloadFactory<GameStateInfo>
    {
        /// <summary>
        /// The score that wins an online match.
        /// </summary>
        private const int OnlineMaxScore = 3;

        public GameStateInfo CreateInstance(GameSession<GameStateInfo> gameSession)
        {
            var me = new PlayerInfo { Id = gameSession.MyId, Name = gameSession.MyName, Type = PlayerType.Local };
            var opponent = new PlayerInfo { Id = gameSession.MyOpponentId, Name = gameSession.MyOpponentsName, Type = PlayerType.OnlineOpponent };
            // The challenging client sets this to true and seats its own user on white, so both
            // clients place the same person on white.
            var meWhite = gameSession.UserInitiatedChallenge;
            return new GameStateInfo(gameSession.Id)
            {
                CurrentBoardState = new BoardStateInfoFactory().CreateInstance(),
                GameConfig = new GameConfig
                {
                    BlackPlayer = meWhite ? opponent : me,
                    WhitePlayer = meWhite ? me : opponent,
                    MaxScore = OnlineMaxScore
                },
                State = GameState.Running,
                Type = GameType.Online,
                MyPlayerInfo = me,
                OpponentPlayerInfo = opponent
            };
        }
    }
}
