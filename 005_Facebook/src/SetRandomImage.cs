/*
 * Shows one randomly chosen texture from Images on the attached RawImage at start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SetRandomImage : MonoBehaviour
{
    public Texture2D[] Images;

    // Use this for initialization
    private void Start()
    {
        // Integer Random.Range excludes the max, giving an index from 0 to Length - 1.
        int index = Random.Range(0, Images.Length);
        RawImage image = GetComponent<RawImage>();
        image.texture = Images[index];
    }
}
