/*
 * Gives the reverse of a transition: slide in and slide out on the same side swap, as do the two
 * alpha fades, while None, Custom and Fade map to themselves, so applying Inverse twice returns
 * the input for each listed value.
 */
using System;

namespace Evolution.UI
{
    public static class TransitionExtensions
    {
        public static Transition Inverse(this Transition trans)
        {
            switch (trans)
            {
                case Transition.None:
                    return Transition.None;
                case Transition.Custom:
                    return Transition.Custom;
                case Transition.SlideInLeft:
                    return Transition.SlideOutLeft;
                case Transition.SlideInRight:
                    return Transition.SlideOutRight;
                case Transition.SlideOutLeft:
                    return Transition.SlideInLeft;
                case Transition.SlideOutRight:
                    return Transition.SlideInRight;
                case Transition.AlphaFadeIn:
                    return Transition.AlphaFadeOut;
                case Transition.AlphaFadeOut:
                    return Transition.AlphaFadeIn;
                case Transition.Fade:
                    return Transition.Fade;
                default:
                    // Any other value throws ArgumentOutOfRangeException carrying that value.
                    throw new ArgumentOutOfRangeException("trans", trans, null);
            }
        }
    }
}
