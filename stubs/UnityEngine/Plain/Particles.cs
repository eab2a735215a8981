// Stand-in for the Unity engine: particle systems (no simulation; alive only between Play and Stop).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool playing;
		public float time;

		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public bool IsAlive() { return playing; }
	}
}
