/*
 * Holds the client-side record of one multiplayer session: the two players, whose turn it is, the
 * game payload of type T and a derived SessionStatus. A session is built from a server
 * GameSessionResponse. Its status comes from the payload's GetStatus when there is a payload, and
 * otherwise from the ToSessionStatus extension below. Update later refreshes the session in place
 * from a newer snapshot, raising OnPropertyChanged only when the unread message count changes.
 * IsOver groups the statuses that end a game, and equality looks only at the session Id.
 */
using System;

namespace Evolution.Multiplayer
{
    /// <summary>
    /// T has to supply GetStatus, because the constructor asks the payload to decide the status
    /// whenever one is present.
    /// </summary>
    public class GameSession<T> : IEquatable<GameSession<T>> where T : IStateConverter
    {
        public int Id { get; set; } = 0;
        public int MyOpponentId { get; set; } = 0;
        public string MyOpponentsName { get; set; } = null;
        public int MyId { get; set; } = 0;
        public string MyName { get; set; }
        public bool UserInitiatedChallenge { get; set; } = false;
        public int LastResponseTime { get; set; } = 0;
        public bool IsMyTurn { get; set; } = false;
        public int NewMessageCount { get; set; } = 0;
        /// <summary>
        /// PayLoad is a public field and may be null; the constructor and ToString both handle the
        /// null case.
        /// </summary>
        public T PayLoad;
        /// <summary>
        /// Active is also the fallback the constructor keeps when a payload-less response maps to
        /// null.
        /// </summary>
        public Evolution.Webservice.Enums.SessionStatus Status { get; set; } = Webservice.Enums.SessionStatus.Active;
        /// <summary>
        /// The constructor copies the server's flag, but Update always clears it.
        /// </summary>
        public bool NeedsSynchronization { get; set; }
        public bool OpponentGaveUp { get; set; } = false;
        public bool UserGaveUp { get; set; } = false;
        public int MyDeltaElo { get; set; } = 0;
	    
        public GameSession()
        {
        }

        /// <summary>
        /// Builds the client view of a session from the server's answer; the payload decides the
        /// status, a session without one takes it from the server status and the turn. A null
        /// answer gives an empty session.
        /// </summary>
        public GameSession(GameSessionResponse<T> response)
        {
            // A null response leaves every default in place, for example Id 0 and Status Active.
            if (response == null) return;
            Id = response.SessionId;
            MyId = response.MyId;
            MyName = response.MyName;
            MyOpponentId = response.OpponentId;
            MyOpponentsName = response.OpponentName;
            UserInitiatedChallenge = response.InitiatedChallenge;
            LastResponseTime = response.LastResponseTime;
            IsMyTurn = response.IsMyTurn;
            NewMessageCount = response.NewMessageCount;
            NeedsSynchronization = response.NeedsSynchronization;
            UserGaveUp = response.UserHasGivenUp;
            OpponentGaveUp = response.OpponentHasGivenUp;
            MyDeltaElo = response.MyDeltaElo;
            PayLoad = response.Data;
            // Example without payload: Running with IsMyTurn true gives UsersTurn, while Ended
            // with no give-up gives null, so Status stays Active.
            if (PayLoad != null)
                Status = PayLoad.GetStatus(response.Status, UserGaveUp, OpponentGaveUp, IsMyTurn);
            else
                Status = response.Status.ToSessionStatus(UserGaveUp, OpponentGaveUp, IsMyTurn) ?? Status;
        }

        /// <summary>
        /// Private backing delegate for the explicit OnPropertyChanged accessors, which only
        /// PropertyChanged invokes.
        /// </summary>
        private event Action<string, object, object> _onPropertyChanged;

        public event Action<string, object, object> OnPropertyChanged
        {
            add { _onPropertyChanged += value; }
            remove { _onPropertyChanged -= value; }
        }

	    /// <summary>
	    /// Eight statuses count as over, Rematch among them. Active, WaitingForAgreement, UsersTurn
	    /// and WaitingForOpponentsTurn do not.
	    /// </summary>
	    public bool IsOver
	    {
		    get { return Status == Webservice.Enums.SessionStatus.Won || Status == Webservice.Enums.SessionStatus.Lost
			    || Status == Webservice.Enums.SessionStatus.Draw || Status == Webservice.Enums.SessionStatus.Timeout || Status == Webservice.Enums.SessionStatus.Rejected || Status == Webservice.Enums.SessionStatus.Rematch || Status == Webservice.Enums.SessionStatus.OpponentGaveUp || Status == Webservice.Enums.SessionStatus.UserGaveUp; }
	    }

