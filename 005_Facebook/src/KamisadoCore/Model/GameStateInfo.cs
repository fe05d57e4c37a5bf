using Evolution.Multiplayer;
using Evolution.Webservice.Enums;
using KamisadoCore.Controller;
using Newtonsoft.Json;

namespace KamisadoCore.Model
{
    /// <summary>
    /// Everything needed to go on with a game: the board, the players with their scores, and the
    /// state. It is the save game and the online payload. TimeStamp is in seconds since 1970.
    /// </summary>
    public class GameStateInfo : IStateConverter
    {
        public GameStateInfo()
        {
        }

        public GameStateInfo(int id)
        {
            Id = id;
        }

        public int Id { get; set; }
        public BoardStateInfo CurrentBoardState { get; set; }
        public GameConfig GameConfig { get; set; }
        public GameState State { get; set; }
        public GameType Type { get; set; }
        public int TimeStamp { get; set; }
        public PlayerInfo MyPlayerInfo { get; set; }
        public PlayerInfo OpponentPlayerInfo { get; set; }

        [JsonIgnore]
        public bool PlayedTillEnd
        {
            get { return State == GameState.Over; }
        }

        /// <summary>
        /// The local user is the side whose Id is MyPlayerInfo.Id; without MyPlayerInfo it is black.
        /// </summary>
        public int GetFinalScore(bool isOpponent)
        {
            var meBlack = MyPlayerInfo == null || GameConfig.BlackPlayer.Id == MyPlayerInfo.Id;
            return (meBlack != isOpponent ? GameConfig.BlackPlayer : GameConfig.WhitePlayer).Score;
        }

        public SessionStatus GetStatus(GameSessionStatus status, bool userHasGivenUp, bool opponentHasGivenUp, bool isMyTurn)
        {
            var decided = status.ToSessionStatus(userHasGivenUp, opponentHasGivenUp, isMyTurn);
            if (decided.HasValue || status != GameSessionStatus.Ended)
                return decided ?? SessionStatus.Unknown;
            var mine = GetFinalScore(false);
            var theirs = GetFinalScore(true);
            return mine > theirs ? SessionStatus.Won : mine < theirs ? SessionStatus.Lost : SessionStatus.Draw;
        }

        public override string ToString()
        {
            return string.Format("Id: {0}, Type: {1}, State: {2}, Score black/white: {3}/{4}, Board: {5}", Id, Type, State,
                GameConfig == null || GameConfig.BlackPlayer == null ? 0 : GameConfig.BlackPlayer.Score,
                GameConfig == null || GameConfig.WhitePlayer == null ? 0 : GameConfig.WhitePlayer.Score, CurrentBoardState);
        }
    }
}
