using KamisadoCore.Model.Enums;

namespace KamisadoCore.Model
{
    /// <summary>
    /// Equality is by Id, because each client deserialises its own copies of the same players.
    /// </summary>
    public class PlayerInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Score { get; set; }
        public PlayerType Type { get; set; }
        public AiStrength Strength { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as PlayerInfo;
            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id;
        }
    }
}
