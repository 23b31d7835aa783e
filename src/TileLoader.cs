/*
 * Loads map tiles in the background around a map position and builds the opening 3D scene. The
 * constructor starts a worker thread running ProcessQueue and registers LoadAreaPartial and
 * LoadArea with the world map. It then builds the scene, warps to the saved position and queues
 * the first tile block. Callers use EnqueueRequest to add work; the worker drains the queue, loads
 * each tile id into ResourceCache and raises the completed callbacks for requests flagged to
 * notify. Tile ids encode a grid position as row * 100 + column, so neighbouring ids differ by 1
 * horizontally and by 100 vertically.
 */
using Fendavio;
using Fendavio.Data;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Threading;

public sealed partial class TileLoader
{
	public sealed partial class LoadRequest
	{
		/// <summary>
		/// Request type that is passed unchanged to the loaded and completed callbacks; this class
		/// uses 0 for the startup block, 1 for area blocks and 2 for the nearby block queued by
		/// LoadArea.
		/// </summary>
		private int kind;

		/// <summary>
		/// Ids the worker passes, in order, to ResourceCache.LoadResource.
		/// </summary>
		private int[] tileIds;

		/// <summary>
		/// When true, the worker raises completedCallback after it has loaded every id in the
		/// request.
		/// </summary>
		private bool notifyCompleted;

		public LoadRequest(int kind, int[] tileIds, bool notifyCompleted)
		{
			SetKind(kind);
			SetTileIds(tileIds);
			SetNotifyCompleted(notifyCompleted);
		}
	}

	/// <summary>
	/// Every invocation in this class passes the request's kind, not an area id.
	/// </summary>
	public delegate void TileCallback(int areaId);

	public Thread WorkerThread;

	/// <summary>
	/// Shared between callers of EnqueueRequest and the worker thread; Enqueue and Dequeue both
	/// lock on the queue object itself.
	/// </summary>
	private Queue<TileLoader.LoadRequest> requestQueue;

	private TileLoader.TileCallback loadedCallback;

	private TileLoader.TileCallback completedCallback;

	private AlreLia viewer;

	public TileLoader(AlreLia viewer)
	{
		this.WorkerThread = new Thread(new ThreadStart(this.ProcessQueue));
		this.requestQueue = new Queue<TileLoader.LoadRequest>();
		this.viewer = viewer;
		// The thread starts only after requestQueue is assigned, so ProcessQueue never reads it as
		// null.
		this.WorkerThread.Start();
		AppContext.Map.AddSectorEnteredHandler(new AppContext.WorldMap.IndexCallback(this.LoadAreaPartial));
		AppContext.Map.AddWarpHandler(new AppContext.WorldMap.IndexCallback(this.LoadArea));
		this.BuildScene();
		// Integer division by 10000 reduces the saved MapId before WarpTo; for example 1234567
		// becomes 123. Both area handlers are already registered at this point.
		AppContext.Map.WarpTo(AppContext.GetInstance().GetState().MapId / 10000, AppContext.GetInstance().GetState().PositionX, AppContext.GetInstance().GetState().PositionZ, true);
		int[] tileIds = TileLoader.TileIdsAround(AppContext.Map.GetMapId());
		TileLoader.LoadRequest request = new TileLoader.LoadRequest(0, tileIds, true);
		// OnLoadStep is attached before the startup request is enqueued, so the worker cannot
		// finish that request before the callback exists.
		this.AddCompletedCallback(new TileLoader.TileCallback(this.viewer.OnLoadStep));
		RenderState.Submit(new RenderState.RenderCommand(RenderState.RenderCommand.CommandKind.Preload, new int[]
		{
			60000,
			Display.GetTextureAtlas().Glyphs[1].Code,
			Display.GetTextureAtlas().Glyphs[2].Code,
			Display.GetTextureAtlas().Glyphs[3].Code,
			Display.GetTextureAtlas().Glyphs[4].Code,
			Display.GetTextureAtlas().Glyphs[5].Code,
			Display.GetTextureAtlas().Glyphs[6].Code,
			Display.GetTextureAtlas().Glyphs[7].Code,
			Display.GetTextureAtlas().Glyphs[8].Code
		}, true, false));
		this.EnqueueRequest(request);
	}

