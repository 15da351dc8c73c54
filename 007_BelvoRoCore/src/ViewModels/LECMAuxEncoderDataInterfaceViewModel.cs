/*
 * Presents an encoder data-interface model in the view layer under a fixed display name. The
 * constructor hands the model to the base view model and also keeps it through the private Model
 * setter.
 */
namespace BelvoRo.Core.ViewModels
{
    public sealed class LECMAuxEncoderDataInterfaceViewModel : LECMDataInterfaceViewModel
    {
        private Models.LECMAuxEncoderDataInterfaceModel mDataInterface;

        public override string Name
        {
            get
            {
                return "Encoder Data Interface";
            }
        }

        public Models.LECMAuxEncoderDataInterfaceModel Model
        {
            get
            {
                return mDataInterface;
            }
            private set
            {
                mDataInterface = value;
                // Raises a change notification so bindings on Model refresh after it is assigned.
                UpdateProperty("Model");
            }
        }


        public LECMAuxEncoderDataInterfaceViewModel(Models.LECMAuxEncoderDataInterfaceModel model)
            : base(model)
        {
            Model = model;

        }

    }

}
