using System.Threading.Tasks;
using System.Windows.Input;

namespace CyriLix.Interfaces
{
    /// <summary>
    /// Ein bindbares Kommando, dessen Arbeit asynchron läuft.
    /// </summary>
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync();
    }

    public interface IAsyncCommand<in T> : ICommand
    {
        Task ExecuteAsync(T parameter);
    }
}
