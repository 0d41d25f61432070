/*
 * Shows or hides the Windows touch keyboard. If no tabtip process is running, it starts tabtip.exe
 * from the shared ink folder, then toggles the keyboard through a COM interface against the
 * desktop window handle. Osk lazily builds a Process for the same executable but never starts it.
 * Launch and toggle failures are swallowed.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;

namespace CyriLix.Utility
{
	public static partial class WinApiHelpers
	{
		#region Members

		/// <summary>
		/// The GUID binds this declaration to the COM interface, and only Toggle is declared.
		/// </summary>
		[ComImport]
		[Guid("37c994e7-432b-4834-a2f7-dce1f13b834b")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		private interface ITipInvocation
		{
			void Toggle(IntPtr hwnd);
		}

		[DllImport("user32.dll", EntryPoint = "GetDesktopWindow")]
		private static extern IntPtr GetDesktopWindow();

		private static Process _osk;

		public static Process Osk
		{
			get
			{
				if(_osk != null)
				{
					return _osk;
				}

				// Cached in _osk, so later reads return the same unstarted Process.
				_osk = new Process()
				{
					StartInfo =
					{
						FileName = Path.Combine("C:\\Program Files\\Common Files\\Microsoft Shared\\ink", "tabtip.exe")
					}
				};

				return _osk;
			}
		}

		#endregion

		#region Public Methods

		public static void ToggleOnScreenKeyboard()
		{
			// The process name is matched without the .exe extension.
			if(Process.GetProcessesByName("tabtip").Length == 0)
			{
				try
				{
					var proc = new Process()
					{
						StartInfo =
						{
							FileName = Path.Combine("C:\\Program Files\\Common Files\\Microsoft Shared\\ink", "tabtip.exe")
						}
					};

					proc.Start();
				}
				catch(Exception)
				{
					// Problems finding the file...
				}
			}

			try
			{
				// The object is cast to ITipInvocation, toggled against the desktop window and
				// then released; errors here are ignored.
				var tipInvocation = new UIHostNoLaunch();
				((ITipInvocation)(object)tipInvocation).Toggle(GetDesktopWindow());
				Marshal.ReleaseComObject(tipInvocation);
			}
			catch(Exception)
			{
			}
		}

		#endregion
	}
}
