/*
 * Supplies SID documents from files. Each path may be a folder, whose *.sid files are taken in
 * name order, or a single file; a path that exists as neither is skipped. For each requested
 * specification, the first file SID with that specification is used, and otherwise the parent is
 * asked. Specifications nobody can serve are left out, so the result can be shorter than the
 * request.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obtanix.Sid;

namespace Obtanix.ToolKit.SidSelection
{
    public class SidFileStore : ISidDocumentProvider
    {
        readonly ISidDocumentProvider _parent;
        readonly string[] _paths;

        /// <summary>parent, when not null, is asked for the specifications the paths have no SID for.</summary>
        public SidFileStore(ISidDocumentProvider parent, string[] paths)
        {
            _parent = parent;
            _paths = paths;
        }

        public List<ISidDocument> GetFirstCompatibleSidDocuments(string[] specifications)
        {
            // SidDocument objects are built anew on every call, from the paths as they are on disk
            // at that moment.
            List<SidDocument> sids = _paths.SelectMany(path => Directory.Exists(path) ? Directory.GetFiles(path, "*.sid").OrderBy(file => file).ToArray()
                    : File.Exists(path) ? new[] { path } : new string[0])
                .Select(file => new SidDocument(file)).ToList();
            var found = new List<ISidDocument>();
            foreach (string specification in specifications)
            {
                // A file match wins over the parent; with no parent, the null-conditional yields
                // null and the specification is skipped.
                ISidDocument sid = sids.FirstOrDefault(candidate => candidate.Specification == specification)
                    ?? _parent?.GetFirstCompatibleSidDocuments(new[] { specification }).FirstOrDefault();
                if (sid != null)
                    found.Add(sid);
            }
            return found;
        }
    }
}
