// Stand-in for Unity's ParticleSystem: keeps its settings and whether it plays; no particles are made.
namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	public class ParticleSystem : Component
	{
		bool emissionEnabled = true;
		MinMaxCurve mainStartSize = new MinMaxCurve(1f);

		public bool isPlaying { get; private set; }
		public bool isPaused { get; private set; }
		public float duration { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float startSize { get; set; } = 1f;

		public EmissionModule emission { get { return new EmissionModule(this); } }
		public MainModule main { get { return new MainModule(this); } }

		public void Play() { isPlaying = true; isPaused = false; }
		public void Pause() { isPlaying = false; isPaused = true; }
		public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
		/// <summary>
		/// Both arguments are ignored, so child systems keep playing, while Unity stops them too
		/// when withChildren is true.
		/// </summary>
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { isPlaying = false; isPaused = false; }
		public void Clear() { }
		/// <summary>
		/// Does nothing here, while Unity fast-forwards the system and then leaves it paused.
		/// </summary>
		public void Simulate(float t, bool withChildren, bool restart) { }

		/// <summary>A handle: its values live on the system it came from.</summary>
		public struct EmissionModule
		{
			readonly ParticleSystem system;

			internal EmissionModule(ParticleSystem system) { this.system = system; }

			public bool enabled
			{
				get { return system.emissionEnabled; }
				set { system.emissionEnabled = value; }
			}
		}

		public struct MainModule
		{
			readonly ParticleSystem system;

			internal MainModule(ParticleSystem system) { this.system = system; }

			public MinMaxCurve startSize
			{
				get { return system.mainStartSize; }
				set { system.mainStartSize = value; }
			}
		}

		public struct MinMaxCurve
		{
			public float constantMin;
			public float constantMax;

			public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
			public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
		}
	}
}
