namespace Fendavio
{
	using System.Collections.Generic;
	using AppContext = global::AppContext;

	/// <summary>
	/// Draws one frame of the viewer: the scene (which also draws the HUD), then the other screen
	/// panels, then shows the frame.
	/// </summary>
	public sealed class fx
	{
		/// <summary>
		/// Panels drawn over the scene, bottom to top. The scene itself draws the HUD (which draws
		/// its side panels and the equipment bar).
		/// </summary>
		private static readonly PanelId[] panelOrder = new PanelId[]
		{
			PanelId.DebugInfo,
			PanelId.Help,
			PanelId.TileSelection,
			PanelId.TextureEditor,
			PanelId.Confirm,
			PanelId.Login,
			PanelId.CandidateList,
		};

		private AlreLia viewer;

		public fx(AlreLia viewer)
		{
			this.viewer = viewer;
		}

		/// <summary>
		/// One frame. The models are drawn again only when a refresh is pending; otherwise the
		/// scene shows their last picture.
		/// </summary>
		public void bhx()
		{
			viewer.GlView.RenderScene(viewer.ViewState, viewer.RefreshPending);
			viewer.RefreshPending = false;

			foreach (PanelId id in panelOrder)
			{
				DialogScreen panel;
				if (AppContext.Panels.TryGetValue(id, out panel) && panel.IsEnabled())
				{
					panel.OnRender(viewer.ViewState, 1f);
				}
			}

			viewer.GlView.SwapBuffers();
		}

		/// <summary>
		/// The view changed size: the models are drawn again at the new size.
		/// </summary>
		public void bhy()
		{
			viewer.RefreshPending = true;
			bhx();
		}
	}
}
