/*
 * Finds open WPF windows by their Name and closes them, gives them a true dialog result, or
 * returns the first match. Each scan stops once only one window is open.
 */
using System.Windows;

namespace Fenviza.Utilities;

   class AppWindowUtility
    {
        /// <summary>
        /// Closes every window whose Name matches, but never the last open window. The loop
        /// condition ends the scan as soon as one window is left.
        /// </summary>
        public static void CloseWindowByName(string windowName)
        {
            for (var i = 0; i < Application.Current.Windows.Count && Application.Current.Windows.Count != 1; i++)
            {
                if (Application.Current.Windows[i]?.Name != windowName) continue;
                Application.Current.Windows[i]?.Close();
                // Closing a window changes the Windows collection, so the index is reset and the
                // scan starts again from 0 on the next pass.
                i = -1;
            }
        }

        public static void SetDialogTrue(string windowName)
        {
            for (var i = 0; i < Application.Current.Windows.Count && Application.Current.Windows.Count != 1; i++)
            {
                if (Application.Current.Windows[i]?.Name != windowName) continue;
                // Setting DialogResult closes a window shown with ShowDialog. On a window that was
                // not opened as a dialog, WPF throws InvalidOperationException.
                Application.Current.Windows[i].DialogResult = true;
                i = -1;
            }
        }

        /// <summary>
        /// Returns the first window with a matching Name, or null. It also returns null whenever
        /// only one window is open, even if that window matches.
        /// </summary>
        public static object GetWindowByName(string windowName)
        {
            for (var i = 0; i < Application.Current.Windows.Count && Application.Current.Windows.Count != 1; i++)
            {
                if (Application.Current.Windows[i]?.Name == windowName)
                {
                    return Application.Current.Windows[i];
                }
            }

            return null;
        }
    }
