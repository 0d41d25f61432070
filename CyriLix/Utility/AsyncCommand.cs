using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CyriLix.Interfaces;

namespace CyriLix.Utility
{
	/// <summary>
	/// Asynchrones Kommando: solange die Arbeit läuft, kann es nicht erneut ausgeführt werden (kein doppelter Klick).
	/// </summary>
	public class AsyncCommand : IAsyncCommand
	{
		private readonly Func<Task> _execute;
		private readonly Func<bool> _canExecute;
		private bool _isExecuting;

		public AsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
		{
			_execute = execute;
			_canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged
		{
			add => CommandManager.RequerySuggested += value;
			remove => CommandManager.RequerySuggested -= value;
		}

		public bool CanExecute(object parameter) => !_isExecuting && (_canExecute == null || _canExecute());

		public async Task ExecuteAsync()
		{
			if (!CanExecute(null))
			{
				return;
			}
			try
			{
				_isExecuting = true;
				CommandManager.InvalidateRequerySuggested();
				await _execute();
			}
			finally
			{
				_isExecuting = false;
				CommandManager.InvalidateRequerySuggested();
			}
		}

		public async void Execute(object parameter) => await ExecuteAsync();
	}

	public class AsyncCommand<T> : IAsyncCommand<T>
	{
		private readonly Func<T, Task> _execute;
		private readonly Func<T, bool> _canExecute;
		private bool _isExecuting;

		public AsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
		{
			_execute = execute;
			_canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged
		{
			add => CommandManager.RequerySuggested += value;
			remove => CommandManager.RequerySuggested -= value;
		}

		public bool CanExecute(object parameter) => !_isExecuting && (_canExecute == null || _canExecute((T)parameter));

		public async Task ExecuteAsync(T parameter)
		{
			if (!CanExecute(parameter))
			{
				return;
			}
			try
			{
				_isExecuting = true;
				CommandManager.InvalidateRequerySuggested();
				await _execute(parameter);
			}
			finally
			{
				_isExecuting = false;
				CommandManager.InvalidateRequerySuggested();
			}
		}

		public async void Execute(object parameter) => await ExecuteAsync((T)parameter);
	}
}
