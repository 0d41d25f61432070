using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CyriLix.Interfaces;

namespace CyriLix.Services
{
	/// <summary>
	/// Navigiert den Frame "MainWindowFrame" des Hauptfensters zu der Seite, die unter dem Schlüssel eingetragen ist,
	/// und merkt sich den Weg für GoBack.
	/// </summary>
	public class FrameNavigationService : IFrameNavigationService
	{
		private readonly Dictionary<string, Uri> _pagesByKey = new Dictionary<string, Uri>();
		private readonly List<string> _history = new List<string>();

		public string CurrentPageKey { get; private set; }

		public void Configure(string key, Uri pageUri)
		{
			_pagesByKey[key] = pageUri;
		}

		public void NavigateTo(string pageKey)
		{
			Show(pageKey);
			_history.Add(pageKey);
		}

		public void GoBack()
		{
			if (_history.Count < 2)
			{
				return;
			}
			_history.RemoveAt(_history.Count - 1);
			Show(_history[_history.Count - 1]);
		}

		private void Show(string pageKey)
		{
			if (!_pagesByKey.TryGetValue(pageKey, out var pageUri))
			{
				throw new ArgumentException("Keine Seite mit diesem Schlüssel: " + pageKey, nameof(pageKey));
			}
			CurrentPageKey = pageKey;
			var frame = FindFrame();
			if (frame != null)
			{
				frame.Source = pageUri;
			}
			else
			{
				// das Hauptfenster wird noch aufgebaut (sein View-Model navigiert schon im Konstruktor): danach zeigen
				Application.Current?.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
				{
					if (CurrentPageKey == pageKey)
					{
						var loadedFrame = FindFrame();
						if (loadedFrame != null)
						{
							loadedFrame.Source = pageUri;
						}
					}
				}));
			}
		}

		private static Frame FindFrame()
		{
			return Application.Current?.Windows.OfType<Window>()
				.Select(window => window.FindName("MainWindowFrame"))
				.OfType<Frame>()
				.FirstOrDefault();
		}
	}
}
