/*
 * Holds match totals parsed from strings and computes the won, drawn and lost shares of all
 * matches each time they are read.
 */
using System;

namespace Evolution.Ranking
{
    public class ResultStats
    {
        /// <summary>
        /// Int32.Parse throws on null, non-numeric or out-of-range text, so any bad value fails
        /// construction.
        /// </summary>
        public ResultStats(string total, string won, string lost, string drawn, string perfect)
        {
            MatchesTotal = Int32.Parse(total);
            WonTotal = Int32.Parse(won);
            LostTotal = Int32.Parse(lost);
            DrawnTotal = Int32.Parse(drawn);
            PerfectMatchesTotal = Int32.Parse(perfect);
        }

        /// <summary>
        /// Returns count divided by total as a fraction, not a percentage: 6 of 8 gives 0.75, not
        /// 75. A zero total returns 0 instead of the NaN or infinity that float division would
        /// produce.
        /// </summary>
        private float GetAverage(int total, int count)
        {
            if (total == 0)
                return 0.0f;

            return (float) count / total;
        }

        public int MatchesTotal { get; set; }
        public int WonTotal { get; set; }
        public int LostTotal { get; set; }
        public int DrawnTotal { get; set; }
        public int PerfectMatchesTotal { get; set; }

        public float WonPercentage
        {
            get { return GetAverage(MatchesTotal, WonTotal); }
        }

        public float DrawPercentage
        {
            get { return GetAverage(MatchesTotal, DrawnTotal); }
        }

        public float LostPercentage
        {
            get { return GetAverage(MatchesTotal, LostTotal); }
        }
    }
}
