namespace BelvoRo.Core.ViewModels
{
    using BelvoRo.Core.Models;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Provides view model for managing upload of LECMAux Knock data.
    /// </summary>
    public sealed class LECMAuxKnockDataInterfaceViewModel
        : LECMDataInterfaceViewModel
    {
        /// <summary>
        /// Provides the interface for engine configuration data (cylinders, etc.)
        /// </summary>
        private LECMAuxEngineConfigurationDataInterfaceModel mEngineConfigurationInterface;

        /// <summary>
        /// The <see cref="LECMAuxKnockDataInterfaceModel"/> that provides ECM knock data.
        /// </summary>
        private LECMAuxKnockDataInterfaceModel mDataInterface;

        /// <summary>
        /// The set of available knock windows.
        /// </summary>
        private ObservableCollection<KnockWindowViewModel> mKnockWindows;

        /// <summary>
        /// Gets the name of the data interface view model.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Knock Data Interface";
            }
        }

        /// <summary>
        /// Gets the collection of available knock windows.
        /// </summary>
        public IEnumerable<KnockWindowViewModel> KnockWindows
        {
            get
            {
                return mKnockWindows;
            }
        }
        
        /// <summary>
        /// Gets the <see cref="LECMAuxKnockDataInterfaceModel"/> that provides ECM knock data.
        /// </summary>
        public LECMAuxKnockDataInterfaceModel Model
        {
            get
            {
                return mDataInterface;
            }

            private set
            {
                mDataInterface = value;
                UpdateProperty("Model");
            }
        }
        
        /// <summary>
        /// Initializes a new instance of the LECMAuxKnockDataInterfaceViewModel class.
        /// </summary>
        /// <param name="model">The LECMAuxKnockDataInterfaceModel associated with this view model.</param>
        /// <param name="engineConfigurationModel">The LECMAuxEngineConfigurationDataInterfaceModel associated with this view model.</param>
        public LECMAuxKnockDataInterfaceViewModel(
            LECMAuxKnockDataInterfaceModel model,
            LECMAuxEngineConfigurationDataInterfaceModel engineConfigurationModel)
            : base(model)
        {
            Model = model;
            
            mEngineConfigurationInterface = engineConfigurationModel;
            // The knock window list is rebuilt each time the supported cylinders change. Until the
            // first change it holds only the none entry.
            mEngineConfigurationInterface.SupportedCylindersChanged += OnEngineConfigurationInterfaceSupportedCylindersChanged;
            
            // Index 0 always holds the none window, and the cylinder windows follow it.
            mKnockWindows = new ObservableCollection<KnockWindowViewModel>();
            // This entry is never removed, so the list is never empty.
            mKnockWindows.Add(new KnockWindowViewModel(new NoneKnockWindowModel()));
        }
        
        /// <summary>
        /// Updates the knock window collection whenever the supported cylinders interface changes.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnEngineConfigurationInterfaceSupportedCylindersChanged(object sender, System.EventArgs e)
        {
            // Removes every window after the first, working from the end, so the none entry stays
            // at index 0.
            while (mKnockWindows.Count > 1)
            {
                mKnockWindows.Remove(mKnockWindows.Last());
            }
            
            // An invalid cylinder count yields no cylinder windows, leaving only the none entry.
            var totalCylinders = mEngineConfigurationInterface.NumberOfCylinders.IsDataValid ? mEngineConfigurationInterface.NumberOfCylinders.Value.ToInt32(null) : 0;
            for (int i = 0; i < totalCylinders; ++i)
            {
                // Cylinder windows are numbered from 1, in order, one per configured cylinder.
                mKnockWindows.Add(new KnockWindowViewModel(new CylinderKnockWindowModel(i + 1)));
            }
            
            UpdateProperty("KnockWindows");
        }
    }
}
