// Stands in for the Obtanix SDK (Obtanix.Xcp.Operation): one XCP exchange with the device, which reports to its
// callback when it has finished.
using System;

namespace Obtanix.Xcp.Operation
{
    public abstract class XcpOperation
    {
        private readonly Action<XcpOperation> mFinished;

        protected XcpOperation(Action<XcpOperation> finished)
        {
            mFinished = finished;
        }

        public bool DidSucceed { get; private set; }

        internal void Execute(Connection connection)
        {
            DidSucceed = Run(connection);
            mFinished?.Invoke(this);
        }

        /// <summary>Carries out the exchange; false when the device refused it.</summary>
        internal abstract bool Run(Connection connection);
    }
}
