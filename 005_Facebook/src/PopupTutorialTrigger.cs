/*
 * Shows a localized tutorial popup the first time the trigger fires, and goes straight to Exit
 * once the tutorial has been seen. Invoke first runs the start triggers. It then builds a text map
 * and a flag mask of the parts to show, instantiates PopupPrefab and queues its ModularPopup
 * through PopupRequest. The popup's answer comes back to OnPopupResponseReceived.
 */
using System.Collections.Generic;
using Evolution;
using Evolution.Common;
using Evolution.UI.Popup;
using UnityEngine;

public class PopupTutorialTrigger : TutorialTrigger
{
    public GameObject PopupPrefab;
    public PopupPriority Priority = PopupPriority.Medium;

    public string TitleKey;
    public string DescKey;
    public string YesKey; //positive button label
    public string NoKey; //negative button label

    private ILocalization _localization;

    protected override void Awake()
    {
        _localization = Singleton<ServiceContainer>.Instance.GetService<ILocalization>();
        base.Awake();
    }

    public override void Invoke(object args = null)
    {
        if (HasSeenTutorial())
        {
            Exit();
            return;
        }

        base.Invoke(args);

        // All four texts are looked up, even for empty keys; only the mask below decides which of
        // them the popup uses.
        var texts = new Dictionary<PopupElements, string>
        {
            {PopupElements.Title, _localization.GetText(TitleKey)},
            {PopupElements.Description, _localization.GetText(DescKey)},
            {PopupElements.OptionA, _localization.GetText(YesKey)},
            {PopupElements.OptionB, _localization.GetText(NoKey) }
        };

        // Example: TitleKey and YesKey set and the other two empty gives Title | OptionA, a popup
        // with a title and one button.
        PopupElements elements = PopupElements.None;

        if (!string.IsNullOrEmpty(TitleKey))
        {
            elements |= PopupElements.Title;
        }

        if (!string.IsNullOrEmpty(DescKey))
        {
            elements |= PopupElements.Description;
        }

        if (!string.IsNullOrEmpty(YesKey))
        {
            elements |= PopupElements.OptionA;
        }

        if (!string.IsNullOrEmpty(NoKey))
        {
            elements |= PopupElements.OptionB;
        }

        var popup = GameObject.Instantiate(PopupPrefab);
        var view = popup.GetInterface<ModularPopup>();
        view.Init(texts, elements, OnPopupResponseReceived);

        PopupRequest
            .Send(Priority, view, flip: false);
    }

    /// <summary>
    /// Any answer marks the tutorial as seen in the key-value store and runs the exit triggers.
    /// </summary>
    protected virtual void OnPopupResponseReceived(PopupElements response)
    {

        SetAsSeen();
        Exit();
    }
}
