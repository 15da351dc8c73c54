/*
 * Holds a fixed-size set of pressure traces created up front and then reached by index. Clear
 * empties each trace's data but keeps the trace objects, so references handed out through the
 * indexer stay usable.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace BelvoRo.Core.Models
{
    public sealed class CombustionPressureHistoricalModel : INotifyPropertyChanged
    {
        List<PressureTraceModel> mPressureTraces;

        public PressureTraceModel this[int index]
        {
            get
            {
                return mPressureTraces[index];
            }
        }

        public CombustionPressureHistoricalModel(int capacity)
        {
            // Every trace is built with 420 as its length, so indexes 0 to capacity-1 are valid
            // right after construction.
            mPressureTraces = new List<PressureTraceModel>(capacity);

            for (int i = 0; i < capacity; i++)
            {
                mPressureTraces.Add(new PressureTraceModel(420));
            }
        }

        public void Clear()
        {
            foreach (PressureTraceModel pressureTrace in mPressureTraces)
            {
                pressureTrace.Clear();
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        void UpdateProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