	public void AddLoadedCallback(TileLoader.TileCallback callback)
	{
		// Lock-free add: combine onto a snapshot and publish only if the field still holds that
		// snapshot; if another thread changed it meanwhile, CompareExchange returns the newer
		// delegate and the loop retries from it.
		TileLoader.TileCallback handler = this.loadedCallback;
		TileLoader.TileCallback previous;
		do
		{
			previous = handler;
			TileLoader.TileCallback value = (TileLoader.TileCallback)Delegate.Combine(previous, callback);
			handler = Interlocked.CompareExchange<TileLoader.TileCallback>(ref this.loadedCallback, value, previous);
		}
		while (handler != previous);
	}

	public void RemoveLoadedCallback(TileLoader.TileCallback callback)
	{
		// Same compare-and-swap retry as AddLoadedCallback, but removing instead of combining.
		TileLoader.TileCallback handler = this.loadedCallback;
		TileLoader.TileCallback previous;
		do
		{
			previous = handler;
			TileLoader.TileCallback value = (TileLoader.TileCallback)Delegate.Remove(previous, callback);
			handler = Interlocked.CompareExchange<TileLoader.TileCallback>(ref this.loadedCallback, value, previous);
		}
		while (handler != previous);
	}

	public void AddCompletedCallback(TileLoader.TileCallback callback)
	{
		TileLoader.TileCallback handler = this.completedCallback;
		TileLoader.TileCallback previous;
		do
		{
			previous = handler;
			TileLoader.TileCallback value = (TileLoader.TileCallback)Delegate.Combine(previous, callback);
			handler = Interlocked.CompareExchange<TileLoader.TileCallback>(ref this.completedCallback, value, previous);
		}
		while (handler != previous);
	}

	public void RemoveCompletedCallback(TileLoader.TileCallback callback)
	{
		TileLoader.TileCallback handler = this.completedCallback;
		TileLoader.TileCallback previous;
		do
		{
			previous = handler;
			TileLoader.TileCallback value = (TileLoader.TileCallback)Delegate.Remove(previous, callback);
			handler = Interlocked.CompareExchange<TileLoader.TileCallback>(ref this.completedCallback, value, previous);
		}
		while (handler != previous);
	}

