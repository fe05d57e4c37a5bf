/*
 * Three strengths a computer player can have; each PlayerInfo stores one.
 */
namespace KamisadoCore.Model.Enums
{
    public enum AiStrength
    {
        Easy,
        Medium,
        Hard
    }
}
