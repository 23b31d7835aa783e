namespace Fendavio
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using AppContext = global::AppContext;

	/// <summary>
	/// Screenshot form shown by the B key: one of four output sizes is chosen and the save button
	/// writes the picture through AlreLia.SaveScreenshotFile, which reads the choice from
	/// aad-aag. Closing only hides the form, so the same instance is shown again.
	/// </summary>
	public sealed class ah : Form
	{
		public RadioButton aad;
		public RadioButton aae;
		public RadioButton aaf;
		public RadioButton aag;
		private Button saveButton;
		private AlreLia viewer;

		public ah(AlreLia viewer)
		{
			this.viewer = viewer;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			aad = new RadioButton();
			aae = new RadioButton();
			aaf = new RadioButton();
			aag = new RadioButton();
			saveButton = new Button();
			SuspendLayout();

			aad.Location = new Point(12, 12);
			aad.Size = new Size(160, 20);
			aad.Text = "1280 x 720";
			aad.Checked = true;

			aae.Location = new Point(12, 36);
			aae.Size = new Size(160, 20);
			aae.Text = "1920 x 1080";

			aaf.Location = new Point(12, 60);
			aaf.Size = new Size(160, 20);
			aaf.Text = "3840 x 2160";

			aag.Location = new Point(12, 84);
			aag.Size = new Size(160, 20);

			saveButton.Location = new Point(12, 112);
			saveButton.Size = new Size(160, 24);
			saveButton.Text = "OK";
			saveButton.Click += OnSaveClick;

			ClientSize = new Size(184, 148);
			Controls.Add(aad);
			Controls.Add(aae);
			Controls.Add(aaf);
			Controls.Add(aag);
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
				aag.Text = AppContext.Map.Bounds.Width + " x " + AppContext.Map.Bounds.Height;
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
