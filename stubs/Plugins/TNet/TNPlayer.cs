// Stand-in for TNet's TNPlayer: a connected player, equal to another by id.
namespace TNet
{
    public class TNPlayer
    {
        public int id;
        public string name = "Guest";

        public TNPlayer(int id)
        {
            this.id = id;
        }

        public static bool operator ==(TNPlayer a, TNPlayer b)
        {
            return ReferenceEquals(a, b) || (object)a != null && (object)b != null && a.id == b.id;
        }

        public static bool operator !=(TNPlayer a, TNPlayer b)
        {
            return !(a == b);
        }
    }
}
