/*
 * Shows one entry of a ranking list and opens that player's statistics when clicked. Assigning
 * Model copies the name, rank and Elo into string fields. It tints Image with PlayerHighlight when
 * the entry matches the signed-in user fetched in Awake. OnClick passes the entry and StatsPrefab
 * to the nested ShowOpponentStatisticsCommand, which builds the statistics view and sends it
 * through PopupRequest.
 */
using Evolution.Interfaces;
using Evolution.Social;
using Evolution.UI.Popup;
using Evolution.Webservice;
using Evolution.Webservice.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace Evolution.UI.ViewControllers.Ranking
{
    public class UserRankElementViewController : MonoBehaviour, IViewModel<UserRankElement>
    {
        [HideInInspector] public string Elo = "1000";

        [HideInInspector] public string Name = "Player name";

        [HideInInspector] public string Rank = "1";

        public Color PlayerHighlight;
        public Image Image;

        public GameObject StatsPrefab;
        private UserRankElement _user;
        private User _currentUser;

        public UserRankElement Model
        {
            get { return _user; }
            set
            {
                _user = value;
                Name = _user.Name;
                Rank = _user.Rank.ToString();
                Elo = _user.Elo.ToString();

                // Relies on _currentUser from Awake, so Model must be assigned after Awake has
                // run; a non-matching entry leaves the image colour unchanged.
                if (_currentUser.Equals(_user))
                {
                    Image.color = PlayerHighlight;
                }
            }
        }

        private void Awake()
        {
            _currentUser = WebserviceLocator.Instance.GetService<IUserAuthorization>().User;
        }

        public void OnClick()
        {
            new ShowOpponentStatisticsCommand().Invoke(new ShowOpponentStatisticsCommandArgs
            {
                User = _user,
                StatsPrefab = StatsPrefab
            });
        }

        public class ShowOpponentStatisticsCommandArgs
        {
            public UserRankElement User;
            public GameObject StatsPrefab;
        }
        
        public class ShowOpponentStatisticsCommand : ICommand
        {
            public void Invoke(object args = null)
            {
                if (args != null)
                {
                    // Args must be a ShowOpponentStatisticsCommandArgs; any other non-null type
                    // makes this cast throw.
                    var customArgs = (ShowOpponentStatisticsCommandArgs)args;
                    var opponentStats = Instantiate(customArgs.StatsPrefab);

                    var controller = opponentStats.GetComponent<OpponentStatsViewController>();

                    // If the prefab has no OpponentStatsViewController, nothing is initialised or
                    // sent.
                    if (controller != null)
                    {
                        controller.Init(customArgs.User);
                        PopupRequest.Send(PopupPriority.Normal, controller);
                        controller.Hide();
                    }
                }
            }
        }
    }
}
