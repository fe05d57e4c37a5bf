/*
 * Deletes the save game with the given id through the save game service.
 */
using Evolution;
using KamisadoCore;

internal class DeleteSaveGameCommand
{
    public void Invoke(int id)
    {
        Singleton<ServiceContainer>.Instance.GetService<ISaveGameService>().Delete(id);
    }
}
