/*
 * An abstract MonoBehaviour base for ICommand, where subclasses implement Invoke.
 */
using Evolution.UI;
using Evolution.UI.ViewControllers;
using UnityEngine;

public abstract class MonoCommand : MonoBehaviour, ICommand
{
    public abstract void Invoke(object args = null);
}
