/*
 * Holds a list of the data interfaces of one main CAN connection, built once in the constructor
 * from whatever the connection's GetAllDataInterfaces returns. The class never adds to or removes
 * from that collection afterwards. Because UpdateProperty is public, code outside the class can
 * raise change notifications on its behalf.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BelvoRo.Core.ViewModels
{
    public sealed class LECMMainDataInterfaceListViewModel : INotifyPropertyChanged
    {
        #region Private Variables
        private LECMMainCANConnectionViewModel mConnection;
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
        public LECMMainDataInterfaceListViewModel(LECMMainCANConnectionViewModel connection)
        {
            mConnection = connection;
            // The ObservableCollection constructor copies the returned items at this moment, so
            // the list does not track later changes on the connection.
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
