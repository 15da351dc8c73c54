using System.ComponentModel;

namespace Obtanix.ToolKit.Tool
{
    public abstract class ToolControlViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Where a control shows its identifier relative to its value.
        /// </summary>
        public enum IdentifierPosition
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void SignalPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
