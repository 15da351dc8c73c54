// Stands in for the Obtanix SDK (Obtanix.DataAccess): one request to a device and its reply, as a connection carries it.
using Obtanix.Utility;

namespace Obtanix.DataAccess
{
    public interface IMessageExchange
    {
        bool Aborted { get; }

        bool IsFinished { get; }

        /// <summary>A large exchange is given a longer time to be answered.</summary>
        bool IsLarge { get; }

        void Abort();

        void WriteRequestTo(DataStream stream);

        void ReadReplyFrom(DataStream stream);
    }
}
