// Stand-in für MVVM Light 5 (GalaSoft.MvvmLight): ObservableObject und ViewModelBase, aus den Aufrufern in CyriLix geschrieben.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Messaging;

namespace GalaSoft.MvvmLight
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public abstract class ViewModelBase : ObservableObject
    {
        private IMessenger _messengerInstance;

        /// <summary>Der Messenger dieses View-Models (ohne eigenen: Messenger.Default).</summary>
        protected IMessenger MessengerInstance
        {
            get => _messengerInstance ?? Messenger.Default;
            set => _messengerInstance = value;
        }

        /// <summary>Meldet die Änderung; mit broadcast geht zusätzlich eine PropertyChangedMessage an alle Empfänger.</summary>
        public virtual void RaisePropertyChanged<T>(string propertyName, T oldValue, T newValue, bool broadcast)
        {
            RaisePropertyChanged(propertyName);
            if (broadcast)
            {
                MessengerInstance.Send(new PropertyChangedMessage<T>(this, oldValue, newValue, propertyName));
            }
        }
    }
}
