using System;
using System.Threading.Tasks;

namespace CyriLix.Utility
{
	public static class AsyncHelpers
	{
		/// <summary>
		/// Führt eine asynchrone Arbeit synchron aus; auf einem Pool-Thread, damit der UI-Thread nicht auf sich selbst wartet.
		/// </summary>
		public static void RunSync(Func<Task> work)
		{
			Task.Run(work).GetAwaiter().GetResult();
		}

		public static T RunSync<T>(Func<Task<T>> work)
		{
			return Task.Run(work).GetAwaiter().GetResult();
		}
	}
}
