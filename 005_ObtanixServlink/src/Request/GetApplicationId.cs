using System;
using Obtanix.DataAccess;
using Obtanix.Utility;

namespace Obtanix.Servlink.Request
{
    /// <summary>
    /// Asks for the identifier of the device's application (a string), which a serial line gives no
    /// connect packet for.
    /// </summary>
    public class GetApplicationId : Request
    {
        public GetApplicationId(Action<Request> finished) : base(ServiceId.GetApplicationId, finished)
        {
        }

        public ApplicationIdentifier ApplicationId { get; private set; }

        protected override void WriteArguments(DataStream stream)
        {
        }

        protected override void ReadResult(DataStream stream)
        {
            ApplicationId = new ApplicationIdentifier(stream.ReadString());
        }
    }
}
