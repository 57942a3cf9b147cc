// Stand-in for Unity's 2D physics (plain axis-aligned boxes and circles).
namespace UnityEngine
{
    public static class Physics2D
    {
        public static bool Simulate(float step) { return false; }
    }
}
