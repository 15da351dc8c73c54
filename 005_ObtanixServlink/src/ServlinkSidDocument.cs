/*
 * Reads a device's symbol table over a connected session, without blocking, and serves it as a
 * parameter document. The static factory checks the connection and constructs an instance. The
 * constructor sends a size request, and its reply callback starts a chain of table requests. Each
 * table reply stores its descriptors and sends the next request from where the last one ended,
 * until the number of entries read reaches the reported size. Success or failure is reported
 * through the finished or error delegate, and the progress delegate may cancel after each step.
 * Only parameter descriptors are filled; the other members return empty tables, null, fixed flags
 * or throw.
 */
namespace Obtanix.Servlink
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Obtanix.DataAccess;
    using Obtanix.Servlink.Request;
    using Obtanix.Sid;
    using Obtanix.Sid.Descriptors;

    public class ServlinkSidDocument : ISidDocument
    {
        public delegate void ReadSymbolTableFinished(ISidDocument sidDocument, List<string> warnings);

        public delegate void ReadSymbolTableError(string errorMsg);

        private ISession _session;
        private ProgressDelegate _progressDelegate;

        private ReadSymbolTableFinished _finishedDelegate;
        private ReadSymbolTableError _errorDelegate;

        private GetSymbolTableSize _getSymbolTableSizeRequest;
        private GetSymbolTable _getSymbolTableRequest;

        /// <summary>
        /// Keyed by descriptor name; the first descriptor read for a name is kept here and any
        /// later one goes to the duplicate list.
        /// </summary>
        private IDictionary _parameterDescriptors = new Hashtable();
        /// <summary>
        /// Duplicates still count towards progress and towards the reported table size, and each
        /// becomes a warning when the read finishes.
        /// </summary>
        private List<ParameterDescriptor> _duplicateParameterDescriptors = new List<ParameterDescriptor>();
        /// <summary>
        /// One shared empty table returned by every descriptor collection except the parameter
        /// descriptors.
        /// </summary>
        private Hashtable _emptyHashTable = new Hashtable();
        /// <summary>
        /// Entry count reported by the device; it is both the progress total and the stop condition
        /// for table requests.
        /// </summary>
        private uint _symbolTableSize;
        private readonly ApplicationIdentifier _appId;

        /// <summary>
        /// Sending the size request here means the read starts as soon as the instance exists. The
        /// factory keeps no reference, so the caller first gets the instance as the argument of the
        /// finished delegate.
        /// </summary>
        private ServlinkSidDocument(ISession session, ProgressDelegate progressDelegate, ReadSymbolTableFinished finishedDelegate, ReadSymbolTableError errorDelegate)
        {
            _session = session;
            _progressDelegate = progressDelegate;
            _finishedDelegate = finishedDelegate;
            _errorDelegate = errorDelegate;
            _appId = _session.ApplicationId;

            _getSymbolTableSizeRequest = new GetSymbolTableSize(OnGetSymbolTableSizeReply);
            _session.Connection.Send(_getSymbolTableSizeRequest);
        }

        /// <summary>
        /// Aborts whichever request is still pending and drops the finished and progress delegates
        /// and the session.
        /// </summary>
        public void Dispose()
        {
            if (_getSymbolTableSizeRequest != null)
            {
                _getSymbolTableSizeRequest.Abort();
                _getSymbolTableSizeRequest = null;
            }

            if (_getSymbolTableRequest != null)
            {
                _getSymbolTableRequest.Abort();
                _getSymbolTableRequest = null;
            }

            _finishedDelegate = null;
            _progressDelegate = null;
            _session = null;
        }

        /// <summary>
        /// Throws ArgumentException if the session is not connected; otherwise it returns at once
        /// and results arrive only through the delegates.
        /// </summary>
        public static void CreateSidFromSymbolTable(ISession session, ProgressDelegate processDelegate, ReadSymbolTableFinished finishedDelegate, ReadSymbolTableError errorDelegate)
        {
            if (session.IsConnected == false)
            {
                throw new ArgumentException("Session not connected.");
            }

            // Constructor sends request to get symbol table, when reply to is received it calls FinishedDelegate
            // This delegate then assembles a container object from the responses.
            new ServlinkSidDocument(session, processDelegate, finishedDelegate, errorDelegate);
        }

        public IDictionary BitVectorEventDescriptors
        {
            get { return _emptyHashTable; }
        }

        public IDictionary EnumerationDescriptors
        {
            get { return _emptyHashTable; }
        }

        public IDictionary EventStatusDescriptors
        {
            get { return _emptyHashTable; }
        }

        public NonVolatileProtocolType NonVolatileProtocol
        {
            get { return NonVolatileProtocolType.Servlink; }
        }

        public XcpApplicationProtocolConfiguration XcpApplicationProtocolConfiguration
        {
            get { return null; }
        }

        public IDictionary LookupTableDescriptors
        {
            get { return _emptyHashTable; }
        }

        public ApplicationIdentifier Identifier
        {
            get
            {
                return _appId;
            }
        }

        public IDictionary FunctionDescriptors
        {
            get { return _emptyHashTable; }
        }

        public string ApplicationDescription
        {
            get { return _appId.ToString(); }
        }

        public string Specification
        {
            get { return _appId.ToString(); }
        }

        public IDictionary ParameterDescriptors
        {
            get { return _parameterDescriptors; }
        }

        public IEnumerable<IParameterDescriptor> Settings
        {
            get
            {
                // Union also drops items that compare equal, so a descriptor found in more than
                // one collection appears once.
                return
                    StructureParameterDescriptors.Values.Where(strucDesc => strucDesc.IsSetting).Cast<IParameterDescriptor>().Union(
                      ParameterDescriptors.Values.Cast<ParameterDescriptor>().Where(paramDesc => paramDesc.IsSetting).Cast<IParameterDescriptor>().Union(
                        ArrayDescriptors.Values.Cast<ParameterDescriptor>().Where(arrayDesc => arrayDesc.IsSetting).Cast<IParameterDescriptor>().Union(
                          LookupTableDescriptors.Values.Cast<LookupTableDescriptor>().Where(lookupDesc => lookupDesc.IsSetting).Cast<IParameterDescriptor>().Union(
                            LogicManagerDescriptors.Values.Cast<IParameterDescriptor>()))));
            }
        }

        public FunctionDescriptor NonVolatileGroupPrepareFunction
        {
            get { return null; }
        }

        public uint? IdentifierAddress
        {
            get { return null; }
        }

        public IDictionary ArrayDescriptors
        {
            get { return _emptyHashTable; }
        }

        public SecurityDescriptor SecurityDescriptor
        {
            get { return null; }
        }

        public bool SupportsServlinkSecurity
        {
            get { return false; }
        }

        public bool SupportsXcpSecurity
        {
            get { return false; }
        }

        public IDictionary LogicManagerDescriptors
        {
            get { return _emptyHashTable; }
        }

        public Dictionary<ParameterName, StructureParameterDescriptor> StructureParameterDescriptors
        {
            // Returns a new empty dictionary on each call, so anything a caller adds to it is not
            // kept.
            get { return new Dictionary<ParameterName, StructureParameterDescriptor>(); }
        }

        public uint[] NonVolatileGroupIds
        {
            // Reading this throws NotSupportedException, so callers must not rely on it for this
            // document type.
            get { throw new NotSupportedException(); }
        }

        public bool IsMostSignificantByteFirst
        {
            get { throw new NotSupportedException(); }
        }

        public IDictionary GroupDescriptors
        {
            get { return _emptyHashTable; }
        }

        public bool SupportsGroups
        {
            get { return false; }
        }

        public IFunctionDescriptor NonVolatileGroupSaveFunction
        {
            get { return null; }
        }

        public bool StrictSpecificationCompatibility
        {
            get { return false; }
        }

        public bool AllowSettingsGroupCombinations
        {
            get { return true; }
        }

        public bool EnforceStrictSettingsConversion
        {
            get { return true; }
        }

        public bool AllowPartialSettingsCreation
        {
            get { return false; }
        }

        public bool AllowSettingsCreationFromDefaultValues
        {
            get { return false; }
        }

        public FunctionCommandDescriptor LockIOCommand
        {
            get { return null; }
        }

        public FunctionCommandDescriptor SaveValuesCommand
        {
            get { return null; }
        }

        /// <summary>
        /// On failure it traces the result code, reports through the error delegate and stops the
        /// chain. A size of zero finishes at once with an empty document. The progress call with
        /// zero gives the progress delegate a chance to cancel before any table request is sent.
        /// </summary>
        private void OnGetSymbolTableSizeReply(Request.Request request)
        {
            // We received a reply to our request, clear it
            if (_getSymbolTableSizeRequest.DidSucceed)
            {
                _symbolTableSize = _getSymbolTableSizeRequest.Size;
            }
            else
            {
                Trace.WriteLine("GetSymbolTableSize failed. Result code: " + request.ResultCode, "Servlink");
                SignalReadTableError("GetSymbolTableSize request failed.");
                return;
            }

            _getSymbolTableSizeRequest = null;

            // This shouldn't be the case, but just in case
            if (_symbolTableSize == 0)
            {
                SignalReadTableFinished();
                return;
            }

            if (SignalProgress(0))
            {
                // Process done delegate tells us to cancel our request
                return;
            }

            SendGetSymbolTableRequest(0);
        }

        /// <summary>
        /// The request is stored so that its reply callback can read its BeginIndex and its
        /// descriptors. Passing uint.MaxValue as the count lets the device return as many entries
        /// as one reply holds.
        /// </summary>
        private void SendGetSymbolTableRequest(uint beginIndex)
        {
            _getSymbolTableRequest = new GetSymbolTable(beginIndex, uint.MaxValue, OnGetSymbolTableReply);
            _session.Connection.Send(_getSymbolTableRequest);
        }

        private void OnGetSymbolTableReply(Request.Request request)
        {
            // We received a reply to our request, clear it
            if (_getSymbolTableRequest.DidSucceed)
            {
                // Symbol table request stops at maximum amount what will fit in message. So see if there is more to send.
                uint numSymbolDescriptors = 0;
                // Every entry raises the progress count, whether it is kept or a duplicate, so the
                // count is the total number of entries read so far.
                foreach (ParameterDescriptor pd in _getSymbolTableRequest.ParameterDescriptors)
                {
                    numSymbolDescriptors++;

                    if (_parameterDescriptors.Contains(pd.Name))
                    {
                        _duplicateParameterDescriptors.Add(pd);
                    }
                    else
                    {
                        _parameterDescriptors.Add(pd.Name, pd);
                    }

                    // When progress asks to cancel, the chain stops without sending another
                    // request and without calling the finished or error delegate. The request
                    // stays stored, so Dispose can still abort it.
                    if (SignalProgress(_parameterDescriptors.Count + _duplicateParameterDescriptors.Count))
                    {
                        // Process done delegate tells us to cancel our request
                        return;
                    }
                }

                // Safeguard for infinite retry if we get an empty response from device
                if (numSymbolDescriptors == 0)
                {
                    Trace.WriteLine("Empty symbol table entry read from device. " + _getSymbolTableRequest.BeginIndex, "Servlink");
                    // Counting one entry moves the next request past the index that came back
                    // empty. For example, an empty reply at begin index 100 makes the next request
                    // start at 101.
                    numSymbolDescriptors++;
                }

                // Example: size 250. A first reply of 100 entries from index 0 gives 100 < 250, so
                // the next request begins at 0 + 100 = 100. A second reply of 150 entries gives
                // 250, which is not below 250, so the read finishes.
                if ((_parameterDescriptors.Count + _duplicateParameterDescriptors.Count) < _symbolTableSize)
                {
                    // Make next request
                    uint beginIndex = _getSymbolTableRequest.BeginIndex + numSymbolDescriptors;
                    SendGetSymbolTableRequest(beginIndex);
                    return;
                }
            }
            else
            {
                Trace.WriteLine("GetSymbolTable failed. Result code: " + request.ResultCode, "Servlink");
                SignalReadTableError("GetSymbolTable request failed.");
                return;
            }

            // Done processing all records
            _getSymbolTableRequest = null;
            // Reached only when the number of entries read is at least the reported size.
            SignalReadTableFinished();
        }

        /// <summary>
        /// Returns true only when a progress delegate is set and it asks to cancel; the table size
        /// is passed as the total.
        /// </summary>
        private bool SignalProgress(int count)
        {
            return _progressDelegate != null && _progressDelegate(_symbolTableSize, count);
        }

        /// <summary>
        /// Builds one warning per duplicate entry, then clears the delegate so that completion is
        /// reported at most once.
        /// </summary>
        private void SignalReadTableFinished()
        {
            if (_finishedDelegate != null)
            {
                List<string> warnings = new List<string>();
                foreach (ParameterDescriptor pd in _duplicateParameterDescriptors)
                {
                    warnings.Add("Duplicate symbol table entry ignored: " + pd.Name);
                }

                _finishedDelegate(this, warnings);
                _finishedDelegate = null;
            }
        }

        /// <summary>
        /// Clears the error delegate after use, so an error is reported at most once.
        /// </summary>
        private void SignalReadTableError(string errorMsg)
        {
            if (_errorDelegate != null)
            {
                _errorDelegate(errorMsg);
                _errorDelegate = null;
            }
        }
    }
}
