/*
 * A serializable pair that links a popup element to a localization key.
 */
using System;
using Evolution.UI.Popup;

[Serializable]
public class GenericPopupProperty
{
    public PopupElements Element;
    public string Key;
}
