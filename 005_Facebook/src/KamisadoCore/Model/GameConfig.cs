namespace KamisadoCore.Model
{
    /// <summary>
    /// MaxScore is the score that wins the match.
    /// </summary>
    public class GameConfig
    {
        public PlayerInfo BlackPlayer { get; set; }
        public PlayerInfo WhitePlayer { get; set; }
        public int MaxScore { get; set; }
    }
}
