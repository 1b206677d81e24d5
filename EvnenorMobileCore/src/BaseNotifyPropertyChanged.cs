using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Evnenor.MobileCore
{
    /// <summary>
    /// Raises PropertyChanged for properties set through SetPropertyChanged.
    /// </summary>
    public class BaseNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assigns the field and raises PropertyChanged when the value differs; returns whether it did.
        /// </summary>
        protected bool SetPropertyChanged<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            SetPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Raises PropertyChanged for a property, e.g. a computed one.
        /// </summary>
        protected void SetPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
