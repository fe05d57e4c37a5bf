/// <summary>
/// Declared in the global namespace: callers that import only KamisadoCore.Controller and callers that
/// import only KamisadoCore.Model both use it. Names that share a value mean the same kind of player:
/// a local human is Normal, the Sumo tutorial's human is ManualSumo, and the computer is AI.
/// </summary>
public enum PlayerType
{
    Normal = 0,
    Human = Normal,
    Local = Normal,
    HumanWithHint = Normal,
    HumanWithoutHint = 1,
    AI = 2,
    Ai = AI,
    Stockfish = AI,
    OnlineOpponent = 3,
    Deadlock = 4,
    SumoWrestler = 5,
    SumoWrestlerWithHint = 6,
    ManualSumo = SumoWrestlerWithHint
}
