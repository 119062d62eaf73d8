// Stand-in for the Unity engine: editor gizmos. Outside the editor nothing is drawn.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color = new Color(1, 1, 1);
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
