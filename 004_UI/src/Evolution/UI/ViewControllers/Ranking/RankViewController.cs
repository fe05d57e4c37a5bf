/*
 * Turns a rank response into display values: the player's rank, the highest rank, a progress
 * fraction and, for state or district responses, a location name.
 */
using Evolution.Interfaces;
using Evolution.Webservice.RestModels;
using UnityEngine;

namespace Evolution.UI.ViewControllers.Ranking
{
    public class RankViewController : MonoBehaviour, IViewModel<GetUserRankResponse>
    {
        private GetUserRankResponse _model;

        public int MaxRank = 10000;

        public int MyRank = 1;

        public float Progress = 1f;

        public bool Show = true;

        public string MaxRankString
        {
            get { return MaxRank.ToString(); }
        }

        public string MyRankString
        {
            get { return MyRank.ToString(); }
        }

        public string Location;

        public GetUserRankResponse Model
        {
            get { return _model; }
            set
            {
                if (value == null) return;

                _model = value;

                // Maps rank 1 to 1 and the last rank to 0. With MaxRank 100, rank 50 gives 1 -
                // 49/99 ≈ 0.505. The clamp keeps the divisor at least 1, so MaxRank 1 gives 1.
                Progress = 1f - (_model.MyRank - 1) / (float) Mathf.Clamp(_model.MaxRank - 1, 1, int.MaxValue);
                MaxRank = _model.MaxRank;
                MyRank = _model.MyRank;

                // Location changes only for these two subtypes; other responses keep the previous
                // value.
                if (value is GetStateRankResponse)
                {
                    var r = _model as GetStateRankResponse;
                    if (r != null) Location = r.FederalState;
                }

                if (value is GetDistrictRankResponse)
                {
                    var r = _model as GetDistrictRankResponse;
                    if (r != null) Location = r.City;
                }
            }
        }
    }
}
