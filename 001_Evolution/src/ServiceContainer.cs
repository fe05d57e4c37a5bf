/*
 * Concrete service locator that components query for ILocalization and IAudioService.
 */
using Evolution.Common;

namespace Evolution
{
    public class ServiceContainer : ServiceLocator<ServiceContainer>
    {
    }
}
