public sealed partial class TileLoader
{
	public sealed partial class LoadRequest
	{
		private void bgf(int kind)
		{
			this.kind = kind;
		}

		private void bgf(int[] tileIds)
		{
			this.tileIds = tileIds;
		}

		private void bgf(bool notifyCompleted)
		{
			this.notifyCompleted = notifyCompleted;
		}

		/// <summary>
		/// Kind of the request (0 start-up block, 1 area block, 2 ring around it); it is what the
		/// loaded and completed callbacks receive.
		/// </summary>
		public int bgf()
		{
			return this.kind;
		}

		public int[] cnl()
		{
			return this.tileIds;
		}

		/// <summary>
		/// Whether the completed callback runs once every tile of the request is loaded.
		/// </summary>
		public bool cnm()
		{
			return this.notifyCompleted;
		}
	}
}
