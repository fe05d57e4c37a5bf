/*
 * Supplies the starting board snapshot for a new game.
 */
using KamisadoCore.Model;

namespace KamisadoCore.Services
{
    public interface IBoardStateInfoFactory
    {
        BoardStateInfo CreateInstance();
    }
}
