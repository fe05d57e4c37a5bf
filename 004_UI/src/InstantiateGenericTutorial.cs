/*
 * A tutorial trigger that skips straight to Exit if the tutorial was already seen. Otherwise it
 * builds a ModularPopup from Prefab with localized texts and queues it through PopupRequest. Awake
 * must run first so the localization service is set. When the popup reports back, Callback stores
 * a player preference and then exits.
 */
using Evolution;
using Evolution.Common;
using Evolution.UI.Popup;
using System.Collections.Generic;
using UnityEngine;

	public class InstantiateGenericTutorial : TutorialTrigger
	{
	    private ILocalization _localization;

	    public GenericPopupProperty[] PopupProperties;
        public GameObject Prefab;
	    public ModularPopup Popup { get; private set; }

		protected override void Awake ()
		{
			base.Awake();
		    _localization = ServiceLocator<ServiceContainer>.Instance.GetService<ILocalization>();
		}

		public override void Invoke()
		{
			Invoke(null);
		}
        public override void Invoke(object args)
        {
            if (HasSeenTutorial())
            {
                Exit();
            }
            else
            {
                base.Invoke(null);

                var properties = new Dictionary<PopupElements, string>();
                var elements = PopupElements.None;
                foreach (var prop in PopupProperties)
                {
                    // Dictionary.Add throws on a repeated Element, so each element may appear only
                    // once in PopupProperties. The elements are also OR-ed together into a single
                    // flag mask.
                    properties.Add(prop.Element, _localization.GetText(prop.Key));
                    elements |= prop.Element;
                }

                var popupObject = GameObject.Instantiate(Prefab);
                Popup = popupObject.GetComponent<ModularPopup>();
                Popup.Init(properties, elements, Callback);
                PopupRequest.Send(PopupPriority.Normal, Popup, false);
            }
        }

        private void Callback(PopupElements popupElements)
        {
            // Stores "1" under PlayerPrefKey in the "PLAYERPREFS" group, whichever element the
            // popup reports.
            _playerPrefService.Set("PLAYERPREFS", PlayerPrefKey, "1");
            Exit();
        }
	}
