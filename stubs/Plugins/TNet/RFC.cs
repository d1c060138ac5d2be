// Stand-in for TNet's RFC attribute and Target enum: marks a method callable by id through TNObject.Send.
namespace TNet
{
    public enum Target
    {
        All,
        Others,
        Host,
    }

    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class RFC : System.Attribute
    {
        public int id;

        public RFC(int rid)
        {
            id = rid;
        }
    }
}
