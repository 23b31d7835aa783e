namespace Fendavio
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using AppContext = global::AppContext;

	/// <summary>
	/// Screenshot form shown by the B key: one of four output sizes is chosen and the save button
	/// writes the picture through AlreLia.SaveScreenshotFile, which reads the choice from
	/// size720Radio..viewSizeRadio. Closing only hides the form, so the same instance is shown again.
	/// </summary>
	public sealed class ResolutionDialog : Form
	{
		public RadioButton size720Radio;
		public RadioButton size1080Radio;
		public RadioButton size2160Radio;
		public RadioButton viewSizeRadio;
		private Button saveButton;
		private AlreLia viewer;

		public ResolutionDialog(AlreLia viewer)
		{
			this.viewer = viewer;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			size720Radio = new RadioButton();
			size1080Radio = new RadioButton();
			size2160Radio = new RadioButton();
			viewSizeRadio = new RadioButton();
			saveButton = new Button();
			SuspendLayout();

			size720Radio.Location = new Point(12, 12);
			size720Radio.Size = new Size(160, 20);
			size720Radio.Text = "1280 x 720";
			size720Radio.Checked = true;

			size1080Radio.Location = new Point(12, 36);
			size1080Radio.Size = new Size(160, 20);
			size1080Radio.Text = "1920 x 1080";

			size2160Radio.Location = new Point(12, 60);
			size2160Radio.Size = new Size(160, 20);
			size2160Radio.Text = "3840 x 2160";

			viewSizeRadio.Location = new Point(12, 84);
			viewSizeRadio.Size = new Size(160, 20);

			saveButton.Location = new Point(12, 112);
			saveButton.Size = new Size(160, 24);
			saveButton.Text = "OK";
			saveButton.Click += OnSaveClick;

			ClientSize = new Size(184, 148);
			Controls.Add(size720Radio);
			Controls.Add(size1080Radio);
			Controls.Add(size2160Radio);
			Controls.Add(viewSizeRadio);
			Controls.Add(saveButton);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			Text = "Screenshot";
			VisibleChanged += OnVisibleChanged;
			FormClosing += OnFormClosing;
			ResumeLayout(false);
		}

		/// <summary>
		/// The fourth choice is the current view size, so its text follows the view each time the
		/// form is shown.
		/// </summary>
		private void OnVisibleChanged(object sender, EventArgs e)
		{
			if (Visible)
			{
				viewSizeRadio.Text = AppContext.Map.Bounds.Width + " x " + AppContext.Map.Bounds.Height;
			}
		}

		private void OnSaveClick(object sender, EventArgs e)
		{
			Hide();
			viewer.SaveScreenshotFile();
		}

		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
		}
	}
}
