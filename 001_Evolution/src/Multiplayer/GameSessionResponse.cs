/*
 * Carries one session as sent by the server, deserialized with Json.NET. When Data is null it is
 * left out on serialization, and an explicit JSON null does not overwrite it on deserialization.
 */
using Newtonsoft.Json;
using Evolution.Webservice.Enums;

namespace Evolution.Multiplayer
{
    public class GameSessionResponse<T>
    {
        [JsonProperty( NullValueHandling = NullValueHandling.Ignore)]
        public T Data;
        public int LastResponseTime;
        public int MyId;
        public string MyName;
        public int OpponentId;
        public string OpponentName;
        public bool NeedsSynchronization;
        public bool IsMyTurn;
        public int SessionId;
        public GameSessionStatus Status;
        public bool InitiatedChallenge;
        public bool UserHasGivenUp;
        public bool OpponentHasGivenUp;
        public int NewMessageCount;
        public int MyDeltaElo;
    }
}
