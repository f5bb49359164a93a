using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Common.ViewModels
{
    /// <summary>
    /// Base of the view models: property change notification and disposal. Uses no WPF type.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Dispose()
        {
            PropertyChanged = null;
        }
    }
}
