using System.ComponentModel;
using BelvoRo.Core.Interfaces;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Holds no state and no connection members; only change notification is present. The empty
    /// constructor creates nothing.
    /// </summary>
    public sealed class LECMMainTcpIpConnection : ILECMConnection, INotifyPropertyChanged
    {
        #region Constructor(s)

        /// <summary>
        /// Creates a new instance of a <see cref="LECMMainTcpIpConnection"/>.
        /// </summary>
        public LECMMainTcpIpConnection()
        {
        }

        #endregion Constructor(s)

        #region Event(s)

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Event(s)

        #region Private Method(s)

        /// <summary>
        /// Raises a property changed event.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        private void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Private Method(s)
    }
}
