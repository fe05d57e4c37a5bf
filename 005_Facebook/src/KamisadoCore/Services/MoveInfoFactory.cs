/*
 * Empty implementation of IMoveInfoFactory, which declares no members.
 */
namespace KamisadoCore.Services
{
    public class MoveInfoFactory : IMoveInfoFactory
    {
    }
}
