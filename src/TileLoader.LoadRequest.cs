public sealed partial class TileLoader
{
	public sealed partial class LoadRequest
	{
		private void SetKind(int kind)
		{
			this.kind = kind;
		}

		private void SetTileIds(int[] tileIds)
		{
			this.tileIds = tileIds;
		}

		private void SetNotifyCompleted(bool notifyCompleted)
		{
			this.notifyCompleted = notifyCompleted;
		}

		/// <summary>
		/// Kind of the request (0 start-up block, 1 area block, 2 ring around it); it is what the
		/// loaded and completed callbacks receive.
		/// </summary>
		public int GetKind()
		{
			return this.kind;
		}

		public int[] GetTileIds()
		{
			return this.tileIds;
		}

		/// <summary>
		/// Whether the completed callback runs once every tile of the request is loaded.
		/// </summary>
		public bool ShouldNotifyCompleted()
		{
			return this.notifyCompleted;
		}
	}
}
