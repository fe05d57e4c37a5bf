/*
 * Presents one game session as a list entry. Assigning Model copies the opponent's name and
 * derives localized status text, an age string, a status icon and a "mine - opponent" score into
 * public fields. Localization comes from the service container in Awake, and the webservice is
 * fetched lazily for the current time. Clicking hands the session to the game session manager and
 * then runs the command registered as SessionListButtonClickedCommand.
 */
using System;
using Evolution.Interfaces;
using Evolution.Multiplayer;
using Evolution.UI.Popup;
using Evolution.Webservice;
using Evolution.Webservice.Enums;
using Evolution.Webservice.Interfaces;
using UnityEngine;

namespace Evolution.UI
{
    public class SessionListButton<T> : MonoBehaviour, IViewModel<GameSession<T>> where T : IStateConverter
    {
        private ILocalization _localization;
        private GameSession<T> _model;
        private IWebserviceManager _webservice;
        public Sprite DrawIcon;
        public Sprite GivenUpIcon;

        [HideInInspector]
        public string LastResponseTime;

        public Sprite LostIcon;

        [HideInInspector]
        public string OpponentName;

        public InstantiatePrefab PrefabInstantiator;
        public Sprite ReadyIcon;
        public Sprite RejectedIcon;

        [HideInInspector]
        public string Result;

        [HideInInspector]
        public string Status;

        [HideInInspector]
        public Sprite StatusIcon;

        public Sprite TimeOutIcon;
        public Sprite WaitingIcon;
        public Sprite WonIcon;

        private IWebserviceManager Webservice
        {
            // Resolved on first use and cached; GetTimeFriendlyString is its only reader here.
            get { return _webservice ?? (_webservice = Singleton<ServiceContainer>.Instance.GetService<IWebserviceManager>()); }
        }

        #region IViewModel<GameSession<T>>

        public GameSession<T> Model
        {
            get { return _model; }
            // _model is stored first because the status and score helpers read it back through
            // Model, and GetStatusFriendlyName needs _localization, so this setter must not run
            // before Awake.
            set
            {
                _model = value;
                OpponentName = _model.MyOpponentsName;
                Status = GetStatusFriendlyName(_model.Status);
                LastResponseTime = GetTimeFriendlyString(_model.LastResponseTime);
                StatusIcon = GetStatusIcon(_model.Status);
                // Without a payload Result stays empty, while the status text falls back to 0-0
                // scores.
                if (_model.PayLoad != null)
                    Result = string.Format("{0} - {1}", _model.PayLoad.GetFinalScore(false), _model.PayLoad.GetFinalScore(true));
                else
                    Result = "";
            }
        }

        #endregion

        private void Awake()
        {
            _localization = Singleton<ServiceContainer>.Instance.GetService<ILocalization>();
        }

        /// <summary>
        /// Maps a status to localized text; in-progress and finished states append
        /// "(mine-opponent)", so a win with payload scores 12 and 9 gives the localized Won text
        /// followed by "(12-9)".
        /// </summary>
        protected string GetStatusFriendlyName(SessionStatus status)
        {
            switch (status)
            {
                case SessionStatus.UnKnown:
                    return _localization.GetText("Unknown");
                case SessionStatus.TimeOut:
                    return _localization.GetText("TimeOut");
                case SessionStatus.Rejected:
                    return _localization.GetText("Rejected");
                case SessionStatus.WaitingForChallengeReply:
                    return _localization.GetText("WaitingForAgreement");
                case SessionStatus.WaitingForOpponentTurn:
                    // Without a payload both helpers return 0, giving "(0-0)".
                    return string.Format("{0} ({1}-{2})", _localization.GetText("WaitingForOpponentTurn"),
                        GetFinalScoreSafe(), GetOpponentPoints());
                case SessionStatus.WaitingForUserTurn:
                    return string.Format("{0} ({1}-{2})", _localization.GetText("YourTurn"), GetFinalScoreSafe(),
                        GetOpponentPoints());
                case SessionStatus.UserGaveUp:
                    return _localization.GetText("UserGaveUp");
                case SessionStatus.OpponentGaveUp:
                    // Here the localized text is itself the format string, with the opponent's
                    // name filled in as {0}.
                    return string.Format(_localization.GetText("OpponentGaveUp"), _model.MyOpponentsName);
                case SessionStatus.Won:
                    return string.Format("{0} ({1}-{2})", _localization.GetText("Won"), GetFinalScoreSafe(), GetFinalScoreSafe(true));
                case SessionStatus.Lost:
                    return string.Format("{0} ({1}-{2})", _localization.GetText("Lost"), GetFinalScoreSafe(), GetFinalScoreSafe(true));
                case SessionStatus.Drawn:
                    return string.Format("{0} ({1}-{2})", _localization.GetText("Draw"), GetFinalScoreSafe(), GetFinalScoreSafe(true));
                default:
                    // Statuses outside the cases above get a fixed, non-localized fallback.
                    return "Unbekannt";
            }
        }