        /// <summary>
        /// Only Id is compared, so two snapshots of one session with different turns or payloads
        /// are equal.
        /// </summary>
        public virtual bool Equals(GameSession<T> other)
        {
            if (this.Id != other.Id)
                return false;
            
            return true;
        }
        
        public override string ToString()
        {
            return string.Format("PayLoad: {0}, Id: {1}, MyOpponentId: {2}, MyOpponentsName: {3}, MyId: {4}, MyName: {5}, UserInitiatedChallenge: {6}, LastResponseTime: {7}, IsMyTurn: {8}, Status: {9}, NeedsSynchronization: {10}, IsOver: {11}", ((this.PayLoad != null) ? this.PayLoad.ToString() : ""), this.Id, this.MyOpponentId, this.MyOpponentsName, this.MyId, this.MyName, this.UserInitiatedChallenge, this.LastResponseTime, this.IsMyTurn, this.Status, this.NeedsSynchronization, this.IsOver);
        }

        public void Update(GameSession<T> response)
        {
            if (response == null) throw new ArgumentNullException("response");
            // The check runs before the count is overwritten, so handlers get both values; going
            // from 2 to 5 raises ("NewMessageCount", 2, 5).
            if (this.NewMessageCount != response.NewMessageCount)
            {
                PropertyChanged("NewMessageCount", this.NewMessageCount, response.NewMessageCount);
            }
            this.IsMyTurn = response.IsMyTurn;
            this.Id = response.Id;
            this.MyOpponentId = response.MyOpponentId;
            this.MyOpponentsName = response.MyOpponentsName;
            this.MyId = response.MyId;
            this.MyName = response.MyName;
            this.UserInitiatedChallenge = response.UserInitiatedChallenge;
            this.LastResponseTime = response.LastResponseTime;
            this.NewMessageCount = response.NewMessageCount;
            this.UserGaveUp = response.UserGaveUp;
            this.OpponentGaveUp = response.OpponentGaveUp;
            // After Update the session counts as synchronized, whatever the incoming snapshot's
            // flag says.
            this.NeedsSynchronization = false;
            this.PayLoad = response.PayLoad;
            this.MyDeltaElo = response.MyDeltaElo;
            // The status is copied as it stands and is not recomputed from the payload or the
            // give-up flags.
            this.Status = response.Status;
        }

        private void PropertyChanged(string propertyName, object oldValue, object newValue)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave it null.
            var handler = _onPropertyChanged;
            if (handler != null) handler(propertyName, oldValue, newValue);
        }
    }

    public static class GameSessionStatusExtensions
    {
        /// <summary>
        /// The session status that the server status, the give-ups and the turn decide alone; null for an
        /// ended game that nobody gave up (its payload's score decides) and for any other value.
        /// </summary>
        public static Webservice.Enums.SessionStatus? ToSessionStatus(this GameSessionStatus status, bool userGaveUp, bool opponentGaveUp, bool isMyTurn)
        {
            // PendingAgreement, Running, Rejected and TimedOut map regardless of the give-up
            // flags.
            switch (status)
            {
                case GameSessionStatus.PendingAgreement:
                    return Webservice.Enums.SessionStatus.WaitingForAgreement;
                case GameSessionStatus.Running:
                    return isMyTurn ? Webservice.Enums.SessionStatus.UsersTurn : Webservice.Enums.SessionStatus.WaitingForOpponentsTurn;
                case GameSessionStatus.Rejected:
                    return Webservice.Enums.SessionStatus.Rejected;
                case GameSessionStatus.TimedOut:
                    return Webservice.Enums.SessionStatus.Timeout;
                // The user's give-up is tested first, so an Ended session where both flags are
                // true maps to UserGaveUp.
                case GameSessionStatus.Ended when userGaveUp:
                    return Webservice.Enums.SessionStatus.UserGaveUp;
                case GameSessionStatus.Ended when opponentGaveUp:
                    return Webservice.Enums.SessionStatus.OpponentGaveUp;
                default:
                    return null;
            }
        }
    }
}
