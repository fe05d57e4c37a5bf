/*
 * Inspector-set text, colour and text colour for one result line.
 */
using UnityEngine;

namespace Evolution.UI.ViewControllers.Ranking
{
    public class ResultLineView : MonoBehaviour
    {
        public Color Color;
        public string Text;
        public Color TextColor;
    }
}
