/*
 * Abstract base for a named data item tied to an XCP variable, with matrix dimensions and a
 * validity flag, that reports every property assignment through PropertyChanged. Subclasses own
 * the value: they supply Value, ResetValue and UpdateValue, and DataType is read from whatever
 * Value currently holds.
 */
namespace BelvoRo.Core.Models {
    using System;
    using System.ComponentModel;
    using BelvoRo.Core.Enumerations;
    using BelvoRo.Core.Interfaces;
    using MotoSim.Protocols.Xcp;
    using MotoSim.Protocols.Xcp.Interfaces;

    public abstract class DataItemModel : IDataItem, INotifyPropertyChanged {
        string mName;
        DataItemValueUpdateType mUpdateType;
        MatrixDim mMatrixDim;
        IXCPVariable mVariable;
        bool mIsDataValid;

        public abstract IConvertible Value { get; protected set; }

        public abstract void ResetValue();
        public abstract void UpdateValue(IConvertible value);

        public string Name {
            get { return mName; }
            private set {
                mName = value;
                UpdateProperty("Name");
            }
        }

        public DataItemValueUpdateType UpdateType {
            get { return mUpdateType; }
            private set {
                mUpdateType = value;
                UpdateProperty("UpdateType");
            }
        }

        /// <summary>
        /// Throws NullReferenceException if a subclass leaves Value null.
        /// </summary>
        public TypeCode DataType { get { return Value.GetTypeCode(); } }

        public MatrixDim Dimensions {
            get { return mMatrixDim; }
            protected set {
                mMatrixDim = value;
                UpdateProperty("Dimensions");
            }
        }

        public IXCPVariable Variable {
            get { return mVariable; }
            private set {
                mVariable = value;
                UpdateProperty("Variable");
            }
        }

        public bool IsDataValid {
            get { return mIsDataValid; }
            protected set {
                mIsDataValid = value;
                UpdateProperty("IsDataValid");
            }
        }

        /// <summary>
        /// The setters raise PropertyChanged here, but no handler can be attached yet during
        /// construction. ResetValue is a virtual call made from this base constructor, so a
        /// subclass's override runs before that subclass's own constructor body and field
        /// initialisers in its body.
        /// </summary>
        public DataItemModel(string name, DataItemValueUpdateType updateType, IXCPVariable variable, MatrixDim dimensions) {
            Name = name;
            UpdateType = updateType;
            Variable = variable;
            Dimensions = dimensions;
            ResetValue();
        }

        /// <summary>
        /// Event fires when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event on every assignment, even when the new value equals the old one.
        /// </summary>
        protected void UpdateProperty(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
