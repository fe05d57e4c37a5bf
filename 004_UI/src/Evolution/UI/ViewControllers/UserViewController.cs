/*
 * Shows the signed-in user's name, Elo and rank. OnEnable copies the cached user name at once,
 * then requests fresh user data and stores Elo and Rank as strings when it arrives.
 */
using Evolution.Webservice;
using Evolution.Webservice.Interfaces;
using UnityEngine;

namespace Evolution.UI.ViewControllers
{
    public class UserViewController : MonoBehaviour
    {
        /// <summary>
        /// These defaults show until the first data request returns.
        /// </summary>
        public string Rank = "1";
        public string Elo = "1000";

        public string Username = "[Username]";

        private void OnEnable()
        {
            Username = WebserviceLocator.Instance.GetService<IUserAuthorization>().User.Name;
            WebserviceLocator.Instance.GetService<IUserAuthorization>().GetUserData(user =>
            {
                Elo = user.Elo.ToString();
                Rank = user.Rank.ToString();
            });
        }
    }
}
