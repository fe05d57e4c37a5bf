/*
 * A game runs until it is over; GameStateInfo.PlayedTillEnd tests for Over.
 */
namespace KamisadoCore.Model
{
    public enum GameState
    {
        Running = 0,
        Over = 1
    }
}
