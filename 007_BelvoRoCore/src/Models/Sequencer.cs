using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text;

namespace BelvoRo.Core.Models
{
    /// <summary>
    /// Provides the model for LECM analysis of ordered sensor sequences.
    /// </summary>
    public sealed class Sequencer
    {
        /// <summary>
        /// Kept as an ObservableCollection so every change raises CollectionChanged, which keeps
        /// mSequenceString in step with the contents.
        /// </summary>
        private ObservableCollection<int> mSequence;
        private string mSequenceString;

        /// <summary>
        /// Evaluates the provided value and attempts to convert it to a valid sequence of integers.
        /// </summary>
        /// <param name="value">The sequence group string representation.</param>
        /// <param name="sequence">The value of the parsed sequence.</param>
        /// <returns><c>true</c> if the specified value is parsed as a valid sequence; otherwise <c>false</c>.</returns>
        /// <remarks>Valid sequence strings take the form of #:#, #,#, #:#:#, or # representing ranges of arbitrary integer entries.</remarks>
        public static bool TryParseSequenceString(string value, out IEnumerable<int> sequence)
        {
            int start, end, step;

            // Make sure the string has a value first!
            if (string.IsNullOrEmpty(value))
            {
                // Null and empty input both fail, and the out value is null rather than an empty
                // sequence.
                sequence = null;
                return false;
            }
            
            // Then, find out what kind of parsing we need to do on it
            List<int> parsed = null;

            // Colon delimited case -> start:end or start:step:end form
            if (value.Contains(':'))
            {
                // Empty parts are dropped, so "1:" or ":5" leave one part, match neither form, and
                // return false.
                string[] parts = value.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

                // start:end form
                if ((parts.Length == 2) && int.TryParse(parts[0], out start) && int.TryParse(parts[1], out end))
                {
                    // Inclusive range: "3:6" gives 3,4,5,6. A start above the end gives an empty
                    // list, which is reported as failure.
                    parsed = new List<int>();
                    for (int i = start; i <= end; i++)
                        parsed.Add(i);
                }

                // start:step:end form
                else if ((parts.Length == 3) && int.TryParse(parts[0], out start) && int.TryParse(parts[1], out end) && int.TryParse(parts[2], out step) && (end > 0))
                {
                    // parts[1] (held in end) is the increment and must be positive; parts[2] (held
                    // in step) is the inclusive bound. "1:2:7" gives 1,3,5,7.
                    parsed = new List<int>();
                    for (int i = start; i <= step; i += end)
                        parsed.Add(i);
                }
            }

            // Comma delimited case -> A bunch of unique numbers
            else if (value.Contains(','))
            {
                // Values keep the order given and duplicates stay.
                string[] parts = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                parsed = new List<int>();
                for (int i = 0; i < parts.Length; i++)
                {
                    if (int.TryParse(parts[i], out start))
                        parsed.Add(start);
                    else
                    {
                        // One bad entry rejects the whole list: the cleared list is empty, so the
                        // method returns false instead of a partial sequence.
                        parsed.Clear();
                        break;
                    }
                }
            }

            // Default (no special formatting characters found) -> just a number
            else if (int.TryParse(value, out start))
            {
                parsed = new List<int>();
                parsed.Add(start);
            }

            // parsed is still null when no form matched, e.g. "a:b" or "abc". A null list and an
            // empty list both count as failure.
            sequence = parsed;
            return (sequence != null) && (sequence.Count() > 0);
        }

        /// <summary>
        /// Gets the sequence of integers.
        /// </summary>
        public IEnumerable<int> Sequence
        {
            get { return mSequence; }
        }

