using System;

namespace Evolution.UI.Popup
{
    /// <summary>
    /// The parts of a popup: the keys of its texts, the flags of what it shows and the answer its callback gets.
    /// Header is a title, Body and Message are descriptions, the rest are buttons (see ModularPopup.Init).
    /// </summary>
    [Flags]
    public enum PopupElements
    {
        None = 0,
        Title = 1 << 0,
        Description = 1 << 1,
        Yes = 1 << 2,
        No = 1 << 3,
        OptionA = 1 << 4,
        OptionB = 1 << 5,
        Header = 1 << 6,
        Body = 1 << 7,
        Message = 1 << 8,
        OkButton = 1 << 9,
        OkButtonText = 1 << 10,
        CancelButton = 1 << 11,
        CloseButton = 1 << 12,
        LeftButton = 1 << 13,
        RightButton = 1 << 14,
        ButtonOne = 1 << 15,
        ButtonTwo = 1 << 16,
        PrimaryButton = 1 << 17,
        SecondaryButton = 1 << 18,

        YesWithTitleAndDesc = Title | Description | Yes,
        YesAndNoWithTitleAndDesc = Title | Description | Yes | No
    }
}
