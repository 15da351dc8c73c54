// Stands in for the Obtanix SDK (Obtanix.DataAccess.Serialization): the context a document is read in: its file version, values parked until the whole document is read, and the finished event.
using System;
using System.Collections.Generic;

namespace Obtanix.DataAccess.Serialization
{
    public class DocumentSerializationContext
    {
        readonly Dictionary<Tuple<object, string>, object> _temporaries = new Dictionary<Tuple<object, string>, object>();

        public DocumentSerializationContext(int version)
        {
            Version = version;
        }

        /// <summary>The version of the file being read.</summary>
        public int Version { get; }

        public event Action<DocumentSerializationContext> DeserializationFinished;

        public void StoreTemporary(object value, object key, string name)
        {
            _temporaries[Tuple.Create(key, name)] = value;
        }

        /// <summary>The value stored under the key and name, or null.</summary>
        public object RetrieveTemporary(object key, string name)
        {
            object value;
            return _temporaries.TryGetValue(Tuple.Create(key, name), out value) ? value : null;
        }

        /// <summary>
        /// Called by the document reader once every object is read; raises DeserializationFinished.
        /// </summary>
        public void SignalDeserializationFinished()
        {
            DeserializationFinished?.Invoke(this);
        }
    }
}
