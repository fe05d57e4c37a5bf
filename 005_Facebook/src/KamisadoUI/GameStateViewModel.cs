using ServiceLocator = Evolution.Common.ServiceLocator<Evolution.ServiceContainer>;
using Evolution;
using Evolution.Multiplayer;
using Evolution.UI;
using Foundation.Databinding;
using KamisadoCore;
using KamisadoCore.Controller;
using KamisadoCore.Model;
using UnityEngine;


namespace KamisadoUI {

    /// <summary>
    /// <inheritdoc cref="GameStateInfo"/> abstraction for UI.
    /// </summary>
    public class GameStateViewModel : ObservableObject {

        /// <summary>
        /// Gamestate.
        /// </summary>
        private GameStateInfo _model;

        /// <summary>
        /// Lots of backing fields because of binding.
        /// </summary>
        [SerializeField]
        private PlayerType _enemyType;
        [SerializeField]
        private GameState _state;

        [SerializeField]
        public string _lastPlayedTime;

        /// <summary>
        /// Set the model and populate fields.
        /// </summary>
        public GameStateInfo Model {
            // The setter only populates EnemyType and LastPlayedTime. GameState is not derived
            // from the model here.
            set {
                _model = value;
                // Only two Local players count as a local game; every other combination is shown
                // as Stockfish.
                EnemyType = value.GameConfig.BlackPlayer.Type == PlayerType.Local && value.GameConfig.WhitePlayer.Type == PlayerType.Local ? PlayerType.Local : PlayerType.Stockfish;
                // TimeStamp is read as Unix seconds in UTC, then converted to local time to
                // compare with DateTime.Now.
                var dtDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
                dtDateTime = dtDateTime.AddSeconds(value.TimeStamp).ToLocalTime();
                var timeDifference = System.DateTime.Now - dtDateTime;
                // The value is truncated to whole hours. 90 minutes ago gives "1 h", anything
                // under an hour gives "0 h", and a future timestamp gives zero or a negative
                // number.
                LastPlayedTime = (int) timeDifference.TotalHours + " h";
            }
        }

        /// <summary>
        /// Get/Set <see cref="EnemyType"/>, notifying the change.
        /// </summary>
        public PlayerType EnemyType {
            get { return _enemyType; }
            set {
                if (_enemyType == value) {
                    return;
                }
                _enemyType = value;
                NotifyProperty("EnemyType", value);
            }
        }

        /// <summary>
        /// Get/Set <see cref="GameState"/>, notifying the change.
        /// </summary>
        public GameState GameState {
            get { return _state; }
            set {
                if (_state == value) {
                    return;
                }
                _state = value;
                NotifyProperty("GameState", value);
            }
        }

        /// <summary>
        /// Get/Set <see cref="LastPlayedTime"/>, notifying the change.
        /// </summary>
        public string LastPlayedTime {
            get { return _lastPlayedTime; }
            set {
                if (_lastPlayedTime == value) {
                    return;
                }
                _lastPlayedTime = value;
                NotifyProperty("LastPlayedTime", value);
            }
        }

        /// <summary>
        /// Load a game from the model.
        /// </summary>
        public void LoadGame() {
            // Model must be assigned before this runs.
            var game = new Game(_model, false);
            BoardViewController.Instance.Initialize(game, _model.GameConfig, true);
            ServiceLocator.Instance.GetService<IScreenManager>().ChangeScreen(UIScreen.InGame, true, Transition.None, Transition.None, TransitionOrder.ScreenChange);
        }
    }
}
