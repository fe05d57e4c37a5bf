/*
 * Declares WebserviceLocator as a ServiceLocator parameterized on its own type, adding no members.
 */
using Evolution.Common;
using UnityEngine;

namespace Evolution.Webservice
{
    public class WebserviceLocator:ServiceLocator<WebserviceLocator>
    {
    }
}
