// Stand-in für MVVM Light 5 (GalaSoft.MvvmLight.Threading.DispatcherHelper).
using System;
using System.Windows.Threading;

namespace GalaSoft.MvvmLight.Threading
{
    public static class DispatcherHelper
    {
        public static Dispatcher UIDispatcher { get; private set; }

        /// <summary>Merkt sich den Dispatcher des aufrufenden (UI-)Threads.</summary>
        public static void Initialize()
        {
            if (UIDispatcher == null)
            {
                UIDispatcher = Dispatcher.CurrentDispatcher;
            }
        }

        /// <summary>Führt die Aktion auf dem UI-Thread aus: sofort, wenn der Aufrufer schon dort ist, sonst über den Dispatcher.</summary>
        public static void CheckBeginInvokeOnUI(Action action)
        {
            if (action == null)
            {
                return;
            }
            if (UIDispatcher == null)
            {
                throw new InvalidOperationException("DispatcherHelper.Initialize() wurde nicht aufgerufen.");
            }
            if (UIDispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                UIDispatcher.BeginInvoke(action);
            }
        }
    }
}
