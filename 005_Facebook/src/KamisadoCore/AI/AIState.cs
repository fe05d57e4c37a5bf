/*
 * Phases of a computer player's turn, read through CleverAi.State.
 */
namespace KamisadoCore.AI
{
    public enum AIState
    {
        Idle,
        MakeMove,
        Thinking
    }
}