        /// <summary>
        /// Score of the user, or of the opponent when opponent is true; 0 when the session has no
        /// payload.
        /// </summary>
        private int GetFinalScoreSafe(bool opponent = false)
        {
            return Model.PayLoad != null ? Model.PayLoad.GetFinalScore(opponent) : 0;
        }


        /// <summary>
        /// Age relative to the webservice's normalized time, in whole hours below 24 h and whole
        /// days from then on; the casts truncate toward zero.
        /// </summary>
        protected string GetTimeFriendlyString(int unixTimestamp)
        {
            TimeSpan delta = TimeSpan.FromSeconds(Webservice.GetNormalizedTime() - unixTimestamp);
            // For example, 7,200 s gives "2 h", 90,000 s is 25 h and so gives "1 d", and anything
            // under an hour gives "0 h".
            if (delta.TotalHours < 24)
                return string.Format("{0} h", (int) delta.TotalHours);
            return string.Format("{0} d", (int) delta.TotalDays);
        }

        /// <summary>
        /// Unlike GetStatusFriendlyName, an unlisted status throws here, and UnKnown yields no
        /// sprite.
        /// </summary>
        protected Sprite GetStatusIcon(SessionStatus status)
        {
            switch (status)
            {
                case SessionStatus.UnKnown:
                    return null;
                case SessionStatus.TimeOut:
                    return TimeOutIcon;
                case SessionStatus.Rejected:
                    return RejectedIcon;
                case SessionStatus.WaitingForChallengeReply:
                case SessionStatus.WaitingForOpponentTurn:
                    return WaitingIcon;
                case SessionStatus.WaitingForUserTurn:
                    return ReadyIcon;
                case SessionStatus.UserGaveUp:
                case SessionStatus.OpponentGaveUp:
                    return GivenUpIcon;
                case SessionStatus.Won:
                    return WonIcon;
                case SessionStatus.Lost:
                    return LostIcon;
                case SessionStatus.Drawn:
                    return DrawIcon;
                default:
                    throw new ArgumentOutOfRangeException("status");
            }
        }

        /// <summary>
        /// Gives the same result as GetFinalScoreSafe(true).
        /// </summary>
        private int GetOpponentPoints()
        {
            return Model.PayLoad != null ? Model.PayLoad.GetFinalScore(true) : 0;
        }

        /// <summary>
        /// The session is handed to the manager before the command runs, so it is already in place
        /// when the command is invoked; the command receives null as its argument.
        /// </summary>
        public virtual void OnClick()
        {
            IGameSessionManager<T> manager = Singleton<ServiceContainer>.Instance.GetService<IGameSessionManager<T>>();
            manager.GameSession = _model;

            Singleton<ServiceContainer>.Instance.GetService<Evolution.UI.ViewControllers.ICommand>("SessionListButtonClickedCommand").Invoke(null);
        }
    }
}
