using System;
using static Fendavio.Utl;

public sealed partial class ParticleSystem {
	public sealed partial class ParticleEmitter {
		/// <summary>
		/// Starts a new particle at the emitter: after the settings' delay it flies off at the
		/// settings' speed, tilted from straight up by up to the spread angle (degrees) in a random
		/// direction, in the base colour, and lives a random number of ticks from minLife to
		/// maxLife.
		/// </summary>
		private void Reset(RandomSource random) {
			age = 0;
			frame = 0;
			spawnDelay = (int)settings.GetDelay();
			life = minLife + random.NextDouble() * (maxLife - minLife);
			double turn = random.NextDouble() * 2.0 * Math.PI;
			double tilt = random.NextDouble() * settings.GetSpread() * Math.PI / 180.0;
			double speed = settings.GetSpeed();
			velocity[0] = speed * Math.Sin(tilt) * Math.Cos(turn);
			velocity[1] = speed * Math.Cos(tilt);
			velocity[2] = speed * Math.Sin(tilt) * Math.Sin(turn);
			for (int i = 0; i < 3; i++) {
				position[i] = 0.0;
				color[i] = baseColor[i];
				colorStep[i] = (float)(baseColor[i] * settings.GetFade());
			}
		}

		/// <summary>
		/// One tick: a waiting particle only counts its delay down; a moving one ages, moves,
		/// falls by the gravity and fades, and starts over once its life is used up.
		/// </summary>
		private void Update(RandomSource random) {
			if (spawnDelay > 0) {
				spawnDelay--;
				return;
			}
			age++;
			frame++;
			for (int i = 0; i < 3; i++) {
				position[i] += velocity[i];
				color[i] = Math.Max(0f, color[i] - colorStep[i]);
			}
			velocity[1] -= settings.GetGravity();
			if (age >= life) {
				Reset(random);
			}
		}
	}

	public sealed partial class EmitterSettings {
		public void SetDelay(double value) { delay = value; }
		public void SetSpeed(double value) { speed = value; }
		public void SetSpread(double value) { spread = value; }
		public void SetGravity(double value) { gravity = value; }
		public void SetLife(double value) { life = value; }
		public void SetSize(double value) { size = value; }
		public void SetGrowth(double value) { growth = value; }
		public void SetFade(double value) { fade = value; }
		public void SetCount(int value) { count = value; }
		public void SetMaxLife(int value) { maxLife = value; }
		public void SetMinLife(int value) { minLife = value; }
		public void SetInterval(int value) { interval = value; }
		public void SetAlpha(float value) { alpha = value; }

		public double GetDelay() { return delay; }
		public double GetSpeed() { return speed; }
		public double GetSpread() { return spread; }
		public double GetGravity() { return gravity; }
		public double GetFade() { return fade; }
		public int GetMaxLife() { return maxLife; }
		public int GetMinLife() { return minLife; }

		/// <summary>
		/// One emission cycle in ticks, count particles interval ticks apart (50 by default); a new
		/// emitter is run ahead by a random part of it so that its particles do not start in step.
		/// </summary>
		public double GetPrewarmRatio() { return count * interval; }
	}
}
