/*
 * In Awake, checks whether the save service holds a saved game with Id 1, the slot that
 * ResumeGameCommand loads. If so, it turns on the click sound; if not, it makes the button
 * non-interactable and turns the sound off.
 */
using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using System.Linq;
using Evolution;
using Evolution.Common;
using KamisadoCore;
using UnityEngine;
using UnityEngine.UI;

public class ResumeButtonViewController : MonoBehaviour {

    public GameObject button;


    public UiPlaySound Sound;

    private void Awake()
    {

        if (ServiceLocator.Instance.GetService<ISaveGameService>().GetSavedGames().Any(x => x.Id == 1))
        {
            Sound.enabled = true;
        }
        else
        {
            disableButton();
        }
    }

    private void disableButton()
    {
        var buttonComponent = button.GetComponent<Button>();
        buttonComponent.interactable = false;
       Sound.enabled = false;
    }
}
