/*
 * At start, when the board reports that its bottom pieces belong to black, this puts PlayerWhite
 * at sibling index 0 and PlayerBlack at index 2; otherwise the hierarchy order is left as it is.
 */
using UnityEngine;

public class SortChildrenByBottomColor : MonoBehaviour
{
    public void Start()
    {
        GameObject playerWhite = GameObject.Find("PlayerWhite");
        GameObject playerBlack = GameObject.Find("PlayerBlack");
        RectTransform whiteRect = playerWhite.GetComponent<RectTransform>();
        RectTransform blackRect = playerBlack.GetComponent<RectTransform>();
        if (MonoSingleton<BoardViewController>.Instance.BottomPieceBelongToBlack())
        {
            whiteRect.SetSiblingIndex(0);
            blackRect.SetSiblingIndex(2);
        }
    }
}
