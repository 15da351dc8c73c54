/*
 * Wraps a Datalog behind IDatalogInterface and finds the datalogs a device describes. The static
 * scan reads the characteristic keys of an ASAPDevice and turns each key that matches the metadata
 * pattern into a little-endian Datalog. An instance forwards its four events straight to the
 * wrapped datalog.
 */
using BelvoRo.Core.Interfaces;
using MotoSim.Protocols.Xcp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Obtanix.Datalog.Common;

namespace BelvoRo.Core.Models
{
    public class GenericDatalogInterface : IDatalogInterface
    {
        #region Events
        /// <summary>
        /// Add and remove pass straight through to the wrapped datalog, so handlers attach to that
        /// datalog. This class never raises the event itself.
        /// </summary>
        public event EventHandler UpdateComplete
        {
            add { mDatalog.UpdateComplete += value; }
            remove { mDatalog.UpdateComplete -= value; }
        }

        public event UnhandledExceptionEventHandler UpdateFailed
        {
            add { mDatalog.UpdateFailed += value; }
            remove { mDatalog.UpdateFailed -= value; }
        }

        public event EventHandler UploadComplete
        {
            add { mDatalog.UploadComplete += value; }
            remove { mDatalog.UploadComplete -= value; }
        }

        public event UnhandledExceptionEventHandler UploadFailed
        {
            add { mDatalog.UploadFailed += value; }
            remove { mDatalog.UploadFailed -= value; }
        }
        #endregion

        #region Constants

        /// <summary>
        /// The pattern is anchored at both ends. The greedy group takes everything between prefix
        /// and suffix, so the key ASBDatalog_A_B_Metadata yields A_B.
        /// </summary>
        private static string METADATA_REGEX_PATTERN = "^ASBDatalog_(.+)_Metadata$";

        #endregion

        #region Static Methods
        /// <summary>
        /// A null device, or one with no matching keys, gives an empty list rather than null.
        /// </summary>
        public static IEnumerable<Datalog> GetDatalogsFromDatabase(ASAPDevice device)
        {
            List<Datalog> datalogs = new List<Datalog>();

            if (device != null)
            {
                var foundDatalogs = (from x in device.Characteristics
                                    where (Regex.IsMatch(x.Key,METADATA_REGEX_PATTERN))
                                    select x).ToArray();

                if (foundDatalogs.Length > 0)
                {
                    string[] nameArray = new string[foundDatalogs.Length];
                    for (int i = 0; i < nameArray.Length; i++)
                    {
                        // The pattern matches the whole key and has one capture group, so Split
                        // returns an empty string, the captured name and another empty string.
                        // Dropping the empty strings leaves the name; for example,
                        // ASBDatalog_Engine_Metadata gives Engine.
                        nameArray[i] = Regex.Split(foundDatalogs[i].Key, METADATA_REGEX_PATTERN).Where(x => !string.IsNullOrEmpty(x)).FirstOrDefault();

                        datalogs.Add(new Datalog(nameArray[i], Obtanix.Datalog.Enumerations.DatalogEndianness.LittleEndian));
                    }
                }
            }
            return datalogs;
        }
        #endregion

        #region Private Members

        private Datalog mDatalog;
        #endregion

        #region Constructors
        public GenericDatalogInterface(Datalog datalog)
        {
            mDatalog = datalog;
        }
        #endregion

        #region Public Properties
        public string Name { get { return mDatalog.Name; } }
        public Datalog Datalog { get { return mDatalog; } }
        #endregion
    }
}
