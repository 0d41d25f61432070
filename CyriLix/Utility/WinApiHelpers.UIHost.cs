using System.Runtime.InteropServices;

namespace CyriLix.Utility
{
	public static partial class WinApiHelpers
	{
		/// <summary>
		/// COM-Klasse der Bildschirmtastatur (TabTip), die ITipInvocation.Toggle anbietet.
		/// </summary>
		[ComImport]
		[Guid("4ce576fa-83dc-4f88-951c-9d0782b4e376")]
		private class UIHostNoLaunch
		{
		}
	}
}
