/*
 * While enabled, animates the localized "thinking" text with a row of trailing dots that changes
 * every 0.3 seconds.
 */
using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using System.Collections;
using Evolution;
using Evolution.Common;
using UnityEngine;
using UnityEngine.UI;

public class ThinkingController : MonoBehaviour {

    public Text Text;

    private void OnEnable()
    {
        Text = GetComponent<Text>();
        StartCoroutine(Think());
    }

    IEnumerator Think()
    {
        var pointCount = 0;
        var thinking = ServiceLocator.Instance.GetService<ILocalization>().GetText("thinking");
        while (true)
        {
            var pointString = string.Empty;
            for (var i = 0; i < pointCount; i++)
            {
                pointString += ".";
            }
            pointCount ++;
            // The count cycles 0, 1, 2, 3, 0, so the text shows zero to three dots in turn.
            pointCount %= 4;
            Text.text = thinking + " " + pointString;
            // The loop never ends and yields after each update, so the text changes once every 0.3
            // seconds.
            yield return new WaitForSeconds(0.3f);
        }
    }
}
