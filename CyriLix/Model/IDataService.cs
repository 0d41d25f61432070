/*
 * Loads dynamic controls and per-user UI settings through callbacks that take either a result or
 * an Exception.
 */
using System;
namespace CyriLix.Model
{
    public interface IDataService
    {
        void GetDynamicControls(Action<DynamicControls, Exception> callback, string softwareEdition);
        void GetUiSetup(Action<IxnoNo.UserSettings, Exception> callback, int userId);
    }
}
