using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using System.Collections;
using Evolution;
using Evolution.Multiplayer;
using Evolution.Webservice;
using Evolution.Webservice.Enums;
using Foundation.Databinding;
using KamisadoCore;
using KamisadoCore.Model;
using KamisadoUI;
using UnityEngine;

/// <summary>
/// Controller for the <see cref="UIScreen.LoadGame"/> screen.
/// </summary>
[AddComponentMenu("Foundation/Databinding/Example/ExampleList")]
public class LoadGameViewController : ObservableBehaviour {

    /// <summary>
    /// Binding for to display saved games.
    /// </summary>
    public ObservableCollection<GameStateViewModel> Games = new ObservableCollection<GameStateViewModel>();

    /// <summary>
    /// Load saved games.
    /// </summary>
    private void OnEnable() {
        // Loading restarts on every enable. OnDisable clears the list, so re-entering the screen
        // does not duplicate entries.
        StartCoroutine(LoadSavedGames());
    }

    /// <summary>
    /// Clear displayed games and stop loading coroutine.
    /// </summary>
    private void OnDisable() {
        Games.Clear();
        StopCoroutine(LoadSavedGames());
    }

    /// <summary>
    /// Loads saved games and converts them to <see cref="GameStateViewModel"/>.
    /// </summary>
    /// <returns>Coroutine IEnumerator</returns>
    private System.Collections.IEnumerator LoadSavedGames() {
        // All saved games are added before the first yield, so the list is complete in the frame
        // the coroutine starts. A null result leaves the list empty.
        var savedGames = ServiceLocator.Instance.GetService<ISaveGameService>().GetSavedGames();
        if (savedGames != null) {
            foreach (var gameStateInfo in savedGames) {
                var vm = new GameStateViewModel();
                vm.Model = gameStateInfo;
                Games.Add(vm);
            }
        }
        yield return null;
    }
}
