/*
 * Steps through an integer sequence one element per Next call, for a ribbon display. Current is
 * the element at a wrapping index into the Sequencer's sequence. The sequence starts as 1 through
 * 12, and setting SequenceString replaces it and resets the index to 0. IsEnabled is a plain
 * bindable flag that Next does not consult.
 */
using System;
using System.ComponentModel;
using System.Linq;
using BelvoRo.Core.Models;

namespace BelvoRo.Core.ViewModels
{
    public sealed class SequencerRibbonViewModel : INotifyPropertyChanged
    {
        bool                    mIsEnabled  = false;

        Sequencer               mSequencer  = null;

        Int32                   mIndex      = 0;

        public bool IsEnabled
        {
            get
            {
                return mIsEnabled;
            }
            set
            {
                mIsEnabled = value;
                UpdateProperty("IsEnabled");
            }
        }

        public String SequenceString
        {
            get
            {
                return mSequencer.SequenceString;
            }
            set
            {
                mSequencer.SetSequence(value);
                UpdateProperty("SequenceString");

                // current value goes out of whack, so just start at index 0
                mIndex = 0;
            }
        }

        public Int32 Current
        {
            get
            {
                // ElementAtOrDefault returns 0 when the sequence is empty or the index is out of
                // range, instead of throwing.
                return mSequencer.Sequence.ElementAtOrDefault(mIndex);
            }
        }
        
        public SequencerRibbonViewModel()
        {
            mSequencer = new Sequencer(new Int32[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 });
            mIndex = 0;
        }

        public void Next()
        {
            // Guards against a modulo by zero when the sequence is empty. The index then stays put
            // and Current reads 0.
            if (mSequencer.Sequence.Count() > 0)
            {
                // Wraps to the start. With 12 elements, index 11 becomes (11 + 1) % 12 = 0.
                mIndex = (mIndex + 1) % mSequencer.Sequence.Count();
            }

            // Raised on every call, even when the sequence is empty and nothing moved.
            UpdateProperty("Current");
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void UpdateProperty(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion // INotifyPropertyChanged Members
    }
}
