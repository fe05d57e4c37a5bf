/*
 * Sorts sessions by LastResponseTime, newest first, by comparing y with x;
 * SessionListViewController uses it before laying out its buttons.
 */
using System.Collections.Generic;
using Evolution.Multiplayer;
using Evolution.Webservice.Enums;

namespace Evolution.UI
{
    internal class SessionListSorter<T> : IComparer<GameSession<T>> where T: IStateConverter
    {
        #region IComparer<IGameSession>

        public int Compare(GameSession<T> x, GameSession<T> y)
        {
            return y.LastResponseTime.CompareTo(x.LastResponseTime);
        }
        #endregion
    }
}
