namespace Fendavio
{
	public static partial class Utl
	{
		/// <summary>
		/// Random numbers for the particle emitters; one source is shared by every emitter of a
		/// group.
		/// </summary>
		public class RandomSource
		{
			private System.Random random;

			public RandomSource()
			{
				random = new System.Random();
			}

			/// <summary>
			/// A value from 0 up to, but not including, 1.
			/// </summary>
			public double NextDouble()
			{
				return random.NextDouble();
			}
		}
	}
}