	public void BuildScene()
	{
		// The view size and a rendered overlay reach the screen before the model loads below run.
		AppContext.Map.SetViewSize(this.viewer.GlView.Width, this.viewer.GlView.Height);
		this.viewer.GlView.RenderOverlay(this.viewer.ViewState);
		this.viewer.GlView.SwapBuffers();
		ItemModel sceneModel = ViewerFileLoader.LoadModel(AppContext.GetInstance().GetState().DataFolder + StringDecoder.LookupString(-1118856504), false, this.viewer.ViewState);
		ItemModel backgroundModel = ViewerFileLoader.LoadModelFile(AppContext.GetInstance().GetState().DataFolder + StringDecoder.LookupString(-1118856541), false, this.viewer.ViewState, true);
		backgroundModel.SetRotation(new Vector3(100f, 0f, 25f));
		backgroundModel.SetPosition(new Vector3(0f, -10f, -1250f));
		this.viewer.ViewState.Nodes.Add(backgroundModel);
		int i;
		// Places 24 copies in a grid of 4 columns and 6 rows, 40 units apart, running toward -x
		// and -z; for example, i = 5 gives column 1, row 1 and position (-225, 0, -36).
		for (i = 0; i < 24; i++)
		{
			int column = i % 4;
			int row = i / 4;
			ItemModel leftGridModel = ViewerFileLoader.LoadModelFile(AppContext.GetInstance().GetState().DataFolder + StringDecoder.LookupString(-1118856541), false, this.viewer.ViewState, true);
			leftGridModel.SetRotation(new Vector3(1f, 1f, 1f));
			leftGridModel.SetPosition(new Vector3(-185 - column * 40, 0f, 4 - row * 40));
			this.viewer.ViewState.Nodes.Add(leftGridModel);
		}
		// Places six copies in 2 columns and 3 rows; i = 3 gives column 1, row 1 and position
		// (290, 0, -74).
		for (i = 0; i < 6; i++)
		{
			int column2 = i % 2;
			int row2 = i / 2;
			ItemModel rightGridModel = ViewerFileLoader.LoadModelFile(AppContext.GetInstance().GetState().DataFolder + StringDecoder.LookupString(-1118856541), false, this.viewer.ViewState, true);
			rightGridModel.SetRotation(new Vector3(1f, 1f, 1f));
			rightGridModel.SetPosition(new Vector3(250 + column2 * 40, 0f, -34 - row2 * 40));
			this.viewer.ViewState.Nodes.Add(rightGridModel);
		}
		ItemModel firstMarker = ViewerFileLoader.LoadModelFile(AppContext.GetInstance().GetState().DataFolder + StringDecoder.LookupString(-1118856541), false, this.viewer.ViewState, true);
		firstMarker.SetRotation(new Vector3(1f, 1f, 1f));
		firstMarker.SetPosition(new Vector3(-85f, 0f, -16f));
		this.viewer.ViewState.Nodes.Add(firstMarker);
		ItemModel secondMarker = ViewerFileLoader.LoadModelFile(AppContext.GetInstance().GetState().DataFolder + StringDecoder.LookupString(-1118856541), false, this.viewer.ViewState, true);
		secondMarker.SetRotation(new Vector3(1f, 1f, 1f));
		secondMarker.SetPosition(new Vector3(-45f, 0f, -16f));
		this.viewer.ViewState.Nodes.Add(secondMarker);
		ItemModel overlayModel = ViewerFileLoader.LoadModel(AppContext.GetInstance().GetState().DataFolder + StringDecoder.LookupString(-1118856514), false, this.viewer.ViewState);
		// sceneModel is loaded first but added only after the grid and marker nodes, just before
		// overlayModel.
		this.viewer.ViewState.Nodes.Add(sceneModel);
		this.viewer.ViewState.Nodes.Add(overlayModel);
		Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118856567), StringDecoder.LookupString(-1118856550), StringDecoder.LookupString(-1118855865), StringDecoder.LookupString(-1118855855), 132);
		// The login panel is enabled, the scene is drawn and the animation timer is started only
		// when statistics are off.
		if (!AppContext.GetInstance().GetState().ShowStatistics)
		{
			AppContext.Panels[PanelId.Login].SetEnabled(true);
			this.viewer.GlView.RenderScene(this.viewer.ViewState, true);
			this.viewer.GlView.SwapBuffers();
			this.viewer.AnimationTimer.Enabled = true;
			this.viewer.NotifyViewportResized();
		}
	}

	public void LoadArea(int areaId)
	{
		// A full warp drops every cached tile and forces a collection before it requests the new
		// block, so every tile in that block loads again.
		ResourceCache.ClearResources();
		GC.Collect();
		int[] block = TileLoader.TileIdsAround(areaId);
		TileLoader.LoadRequest obj = new TileLoader.LoadRequest(1, block, true);
		// The delegate is copied to a local, so a concurrent remove cannot null it between the
		// check and the call. It fires on the caller's thread before the worker has loaded
		// anything.
		var handler = this.loadedCallback;
		if (handler != null)
		{
			handler(obj.GetKind());
		}
		this.EnqueueRequest(obj);
		// This 5x5 block is queued with kind 2 and no completion notice, so only the first block
		// reports completion.
		block = this.TileIdsNearby(areaId);
		obj = new TileLoader.LoadRequest(2, block, false);
		this.EnqueueRequest(obj);
		int zone = AppContext.Map.GetZone();
		// For these zone values, helpers are shown, fog is set to 0 and verbose mode is on; every
		// other zone gets the opposite settings.
		if (zone == 2 || zone == 3 || zone == 4 || zone == 5 || zone == 6 || zone == 8 || zone == 10)
		{
			this.viewer.OptionsPanel.showHelpersCheck.Checked = true;
			AppContext.GetInstance().GetHost().SetShowHelpers(true);
			this.viewer.ViewState.SetFogDensity(0f);
			this.viewer.ViewState.IsVerbose = true;
			return;
		}
		this.viewer.OptionsPanel.showHelpersCheck.Checked = false;
		AppContext.GetInstance().GetHost().SetShowHelpers(false);
		this.viewer.ViewState.SetFogDensity(1f);
		this.viewer.ViewState.IsVerbose = false;
	}

	public void LoadAreaPartial(int areaId)
	{
		// Only tiles missing from ResourceCache are requested, and the cache is not cleared as it
		// is in LoadArea.
		int[] block = TileLoader.FreeTileIdsAround(areaId);
		TileLoader.LoadRequest obj;
		// Notification is requested only when more than one tile is missing; with zero or one
		// missing tile the request is queued silently, and an empty request loads nothing.
		if (block.Length > 1)
		{
			obj = new TileLoader.LoadRequest(1, block, true);
			var handler = this.loadedCallback;
			if (handler != null)
			{
				handler(obj.GetKind());
			}
		}
		else
		{
			obj = new TileLoader.LoadRequest(1, block, false);
		}
		this.EnqueueRequest(obj);
		// The whole 5x5 neighbourhood is queued, cached tiles included, with kind 1 and no
		// notification.
		block = this.TileIdsNearby(areaId);
		obj = new TileLoader.LoadRequest(1, block, false);
		this.EnqueueRequest(obj);
	}

	public static int[] TileIdsAround(int centerId)
	{
		ViewerState state = AppContext.GetInstance().GetHost();
		int columns = state.GetTileColumns();
		int rows = state.GetTileRows();
		// An even count is reduced by one so the block has a single centre tile; for example, 6
		// columns by 5 rows becomes 5 by 5.
		columns = ((columns % 2 != 0) ? columns : (columns - 1));
		rows = ((rows % 2 != 0) ? rows : (rows - 1));
		int[] array = new int[columns * rows];
		// start is the top-left id. For a 5x5 block centred on 1010, start is 1010 - 200 - 2 =
		// 808, which gives rows 808-812 through 1208-1212.
		int start = centerId - rows / 2 * 100 - columns / 2;
		for (int i = 0; i < rows; i++)
		{
			for (int j = 0; j < columns; j++)
			{
				array[i * columns + j] = start + i * 100 + j;
			}
		}
		return array;
	}

	public static int[] FreeTileIdsAround(int centerId)
	{
		ViewerState state = AppContext.GetInstance().GetHost();
		int columns = state.GetTileColumns();
		int rows = state.GetTileRows();
		columns = ((columns % 2 != 0) ? columns : (columns - 1));
		rows = ((rows % 2 != 0) ? rows : (rows - 1));
		// The block is the same centred block as in TileIdsAround, but it keeps only ids that
		// ResourceCache does not hold, so the result can be empty.
		List<int> list = new List<int>();
		int start = centerId - rows / 2 * 100 - columns / 2;
		for (int i = 0; i < rows; i++)
		{
			for (int j = 0; j < columns; j++)
			{
				int tileId = start + i * 100 + j;
				if (!ResourceCache.HasResource(tileId))
				{
					list.Add(tileId);
				}
			}
		}
		return list.ToArray();
	}

	private int[] TileIdsNearby(int centerId)
	{
		// The block is a fixed 5x5 whatever the host's tile settings; subtracting 202 moves two
		// rows up and two columns left, so centre 1010 starts at 808.
		int[] array = new int[25];
		int start = centerId - 202;
		for (int i = 0; i < 5; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				array[i * 5 + j] = start + i * 100 + j;
			}
		}
		return array;
	}

	public void EnqueueRequest(TileLoader.LoadRequest request)
	{
		lock (this.requestQueue)
		{
			this.requestQueue.Enqueue(request);
		}
	}

	private void ProcessQueue()
	{
		try
		{
			for (;;)
			{
				// The worker polls every 100 ms. It reads the count once, so requests added while
				// a batch runs wait for the next pass.
				Thread.Sleep(100);
				int count = this.requestQueue.Count;
				if (count > 0)
				{
					for (int i = 0; i < count; i++)
					{
						TileLoader.LoadRequest obj;
						// Each dequeue takes the lock on its own, so producers can enqueue between
						// items.
						lock (this.requestQueue)
						{
							obj = this.requestQueue.Dequeue();
						}
						int[] array = obj.GetTileIds();
						for (int j = 0; j < array.Length; j++)
						{
							ResourceCache.LoadResource(array[j], true);
						}
						if (obj.ShouldNotifyCompleted())
						{
							// Completed callbacks run on the worker thread, not on the thread that
							// queued the request.
							TileLoader.TileCallback handler = this.completedCallback;
							if (handler != null)
							{
								handler(obj.GetKind());
							}
						}
					}
				}
			}
		}
		catch (ThreadAbortException)
		{
			// Aborting the thread ends the endless loop here, once the abort has been logged.
			Logger.GetInstance().Write(Logger.LogLevel.Info, StringDecoder.LookupString(-1118855699), string.Format(StringDecoder.LookupString(-1118855682), new object[0]), StringDecoder.LookupString(-1118831423), StringDecoder.LookupString(-1118855855), 330);
		}
	}
}
