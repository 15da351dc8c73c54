/*
 * Presents a knock configuration data-interface model under a fixed display name. The same model
 * goes to the base view model and into the typed Model property. Bindings on Model are notified
 * when the constructor assigns it.
 */
namespace BelvoRo.Core.ViewModels
{
    public sealed class LECMAuxKnockConfigurationDataInterfaceViewModel : LECMDataInterfaceViewModel
    {
        private Models.LECMAuxKnockConfigurationDataInterfaceModel mDataInterface;

        public override string Name
        {
            get
            {
                return "Knock Configuration Data Interface";
            }
        }

        public Models.LECMAuxKnockConfigurationDataInterfaceModel Model
        {
            get
            {
                return mDataInterface;
            }
            private set
            {
                mDataInterface = value;
                // Only the constructor calls this setter, so the notification fires once per
                // instance.
                UpdateProperty("Model");
            }
        }


        public LECMAuxKnockConfigurationDataInterfaceViewModel(Models.LECMAuxKnockConfigurationDataInterfaceModel model)
            : base(model)
        {
            Model = model;

        }

    }   
}
