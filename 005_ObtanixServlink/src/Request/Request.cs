using System;
using Obtanix.DataAccess;
using Obtanix.Utility;

namespace Obtanix.Servlink.Request
{
    /// <summary>
    /// One Servlink request and its reply. On the wire a request is its service id and its
    /// arguments; a reply is a result code (0 for success) followed, on success, by the result.
    /// Numbers are big-endian. The callback runs when the reply is read, unless the request was
    /// aborted.
    /// </summary>
    public abstract class Request : IMessageExchange
    {
        public const byte Success = 0;

        readonly byte _serviceId;
        readonly Action<Request> _finished;

        protected Request(byte serviceId, Action<Request> finished)
        {
            _serviceId = serviceId;
            _finished = finished;
        }

        public bool Aborted { get; private set; }

        public bool IsFinished { get; private set; }

        public virtual bool IsLarge
        {
            get { return false; }
        }

        /// <summary>The device's result code; 0 is success.</summary>
        public int ResultCode { get; private set; }

        public bool DidSucceed
        {
            get { return IsFinished && ResultCode == Success; }
        }

        public void Abort()
        {
            Aborted = true;
        }

        public void WriteRequestTo(DataStream stream)
        {
            stream.WriteUInt8(_serviceId);
            WriteArguments(stream);
        }

        public void ReadReplyFrom(DataStream stream)
        {
            ResultCode = stream.ReadUInt8();
            if (ResultCode == Success)
                ReadResult(stream);
            IsFinished = true;
            if (!Aborted && _finished != null)
                _finished(this);
        }

        protected abstract void WriteArguments(DataStream stream);

        protected virtual void ReadResult(DataStream stream)
        {
        }

        public override string ToString()
        {
            return GetType().Name;
        }
    }
}
