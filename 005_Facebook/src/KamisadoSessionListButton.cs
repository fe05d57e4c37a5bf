using Evolution.Multiplayer;
using Evolution.UI;
using KamisadoCore.Controller;
using KamisadoCore.Model;
using UnityEngine;

/// <summary>
/// Specialization for Kamisado.
/// </summary>
public class KamisadoSessionListButton : SessionListButton<GameStateInfo> {}
