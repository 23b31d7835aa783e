namespace Fendavio
{
	using System.Collections.Generic;
	using AppContext = global::AppContext;

	/// <summary>
	/// Draws one frame of the viewer: the scene (which also draws the HUD and, through DrawPanels,
	/// the other screen panels), then shows the frame.
	/// </summary>
	public sealed class FrameUpdater
	{
		/// <summary>
		/// Panels drawn over the HUD, bottom to top. The HUD itself draws its side panels and the
		/// equipment bar; the item list is drawn here when the HUD's button turned it on without
		/// making it the HUD's left panel.
		/// </summary>
		private static readonly PanelId[] panelOrder = new PanelId[]
		{
			PanelId.DebugInfo,
			PanelId.ItemList,
			PanelId.Help,
			PanelId.TileSelection,
			PanelId.TextureEditor,
			PanelId.Confirm,
			PanelId.Login,
			PanelId.CandidateList,
		};

		private AlreLia viewer;

		public FrameUpdater(AlreLia viewer)
		{
			this.viewer = viewer;
		}

		/// <summary>
		/// One frame. The models are drawn again only when a refresh is pending; otherwise the
		/// scene shows their last picture.
		/// </summary>
		public void DrawFrame()
		{
			viewer.GlView.RenderScene(viewer.ViewState, viewer.RefreshPending);
			viewer.RefreshPending = false;

			viewer.GlView.SwapBuffers();
		}

		/// <summary>
		/// Draws the enabled panels of panelOrder. RenderScene calls it right after the HUD, so
		/// these panels get the texture, blend and replace-mode state the panels' drawing expects.
		/// </summary>
		public static void DrawPanels(ViewerState state)
		{
			foreach (PanelId id in panelOrder)
			{
				DialogScreen panel;
				if (AppContext.Panels.TryGetValue(id, out panel) && panel.IsEnabled() && panel != AppContext.MainPanel.ActiveLeftPanel)
				{
					panel.OnRender(state, 1f);
				}
			}
		}

		/// <summary>
		/// The view changed size: the models are drawn again at the new size.
		/// </summary>
		public void OnViewResized()
		{
			viewer.RefreshPending = true;
			DrawFrame();
		}
	}
}
