namespace Evolution.Social
{
    /// <summary>
    /// An opponent found near the player, with position and last-login data.
    /// </summary>
    public class RadarOpponent : User
    {
        /// <summary>
        /// Gets or sets distance between oponent and user
        /// </summary>
        /// <value>The distance.</value>
        public float Distance;

        /// <summary>
        /// Gets or sets the last login time in seconds
        /// </summary>
        public int LoginTime;

        /// <summary>
        /// Gets or sets the oponents latitude in degrees
        /// </summary>
        public float Latitude;

        /// <summary>
        /// Gets or sets the oponents longitude in degrees
        /// </summary>
        public float Longitude;

        /// <summary>
        /// Gets or sets the oponents location
        /// </summary>
        public string Location;
    }
}
