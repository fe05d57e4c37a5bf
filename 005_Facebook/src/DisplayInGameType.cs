using KamisadoCore.Controller;
using UnityEngine;

/// <summary>
/// Any art object or component that should stay invisible until relevant should have this script attached.
/// </summary>
public class DisplayInGameType : MonoBehaviour {

    /// <summary>
    /// Reference to decide whether to display or hide this object.
    /// </summary>
    public bool Display = true;

    /// <summary>
    /// GameType to activate this component or display this object.
    /// </summary>
    public GameType Type = GameType.Online;

    /// <summary>
    /// Set <see cref="Display"/> if the type of the current <see cref="Game"/> matches.
    /// </summary>
    private void OnEnable() {
        // Evaluated only when enabled. Without a current game the object is marked hidden. A later
        // change of game type is picked up only on the next enable.
        if (BoardViewController.Instance.Game == null) {
            Display = false;
            return;
        }
        Display = BoardViewController.Instance.Game.Type == Type;
    }
}
