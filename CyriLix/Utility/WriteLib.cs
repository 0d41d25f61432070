/*
 * Appends one line to verify.lib in a fixed subfolder of the shared Documents folder and reports
 * success as a bool.
 */
using System;
using System.IO;

namespace CyriLix.Utility
{
	internal static class WriteLib
	{
		#region Public Methods

		public static bool Write_Append(string sAppend)
		{
			try
			{
				// AppendText creates the file but not the folder, so a missing folder throws and
				// yields false.
				using(var sw = File.AppendText( Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments)+Path.DirectorySeparatorChar+"BlitzKasse"+Path.DirectorySeparatorChar+"verify.lib"))
				{
					sw.WriteLine(sAppend);
				}
				return true;

			}
			catch(Exception)
			{
				return false;
			}
		}

		#endregion
	}
}
