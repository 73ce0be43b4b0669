// Stand-in for Unity's 3D physics types UnityEngine.Collider and Collision: the game only names
// them as parameters of 3D collision messages, which nothing sends here (the game's physics is 2D).
namespace UnityEngine
{
    public class Collider : Component
    {
    }

    public class Collision
    {
        public GameObject gameObject { get; private set; }
    }
}
