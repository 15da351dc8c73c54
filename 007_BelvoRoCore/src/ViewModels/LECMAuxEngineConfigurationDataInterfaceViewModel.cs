/*
 * Presents an engine configuration model to the view layer under a fixed display name. The
 * constructor passes the model to the base class and also stores it in Model, which reports the
 * change under the "Model" property name.
 */
using System.Collections.Generic;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public sealed class LECMAuxEngineConfigurationDataInterfaceViewModel : LECMDataInterfaceViewModel
    {
        private LECMAuxEngineConfigurationDataInterfaceModel mDataInterface;

        public override string Name
        {
            get { return "Engine Configuration Data Interface"; }
        }

        public LECMAuxEngineConfigurationDataInterfaceModel Model
        {
            get { return mDataInterface; }
            private set
            {
                mDataInterface = value;
                UpdateProperty("Model");
            }
        }

        /// <summary>
        /// The supported cylinders come straight from the model, with no check of IsInitialized or
        /// IsDataValid, unlike the guarded getters in the other view models.
        /// </summary>
        public IEnumerable<CylinderViewModel> SupportedCylinders
        {
            get { return mDataInterface.SupportedCylinders; }
        }

        public LECMAuxEngineConfigurationDataInterfaceViewModel(LECMAuxEngineConfigurationDataInterfaceModel model) : base(model)
        {
            Model = model;
        }
    }
}
