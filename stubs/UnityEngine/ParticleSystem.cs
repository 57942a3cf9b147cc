// Stand-in for UnityEngine's ParticleSystem: nothing is simulated or drawn; it keeps whether it is playing and its
// main module's settings.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private Color startColorValue = Color.white;
        private bool playing;

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        /// <summary>A view of the system's main settings: setting a value through it changes the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor
            {
                get { return new MinMaxGradient(system.startColorValue); }
                set { system.startColorValue = value.color; }
            }
        }

        public MainModule main { get { return new MainModule(this); } }

        public bool isPlaying { get { return playing; } }

        public void Play() { playing = true; }

        public void Stop() { playing = false; }

        public void Emit(int count) { }
    }
}
