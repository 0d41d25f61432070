/*
 * Holds one process-wide long Stamp that any code can read or set.
 */
namespace CyriLix.Utility
{
	public static class Verify
	{
		#region Properties

		public static long Stamp { get; set; }

		#endregion
	}
}
