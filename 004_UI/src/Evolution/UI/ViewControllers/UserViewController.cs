using Evolution.Webservice;
using Evolution.Webservice.Interfaces;
using UnityEngine;

namespace Evolution.UI.ViewControllers
{
    public class UserViewController : MonoBehaviour
    {
        public string Rank = "1";
        public string Elo = "1000";

        public string Username = "[Username]";

        private void OnEnable()
        {
            Username = WebserviceLocator.Instance.GetService<IUserAuthorization>().User.Name;
            Elo = WebserviceLocator.Instance.GetService<IUserAuthorization>().User.Elo.ToString();
            Rank = WebserviceLocator.Instance.GetService<IUserAuthorization>().User.Rank.ToString();
        }
    }
}
