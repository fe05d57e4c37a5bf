/*
 * Builds each kind of popup from its own prefab. Every method logs an error and returns null when
 * its prefab is unassigned; otherwise it instantiates the prefab with no parent, takes the popup
 * component, passes in text and callback, and hides it. The result is meant to be handed to
 * PopupManager through PopupRequest.Send, which parents it and decides when to show it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evolution.UI.Popup
{
    /// <summary>
    /// The PopupManager singleton must sit on the same object; Unity adds one if it is missing.
    /// </summary>
    [RequireComponent(typeof (PopupManager))]
    public class PopupFactory : MonoSingleton<PopupFactory>
    {
        public GameObject prefab;
        public GameObject LoadingPopupPrefab;
        public GameObject TutorialPrefab;
        public GameObject FindLiveMatchPrefab;
        public GameObject TutorialPopupRoundOverPrefab;
        public GameObject MultiplayerPopupGameOver;

        /// <summary>
        /// popupElements chooses which parts are visible while text fills them; if the prefab has
        /// no ModularPopup, the Init call throws NullReferenceException.
        /// </summary>
        public IPopup Create(Dictionary<PopupElements, string> text, PopupElements popupElements, Action<PopupElements> callback = null)
        {
            if (prefab == null)
            {
                Debug.LogError("Unable to instantiate popup. Did you forget to assign the prefab?");
                return null;
            }
            
            var popupObj = Instantiate(prefab);
            var popup = popupObj.GetComponent<ModularPopup>();
            popup.Init(text, popupElements, callback);

            popup.Hide();
            return popup;
        }

        /// <summary>
        /// The text becomes the loading view's Model; no flags or callback apply to this kind.
        /// </summary>
        public IPopup CreateLoadingPopup(string text)
        {
            if (LoadingPopupPrefab == null)
            {
                Debug.LogError("Unable to instantiate popup. Did you forget to assign the prefab?");
                return null;
            }

            var popupObj = Instantiate(LoadingPopupPrefab);
            var popup = popupObj.GetComponent<LoadingPopupView>();
            popup.Model = text;
            popup.Hide();
            return popup;
        }

        /// <summary>
        /// Same steps as Create, with the round-over prefab.
        /// </summary>
        public IPopup CreateTutorialPopupRoundOver(Dictionary<PopupElements, string> text, PopupElements popupElements, Action<PopupElements> callback)
        {
            if (TutorialPopupRoundOverPrefab == null)
            {
                Debug.LogError("Unable to instantiate popup. Did you forget to assign the prefab?");
                return null;
            }

            var popupObj = Instantiate(TutorialPopupRoundOverPrefab);
            var popup = popupObj.GetComponent<ModularPopup>();
            popup.Init(text, popupElements, callback);

            popup.Hide();
            return popup;
        }

        /// <summary>
        /// Besides the Create steps, moves the child named Panel to position in anchored
        /// coordinates.
        /// </summary>
        public IPopup CreateTutorialPopup(Dictionary<PopupElements, string> text,
            PopupElements popupElements, Action<PopupElements> callback, Vector2 position)
        {
            if (TutorialPrefab == null)
            {
                Debug.LogError("Unable to instantiate popup. Did you forget to assign the prefab?");
                return null;
            }

            var popupObj = Instantiate(TutorialPrefab);
            var popup = popupObj.GetComponent<ModularPopup>();
            popup.Init(text, popupElements, callback);
            popup.Hide();

            // Set position
            var panel = popup.transform.FindChild("Panel");
            if (panel == null)
            {
                // Without a Panel child the popup is still returned, just not moved.
                return popup;
            }

            var rect = panel.GetComponent<RectTransform>();
            rect.anchoredPosition = position;

            return popup;
        }

        /// <summary>
        /// Same steps as Create, with the game-over prefab.
        /// </summary>
        public IPopup CreateMultiplayerPopupGameOver(Dictionary<PopupElements, string> text, PopupElements popupElements, Action<PopupElements> callback)
        {
            if (MultiplayerPopupGameOver == null)
            {
                Debug.LogError("Unable to instantiate popup. Did you forget to assign the prefab?");
                return null;
            }

            var popupObj = Instantiate(MultiplayerPopupGameOver);
            var popup = popupObj.GetComponent<ModularPopup>();
            popup.Init(text, popupElements, callback);

            popup.Hide();
            return popup;
        }

        /// <summary>
        /// Takes only a callback; all text comes from the prefab itself.
        /// </summary>
        public IPopup CreateLiveMatchPopup(Action<PopupElements> callback)
        {
            if (FindLiveMatchPrefab == null)
            {
                Debug.LogError("Unable to instantiate popup. Did you forget to assign the prefab?");
                return null;
            }

            var popupObj = Instantiate(FindLiveMatchPrefab);
            var popup = popupObj.GetComponent<LiveMatchPoup>();
            popup.Init(callback);

            popup.Hide();
            return popup;
        }
    }
}
