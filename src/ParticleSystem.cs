/*
 * Sets up particle emitters. EmitterSettings holds the motion and lifetime parameters, seven
 * chosen by the caller and the rest at fixed defaults. ParticleEmitter copies its life range from
 * the settings, resets itself and pre-runs a random number of updates. EmitterGroup creates a
 * fixed number of emitters that all draw from one shared RandomSource.
 */
using static Fendavio.Utl;
using OpenTK;

public sealed partial class ParticleSystem {
	public sealed partial class ParticleEmitter {
		private double life;

		private double[] position = new double[3];

		private double[] velocity = new double[3];

		private float[] color = new float[3];

		private float[] baseColor = new float[3];

		private ParticleSystem.EmitterSettings settings;

		private int frame;

		/// <summary>
		/// Both life bounds start at 5, but the constructor replaces them with the values from the
		/// settings.
		/// </summary>
		private int maxLife = 5;

		private int minLife = 5;

		private float[] colorStep = new float[3];

		private int age;

		private int spawnDelay;

		public ParticleEmitter(float[] partsColor, ParticleSystem.EmitterSettings emitterSettings, RandomSource random) {
			settings = emitterSettings;
			// The emitter holds the caller's array itself, not a copy.
			baseColor = partsColor;
			minLife = emitterSettings.GetMinLife();
			maxLife = emitterSettings.GetMaxLife();
			Reset(random);
			// For pre-warming, the count is NextDouble() times the prewarm ratio, truncated toward
			// zero. A draw of 0.6 with a ratio of 10 gives six Update calls, and a ratio of 0
			// gives none.
			for (int i = 0, length = (int)(random.NextDouble() * settings.GetPrewarmRatio()); i < length; i++) {
				Update(random);
			}
		}
	}

	public sealed class EmitterGroup {
		private Vector3 position;

		private int count;

		private ParticleSystem.ParticleEmitter[] emitters;

		public int Width;

		public int Height;

		public int Depth;

		public float Scale;

		public int Seed;

		/// <summary>
		/// Makes emitterCount emitters; every emitter shares the same colour, settings
		/// and random source.
		/// </summary>
		public EmitterGroup(int emitterCount, float[] partsColor, ParticleSystem.EmitterSettings emitterSettings, RandomSource random) {
			count = emitterCount;
			emitters = new ParticleSystem.ParticleEmitter[count];
			// Emitters are built in index order from the same random source, so each one takes the
			// next values in its sequence. A count of 0 gives an empty array.
			for (int i = 0; i < count; i++) {
				emitters[i] = new ParticleSystem.ParticleEmitter(partsColor, emitterSettings, random);
			}
		}
	}

	public sealed partial class EmitterSettings {
		private double delay;

		private double speed;

		private double spread;

		private double gravity;

		private double life;

		private double size;

		private double growth;

		private double fade;

		private int count;

		private int maxLife;

		private int minLife;

		private int interval;

		private float alpha;

		/// <summary>
		/// The life bounds set here (maxLife 50, minLife 1) are copied by each ParticleEmitter when
		/// it is constructed. Any change through the setters must therefore happen before the
		/// emitters are built.
		/// </summary>
		public EmitterSettings(double speedValue, double spreadValue, double gravityValue, double lifeValue, double sizeValue, double growthValue, double fadeValue) {
			SetDelay(0.0);
			SetSpeed(speedValue);
			SetSpread(spreadValue);
			SetGravity(gravityValue);
			SetLife(lifeValue);
			SetSize(sizeValue);
			SetGrowth(growthValue);
			SetFade(fadeValue);
			SetCount(10);
			SetMaxLife(50);
			SetMinLife(1);
			SetInterval(5);
			SetAlpha(0f);
		}
	}
}
