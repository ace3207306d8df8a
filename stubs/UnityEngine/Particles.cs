// Stand-in for the Unity engine's ParticleSystem (Unity 4 API): the start values are plain state and emitting
// draws nothing; only the members the game calls.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] Color m_StartColor = Color.white;
        [SerializeField] float m_StartLifetime = 5f;
        [SerializeField] float m_StartRotation;
        [SerializeField] float m_StartSize = 1f;
        [SerializeField] float m_StartSpeed = 5f;

        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
        public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }
        public float startRotation { get { return m_StartRotation; } set { m_StartRotation = value; } }
        public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
        public float startSpeed { get { return m_StartSpeed; } set { m_StartSpeed = value; } }

        /// <summary>
        /// Both Emit overloads have empty bodies in this stub. Unity's Emit spawns particles using
        /// the start values or the given Particle; here nothing is spawned, counted or drawn.
        /// </summary>
        public void Emit(int count) { }
        public void Emit(Particle particle) { }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public Color color { get; set; }
            public float lifetime { get; set; }
            public float startLifetime { get; set; }
            public float rotation { get; set; }
            public float size { get; set; }
        }
    }
}
