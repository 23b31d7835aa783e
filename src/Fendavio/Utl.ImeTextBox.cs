using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Fendavio
{
	public static partial class Utl
	{
		/// <summary>
		/// A TextBox that reports input-method composition and candidate-list changes from its
		/// window messages. The events name the owning TextEditor as sender when there is one.
		/// </summary>
		public class ImeTextBox : TextBox
		{
			public delegate void CompositionEventHandler(object sender, ImeCompositionEventArgs e);
			public delegate void CandidateEventHandler(object sender, ImeCandidateEventArgs e);

			public class ImeCompositionEventArgs : EventArgs
			{
				private string composition;

				public ImeCompositionEventArgs(string composition)
				{
					this.composition = composition;
				}

				/// <summary>
				/// The text being composed, not yet part of Text.
				/// </summary>
				public string GetComposition() { return composition; }
			}

			public class ImeCandidateEventArgs : EventArgs
			{
				public int SeletedIndex;
				public string[] candidates;

				public ImeCandidateEventArgs(int selectedIndex, string[] candidates)
				{
					SeletedIndex = selectedIndex;
					this.candidates = candidates;
				}
			}

			private const int WM_IME_STARTCOMPOSITION = 0x010D;
			private const int WM_IME_ENDCOMPOSITION = 0x010E;
			private const int WM_IME_COMPOSITION = 0x010F;
			private const int WM_IME_NOTIFY = 0x0282;
			private const int IMN_CHANGECANDIDATE = 0x0003;
			private const int IMN_CLOSECANDIDATE = 0x0004;
			private const int IMN_OPENCANDIDATE = 0x0005;
			private const int GCS_COMPSTR = 0x0008;
			private const int NI_COMPOSITIONSTR = 0x0015;
			private const int CPS_CANCEL = 0x0004;

			[DllImport("imm32.dll")]
			private static extern IntPtr ImmGetContext(IntPtr hWnd);
			[DllImport("imm32.dll")]
			private static extern bool ImmReleaseContext(IntPtr hWnd, IntPtr hIMC);
			[DllImport("imm32.dll", CharSet = CharSet.Unicode)]
			private static extern int ImmGetCompositionStringW(IntPtr hIMC, int dwIndex, byte[] lpBuf, int dwBufLen);
			[DllImport("imm32.dll", CharSet = CharSet.Unicode)]
			private static extern int ImmGetCandidateListW(IntPtr hIMC, int deIndex, IntPtr lpCandList, int dwBufLen);
			[DllImport("imm32.dll")]
			private static extern bool ImmNotifyIME(IntPtr hIMC, int dwAction, int dwIndex, int dwValue);

			private readonly object owner;
			private CompositionEventHandler compositionStarted;
			private CompositionEventHandler compositionChanged;
			private CandidateEventHandler candidatesChanged;
			private CandidateEventHandler candidateListClosed;
			private bool suspended;

			public ImeTextBox()
			{
				owner = this;
			}

			public ImeTextBox(TextEditor owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Registers a handler for the start of a composition.
			/// </summary>
			public void AddCompositionStartedHandler(CompositionEventHandler handler) { compositionStarted += handler; }

			/// <summary>
			/// Registers a handler for every change of the composition string.
			/// </summary>
			public void AddCompositionChangedHandler(CompositionEventHandler handler) { compositionChanged += handler; }

			public void AddCandidatesChangedHandler(CandidateEventHandler handler) { candidatesChanged += handler; }

			public void AddCandidateListClosedHandler(CandidateEventHandler handler) { candidateListClosed += handler; }

			/// <summary>
			/// Cancels the open composition and holds back the IME events until ResumeIme.
			/// </summary>
			public void SuspendIme()
			{
				suspended = true;
				if (!IsHandleCreated) return;
				WithContext(delegate(IntPtr context) { ImmNotifyIME(context, NI_COMPOSITIONSTR, CPS_CANCEL, 0); });
			}

			/// <summary>
			/// Lets the IME events through again after SuspendIme.
			/// </summary>
			public void ResumeIme()
			{
				suspended = false;
			}

			protected override void WndProc(ref Message m)
			{
				if (!suspended)
				{
					switch (m.Msg)
					{
						case WM_IME_STARTCOMPOSITION:
							if (compositionStarted != null) compositionStarted(owner, new ImeCompositionEventArgs(string.Empty));
							break;
						case WM_IME_COMPOSITION:
							if (((int)(long)m.LParam & GCS_COMPSTR) != 0 && compositionChanged != null)
								compositionChanged(owner, new ImeCompositionEventArgs(ReadComposition()));
							break;
						case WM_IME_ENDCOMPOSITION:
							if (compositionChanged != null) compositionChanged(owner, new ImeCompositionEventArgs(string.Empty));
							break;
						case WM_IME_NOTIFY:
							int command = (int)(long)m.WParam;
							if (command == IMN_OPENCANDIDATE || command == IMN_CHANGECANDIDATE)
							{
								int selected;
								string[] list = ReadCandidates(out selected);
								if (candidatesChanged != null) candidatesChanged(owner, new ImeCandidateEventArgs(selected, list));
							}
							else if (command == IMN_CLOSECANDIDATE)
							{
								if (candidateListClosed != null) candidateListClosed(owner, new ImeCandidateEventArgs(0, new string[0]));
							}
							break;
					}
				}
				base.WndProc(ref m);
			}

			private delegate void ContextAction(IntPtr context);

			/// <summary>
			/// Runs the action on this window's input context. Without an IME library (imm32 is
			/// Windows only) nothing runs.
			/// </summary>
			private void WithContext(ContextAction action)
			{
				try
				{
					IntPtr context = ImmGetContext(Handle);
					if (context == IntPtr.Zero) return;
					try { action(context); }
					finally { ImmReleaseContext(Handle, context); }
				}
				catch (DllNotFoundException) { }
				catch (EntryPointNotFoundException) { }
			}

			private string ReadComposition()
			{
				string text = string.Empty;
				WithContext(delegate(IntPtr context)
				{
					int size = ImmGetCompositionStringW(context, GCS_COMPSTR, null, 0);
					if (size <= 0) return;
					byte[] buffer = new byte[size];
					ImmGetCompositionStringW(context, GCS_COMPSTR, buffer, size);
					text = System.Text.Encoding.Unicode.GetString(buffer);
				});
				return text;
			}

			/// <summary>
			/// Reads candidate list 0: a CANDIDATELIST header (size, style, count, selection, page
			/// start, page size) followed by one offset per candidate.
			/// </summary>
			private string[] ReadCandidates(out int selected)
			{
				string[] list = new string[0];
				int selection = 0;
				WithContext(delegate(IntPtr context)
				{
					int size = ImmGetCandidateListW(context, 0, IntPtr.Zero, 0);
					if (size <= 0) return;
					IntPtr buffer = Marshal.AllocHGlobal(size);
					try
					{
						ImmGetCandidateListW(context, 0, buffer, size);
						int count = Marshal.ReadInt32(buffer, 8);
						selection = Marshal.ReadInt32(buffer, 12);
						list = new string[count];
						for (int i = 0; i < count; i++)
							list[i] = Marshal.PtrToStringUni(new IntPtr(buffer.ToInt64() + Marshal.ReadInt32(buffer, 24 + i * 4)));
					}
					finally { Marshal.FreeHGlobal(buffer); }
				});
				selected = selection;
				return list;
			}
		}
	}
}
