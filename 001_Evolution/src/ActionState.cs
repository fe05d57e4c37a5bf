/*
 * States an action can report, from PreAction through Cancelled.
 */
namespace Evolution
{
    public enum ActionState
    {
        Started,
        Stopped,
        Paused,
        Continued,
        Cancelled,
        PreAction,
    }
}
