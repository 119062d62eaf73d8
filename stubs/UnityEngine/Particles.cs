// Stand-in for the Unity engine: legacy particles. Particles are neither simulated nor drawn, as
// nothing reads them back; an emitter keeps its emit switch and its renderer its enabled switch.
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        public bool emit = true;
        public void Emit() { }
    }

    public class ParticleRenderer : Renderer { }
}
