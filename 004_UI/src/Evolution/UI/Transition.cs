namespace Evolution.UI
{
    /// <summary>
    /// How a panel opens or closes (UITransitionController plays them). The names after the first block are
    /// the other names callers use for the same animation.
    /// </summary>
    public enum Transition
    {
        None,
        MoveIn,
        MoveInFromLeft,
        MoveInFromRight,
        MoveOutToLeft,
        MoveOutToRight,
        PopUp,
        Fade,
        AlphaFadeIn,
        AlphaFadeOut,

        Default = None,
        Custom = MoveIn,
        SlideLeft = MoveIn,
        Forvards = MoveIn,
        SlideInLeft = MoveInFromLeft,
        SlideInRight = MoveInFromRight,
        SlideOutLeft = MoveOutToLeft,
        SlideOutRight = MoveOutToRight,
        FadeIn = Fade,
        CrossFade = Fade
    }
}
