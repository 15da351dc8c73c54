/*
 * Holds a list of the data interfaces of one auxiliary CAN connection, taken once in the
 * constructor through the connection's GetAllDataInterfaces. The class never changes that
 * collection afterwards, so the list stays as it was at construction. Because UpdateProperty is
 * public, other code can raise change notifications for it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BelvoRo.Core.ViewModels
{
    public sealed class LECMAuxDataInterfaceListViewModel : INotifyPropertyChanged
    {
        #region Private Variables
        private LECMAuxCANConnectionViewModel mConnection;
        private ObservableCollection<LECMDataInterfaceViewModel> mDataInterfaces;
        #endregion Private Variables

        #region Accessors
        public IEnumerable<LECMDataInterfaceViewModel> DataInterfaces
        {
            get
            {
                return (mDataInterfaces);
            }
        }
        #endregion Accessors

        #region Constructors
        public LECMAuxDataInterfaceListViewModel(LECMAuxCANConnectionViewModel connection)
        {
            mConnection = connection;
            // The ObservableCollection constructor copies the enumerable's items at this moment;
            // later results from GetAllDataInterfaces are not reflected.
            mDataInterfaces = new ObservableCollection<LECMDataInterfaceViewModel>(connection.GetAllDataInterfaces());
        }
        #endregion Constructors

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with this list as the sender; when no handler is attached the
        /// call does nothing.
        /// </summary>
        public void UpdateProperty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged
    }
}
