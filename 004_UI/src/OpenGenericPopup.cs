/*
 * On click, builds a localized text map and an element flag mask from PopupProperties. It then has
 * the PopupFactory singleton create a popup from them and queues it at PopupPriority. Awake must
 * run before OnClick so that _localization is set. The popup's result is forwarded to the
 * inspector-assigned Callback.
 */
using System;
using System.Collections.Generic;
using Evolution;
using Evolution.Common;
using Evolution.Interfaces;
using UnityEngine;
using Evolution.UI;
using Evolution.UI.Popup;
using UnityEngine.Events;

[Serializable]
public class GenericPopupCallback : UnityEvent<PopupElements> { }

public class OpenGenericPopup : MonoBehaviour,
    IClickable
{
    private ILocalization _localization;

    public GenericPopupCallback Callback;
    public PopupPriority PopupPriority;
    public GenericPopupProperty[] PopupProperties;

    public void OnClick()
    {
        var properties = new Dictionary<PopupElements, String>();
        var elements = PopupElements.None;
        foreach (var prop in PopupProperties)
        {
            // A repeated Element makes Add throw before any popup is created.
            properties.Add(prop.Element, _localization.GetText(prop.Key));
            elements |= prop.Element;
        }

        var popup = MonoSingleton<PopupFactory>.Instance.Create(properties, elements, OnCallback);
        PopupRequest.Send(PopupPriority, popup, false);
    }

    private void Awake()
    {
        _localization = ServiceLocator<ServiceContainer>.Instance.GetService<ILocalization>();
    }

    private void OnCallback(PopupElements elements)
    {
        // Callback stays null only when nothing assigned it, and in that case the result is
        // dropped.
        if (Callback != null)
            Callback.Invoke(elements);
    }
}
