/*
 * Orders session-keyed pairs by the session's LastResponseTime, newest first, because y is
 * compared with x; the paired value is ignored and equal times compare as 0.
 */
using System.Collections.Generic;
using Evolution.Multiplayer;

namespace Evolution.UI
{
    internal class SessionListGameObjectSorter<T, TK> : IComparer<KeyValuePair<GameSession<T>, TK>> where T: IStateConverter
    {
        #region IComparer<IGameSession>

        public int Compare(KeyValuePair<GameSession<T>, TK> x, KeyValuePair<GameSession<T>, TK> y)
        {
            return y.Key.LastResponseTime.CompareTo(x.Key.LastResponseTime);
        }
        #endregion
    }
}
