/*
 * Opens a popup on click whose title, description and yes/no labels come from localization keys.
 * OnClick looks up all four texts and builds a flag set from the Show switches to say which
 * elements appear. It then has the factory create the popup with a callback that maps the pressed
 * button to OnYes or OnNo, and sends it with the chosen priority.
 */
using Evolution;
using Evolution.Interfaces;
using Evolution.UI.Popup;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class OpenGenericPopupOnClick : MonoBehaviour, IClickable
{
    public string TitleKey;
    public string DescriptionKey;
    public string YesKey;
    public string NoKey;
    public UnityEvent OnYes;
    public UnityEvent OnNo;
    public bool ShowTitle;
    public bool ShowDescription;
    public bool ShowYes;
    public bool ShowNo;
    public PopupPriority Priority = PopupPriority.Medium;
    private ILocalization _localization;

    void Awake()
    {
        _localization = Evolution.Common.ServiceLocator<ServiceContainer>.Instance.GetService<ILocalization>();
    }

    public void OnClick()
    {
        // All four texts are looked up even when their element is hidden; the flags alone decide
        // what shows.
        var texts = new Dictionary<PopupElements, string>
        {
            {PopupElements.Title, _localization.GetText(TitleKey)},
            {PopupElements.Description, _localization.GetText(DescriptionKey)},
            {PopupElements.Yes, _localization.GetText(YesKey)},
            {PopupElements.No, _localization.GetText(NoKey)}
        };

        // For example, ShowTitle and ShowYes alone give Title | Yes.
        var flags = PopupElements.None;
        if (ShowTitle)
            flags |= PopupElements.Title;
        if (ShowDescription)
            flags |= PopupElements.Description;
        if (ShowYes)
            flags |= PopupElements.Yes;
        if (ShowNo)
            flags |= PopupElements.No;

        var msg = MonoSingleton<PopupFactory>.Instance.Create(texts, flags, response =>
        {
            // Responses other than Yes or No run neither event.
            switch (response)
            {
                case PopupElements.Yes:
                    if (OnYes != null)
                        OnYes.Invoke();
                    break;

                case PopupElements.No:
                    if (OnNo != null)
                        OnNo.Invoke();
                    break;
            }
        });

        PopupRequest.Send(Priority, msg);
    }
}
