/*
 * Presents a knock reference data-interface model and builds the list of knock windows that can be
 * chosen for it. The constructor stores the model, then fills the window list once. Nothing here
 * changes the list afterwards, and it is exposed as an IEnumerable.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelvoRo.Core.ViewModels
{
    public sealed class LECMAuxKnockReferenceDataInterfaceViewModel : LECMDataInterfaceViewModel
    {
        private Models.LECMAuxKnockReferenceDataInterfaceModel mDataInterface;
        private ObservableCollection<KnockWindowViewModel> mKnockWindows;
        
        public override string Name
        {
            get
            {
                return "Knock Reference Data Interface";
            }
        }

        public IEnumerable<KnockWindowViewModel> KnockWindows
        {
            get
            {
                return mKnockWindows;
            }
        }

        public Models.LECMAuxKnockReferenceDataInterfaceModel Model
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


        public LECMAuxKnockReferenceDataInterfaceViewModel(Models.LECMAuxKnockReferenceDataInterfaceModel model)
            : base(model)
        {
            Model = model;

            mKnockWindows = new ObservableCollection<KnockWindowViewModel>();

            // The none window always comes first, so the list holds 21 entries. Index 0 is the
            // none window, and index i, for i from 1 to 20, wraps reference window i.
            mKnockWindows.Add(new KnockWindowViewModel(new Models.NoneKnockWindowModel()));
            for (int i = 1; i <= 20; i++)
            {
                mKnockWindows.Add(new KnockWindowViewModel(new Models.ReferenceKnockWindowModel(i)));
                
            }
            
            // Notifies bindings that KnockWindows now returns the filled collection.
            UpdateProperty("KnockWindows");

        }

    }

}