        /// <summary>
        /// Gets the sequence group string.
        /// </summary>
        public string SequenceString
        {
            get { return mSequenceString; }
            private set { mSequenceString = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Sequencer"/> class.
        /// </summary>
        /// <param name="sequence">The ordered set of integers representing this instance's sequence.</param>
        public Sequencer(params int[] sequence)
        {
            // An explicit null argument gives an empty sequence.
            if ((sequence != null) && (sequence.Count() > 0))
            {
                mSequence = new ObservableCollection<int>(sequence);
            }
            else
            {
                mSequence = new ObservableCollection<int>();
            }

            // The handler is not attached while the collection is filled, so the string is built
            // explicitly below.
            mSequence.CollectionChanged += new NotifyCollectionChangedEventHandler(OnSequenceChanged);
            UpdateSequenceString();
        }

        #region Event Handling - Private Methods

        private void OnSequenceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateSequenceString();
        }

        /// <summary>
        /// Builds a string TryParseSequenceString accepts: empty, "7", "3:6" for a run of
        /// consecutive ascending values, otherwise "1,3,5". Step forms are never produced.
        /// </summary>
        private void UpdateSequenceString()
        {
            /* If no values are defined, no sequence exists. */
            if (mSequence.Count == 0)
            {
                mSequenceString = string.Empty;
                return;
            }

            // One entry -> just set as a number
            if (mSequence.Count == 1)
            {
                mSequenceString = mSequence[0].ToString();
                return;
            }

            // Try to find a start:end form.  If successful, generate a string for that now.
            int start, end;
            if (IsLinearSequence(out start, out end))
            {
                mSequenceString = string.Format("{0}:{1}", start, end);
                return;
            }

            // No linear sequence found -> try to create a comma delimited sequence string out of the sequence
            var builder = new StringBuilder();
            foreach (var element in Sequence)
            {
                builder.Append(element);
                builder.Append(',');
            }

            // Remove last character as it's a dangling comma (after looping through the whole sequence!)
            builder.Remove(builder.Length - 1, 1);

            mSequenceString = builder.ToString();
        }

        /// <summary>
        /// True when each element is one more than the one before, e.g. 4,5,6 gives 4 and 6. Fewer
        /// than two elements return false with both outputs 0.
        /// </summary>
        private bool IsLinearSequence(out int startElement, out int endElement)
        {
            bool isSequence = true;
            bool isAscending = false;

            if (mSequence.Count > 1)
            {
                isAscending = mSequence[0] < mSequence[1];

                for (int i = 1; i < mSequence.Count; i++)
                {
                    if (isAscending)
                    {
                        if (mSequence[i - 1] != mSequence[i] - 1)
                        {
                            isSequence = false;
                            break;
                        }
                    }
                    else
                    {
                        if (mSequence[i - 1] + 1 != mSequence[i])
                        {
                            isSequence = false;
                            break;
                        }
                    }
                }

                // Outputs are set even when the test fails; the return value decides.
                startElement = mSequence[0];
                endElement = mSequence[mSequence.Count - 1];

                return isSequence;
            }

            startElement = 0;
            endElement = 0;
            return false;
        }

        /// <summary>
        /// Removing a new delegate works because delegates compare equal by target and method, so
        /// this detaches the handler added in the constructor.
        /// </summary>
        private void SuspendUpdates()
        {
            mSequence.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnSequenceChanged);
        }

        /// <summary>
        /// Re-attaches the handler and rebuilds the string once for all changes made while
        /// detached.
        /// </summary>
        private void ResumeUpdates()
        {
            mSequence.CollectionChanged += new NotifyCollectionChangedEventHandler(OnSequenceChanged);
            UpdateSequenceString();
        }
        
        #endregion Event Handling - Private Methods

        #region Methods
        /// <summary>
        /// Sets the sequence equal to the specified string value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if the specified value is a valid sequence; otherwise <c>false</c>.
        /// </returns>
        public bool SetSequence(string value)
        {
            IEnumerable<int> sequence;
            if (TryParseSequenceString(value, out sequence))
            {
                // Parsing happens first, so an invalid value leaves the sequence and string
                // untouched. Detaching means the string is rebuilt once, not after Clear and every
                // Add.
                SuspendUpdates();

                mSequence.Clear();
                foreach (var element in sequence)
                    mSequence.Add(element);

                ResumeUpdates();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the sequence equal to the specified sequence of integers.
        /// </summary>
        public void SetSequence(params int[] values)
        {
            // Null or empty values leave an empty sequence and an empty SequenceString.
            SuspendUpdates();
            mSequence.Clear();

            if ((values != null) && (values.Length != 0))
            {
                foreach (var element in values)
                    mSequence.Add(element);
            }

            ResumeUpdates();
        }        
        #endregion Methods
    }
}
