/*
 * Request body wrapping one game session for the single-session update post.
 */
namespace Evolution.Multiplayer
{
    public class UpdateSessionRequest<T> where T : IStateConverter
    {
        public GameSession<T> GameSession { get; set; }
    }
}
