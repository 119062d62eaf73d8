// Stand-in for the Unity engine: rigid bodies. The physics step moves them; forces never rotate them.
namespace UnityEngine
{
    public enum CollisionDetectionMode { Discrete }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic, freezeRotation;
        public CollisionDetectionMode collisionDetectionMode;

        internal Vector3 force;        // summed until the next step
        internal Vector3 stepVelocity; // velocity during the last step (kinematic: its movement)
        internal Vector3 lastPosition;
        internal bool tracked;         // kinematic body that had a shape at the last step

        public void AddForceAtPosition(Vector3 force, Vector3 position) { this.force += force; }

        public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity; }
    }
}
