/*
 * Turns one array-valued datalog item into SciChart line series in two layouts. In the
 * horizontally stacked layout, the elements of every record run end to end in a single series, and
 * record i covers x from i+1 up to (not including) i+2. In the vertically stacked layout, each
 * record gets its own series, with element positions 1 to Length on x. The constructor builds the
 * data series and their line view models, then fills them once through UpdateValues, which picks
 * the element type by pattern matching. The colour and visibility setters push the new value to
 * every renderable view model and raise PropertyChanged so bound views follow.
 */
using SciChart.Charting.Model.ChartSeries;
using SciChart.Charting.Model.DataSeries;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using Obtanix.Datalog.Common;
using Obtanix.Datalog.Interfaces;

namespace BelvoRo.Core.ViewModels
{
    /// <summary>
    /// Keeps one horizontally stacked series plus one vertically stacked series per record, all
    /// drawn with the same stroke colour and visibility.
    /// </summary>
    public sealed class DatalogArrayItemDataSeriesViewModel : INotifyPropertyChanged
    {
        #region Data Members
        /// <summary>
        /// Starting colour given to every series built by the constructor; SeriesColor can replace
        /// it later for this instance only.
        /// </summary>
        private static Color DEFAULT_SERIES_COLOR = Colors.Blue;

        private DatalogUpload mParent;
        private IDatalogItem mDatalogItem;
        /// <summary>
        /// Line view model bound to mHorizontallyStackedDataSeries; it must exist before
        /// SeriesColor or IsVisible is set, because both setters write to it.
        /// </summary>
        private IRenderableSeriesViewModel mHorizontallyStackedRenderableSeriesViewModel;
        /// <summary>
        /// One line view model per record, index-aligned with mVerticallyStackedDataSeries; its
        /// length equals the item's Count.
        /// </summary>
        private IRenderableSeriesViewModel[] mVerticallyStackedRenderableSeriesViewModels;

        /// <summary>
        /// Holds Count * Length points, record after record, with fractional x positions so that
        /// each record fills one unit of the x axis.
        /// </summary>
        private XyDataSeries<double, double> mHorizontallyStackedDataSeries;
        /// <summary>
        /// Series i holds the elements of record i, with x running 1..Length.
        /// </summary>
        private XyDataSeries<double, double>[] mVerticallyStackedDataSeries;

        /// <summary>
        /// Backing value for SeriesColor; the renderable view models keep their own copies in
        /// Stroke, which the setter keeps in step.
        /// </summary>
        private Color mSeriesColor;
        private bool mIsVisible;
        #endregion

        #region Property Members
        public IDatalogItem Item
        {
            get { return mDatalogItem; }
        }

        public string Name
        {
            // Falls back to an empty string when the descriptor has no name, so bindings never
            // receive null.
            get { return (mDatalogItem.Descriptor.Name ?? ""); }
        }

        public DatalogUpload Parent
        {
            get { return mParent; }
        }

        public int Count
        {
            // After construction this is Count * Length for the array types UpdateValues handles,
            // and 0 for any other item type, since nothing is then appended.
            get { return this.mHorizontallyStackedDataSeries.Count; }
        }

        public IRenderableSeriesViewModel HorizontallyStackedRenderableSeriesViewModel
        {
            get { return this.mHorizontallyStackedRenderableSeriesViewModel; }
        }

        public IEnumerable<IRenderableSeriesViewModel> VerticallyStackedRenderableSeriesViewModels
        {
            // Exposes the backing array directly; its order matches record order.
            get { return this.mVerticallyStackedRenderableSeriesViewModels; }
        }

        public Color SeriesColor
        {
            get
            {
                return this.mSeriesColor;
            }
            // Writes the stroke to the horizontal series and to each vertical series, then
            // notifies both SeriesColor and SeriesColorName, because the name is derived from the
            // colour.
            set
            {
                this.mSeriesColor = value;
                this.HorizontallyStackedRenderableSeriesViewModel.Stroke = value;
                foreach (var item in this.mVerticallyStackedRenderableSeriesViewModels)
                    item.Stroke = value;
                this.UpdateProperty("SeriesColor");
                this.UpdateProperty("SeriesColorName");
            }
        }

        public string SeriesColorName
        {
            get
            {
                return GetNameOfColor(this.SeriesColor);
            }
            // Accepts what the getter produces, either a Colors property name or the colour's
            // ToString hex form, so the name round-trips; setting it goes through SeriesColor and
            // therefore updates every series.
            set
            {
                this.SeriesColor = (Color)ColorConverter.ConvertFromString(value);
            }
        }

        public bool IsVisible
        {
            get
            {
                return mIsVisible;
            }
            // Shows or hides all series of this item together, so the two layouts always agree.
            set
            {
                this.mIsVisible = value;
                this.HorizontallyStackedRenderableSeriesViewModel.IsVisible = value;
                foreach (var item in this.mVerticallyStackedRenderableSeriesViewModels)
                    item.IsVisible = value;
                this.UpdateProperty("IsVisible");
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Stores parent and item before anything else, because the series construction below reads
        /// mDatalogItem and the Stroke initialisers read SeriesColor, which must already hold the
        /// default.
        /// </summary>
        public DatalogArrayItemDataSeriesViewModel(DatalogUpload parent, IDatalogItem datalogItem)
        {
            this.mParent = parent;
            this.mDatalogItem = datalogItem;
            this.mSeriesColor = DEFAULT_SERIES_COLOR;
            this.mIsVisible = true;

            // The capacity is sized for every element of every record; for example, 3 records of
            // length 4 reserve 12 points.
            this.mHorizontallyStackedDataSeries = new XyDataSeries<double, double>(this.mDatalogItem.Count * (int)this.mDatalogItem.Descriptor.Length) { SeriesName = datalogItem.Descriptor.Name };
            this.mHorizontallyStackedRenderableSeriesViewModel = new LineRenderableSeriesViewModel() { IsVisible = true, DataSeries = this.mHorizontallyStackedDataSeries, Stroke = this.SeriesColor, StrokeThickness = 2 };

            // One data series and one view model per record; with Count 0 both arrays are empty
            // and the loops that use them do nothing.
            this.mVerticallyStackedDataSeries = new XyDataSeries<double, double>[this.mDatalogItem.Count];
            this.mVerticallyStackedRenderableSeriesViewModels = new IRenderableSeriesViewModel[this.mDatalogItem.Count];
            for (int i = 0; i < this.mVerticallyStackedDataSeries.Length; ++i)
            {
                // Record names are one-based, so record index 0 appears as "<name> Record1".
                this.mVerticallyStackedDataSeries[i] = new XyDataSeries<double, double>(this.mDatalogItem.Count) { SeriesName = $"{datalogItem.Descriptor.Name} Record{i + 1}" };
                this.mVerticallyStackedRenderableSeriesViewModels[i] = new LineRenderableSeriesViewModel() { IsVisible = true, DataSeries = this.mVerticallyStackedDataSeries[i], Stroke = this.SeriesColor, StrokeThickness = 2 };
            }

            // Filling runs last, after every target series exists, since UpdateValues appends into
            // both layouts.
            this.UpdateValues();
        }
        #endregion

        /// <summary>
        /// Scans the static Colors properties for the first one whose value equals the colour and
        /// returns its name, e.g. Blue for the default; a colour with no named match comes back as
        /// its hex string.
        /// </summary>
        private static string GetNameOfColor(Color color)
        {
            // The properties are static, so the object passed to GetValue is ignored; only the
            // property itself selects the value.
            PropertyInfo prop = typeof(Colors).GetProperties().FirstOrDefault(p => (Color)(p.GetValue(p, null)) == color);
            if (prop != null)
                return prop.Name;
            else
                return color.ToString();
        }

        /// <summary>
        /// Raised by UpdateProperty for SeriesColor, SeriesColorName and IsVisible.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Helper Methods
        /// <summary>
        /// Appends to the series rather than replacing their contents, and is called once from the
        /// constructor.
        /// </summary>
        private void UpdateValues()
        {
            switch (this.mDatalogItem)
            {
                case BooleanArrayDatalogRecordItem arrayItem:
                    {
                        // Flat buffers for the horizontal layout: values holds x and fftValues
                        // holds y, both indexed i * Length + j, so record 1, element 2 with length
                        // 4 lands at index 6.
                        var values = new double[this.mDatalogItem.Count * (int)this.mDatalogItem.Descriptor.Length];
                        var fftValues = new double[values.Length];
                        for (int i = 0; i < this.mDatalogItem.Count; ++i)
                        {
                            var arrayValues = arrayItem[i];
                            for (int j = 0; j < (int)this.mDatalogItem.Descriptor.Length; ++j)
                            {
                                // Builds x as (i + 1) + j / Length; with length 4, record index 1,
                                // element 2 gives 2 + 0.5 = 2.5, so each record fills one x unit
                                // starting at its one-based number.
                                values[i * (int)this.mDatalogItem.Descriptor.Length + j] = (double)j / (int)this.mDatalogItem.Descriptor.Length + (i + 1);
                                // Booleans and all numeric widths alike become doubles here, so
                                // one plot shape serves every element type.
                                fftValues[i * (int)this.mDatalogItem.Descriptor.Length + j] = Convert.ToDouble(arrayValues[j]);
                                // The vertical layout uses the one-based element position as x,
                                // which puts every record on the same 1..Length range and lets the
                                // records overlay one another.
                                this.mVerticallyStackedDataSeries[i].Append(j + 1, Convert.ToDouble(arrayValues[j]));
                            }
                        }
                        // One batch append of the whole flat buffer, rather than an append per
                        // point as the vertical series get.
                        this.mHorizontallyStackedDataSeries.Append(values, fftValues);
                        break;
                    }
                // Same layout as the Boolean branch, with byte elements.
                case UInt8ArrayDatalogRecordItem arrayItem:
                    {
                        var values = new double[this.mDatalogItem.Count * (int)this.mDatalogItem.Descriptor.Length];
                        var fftValues = new double[values.Length];
                        for (int i = 0; i < this.mDatalogItem.Count; ++i)
                        {
                            var arrayValues = arrayItem[i];
                            for (int j = 0; j < (int)this.mDatalogItem.Descriptor.Length; ++j)
                            {
                                values[i * (int)this.mDatalogItem.Descriptor.Length + j] = (double)j / (int)this.mDatalogItem.Descriptor.Length + (i + 1);
                                fftValues[i * (int)this.mDatalogItem.Descriptor.Length + j] = Convert.ToDouble(arrayValues[j]);
                                this.mVerticallyStackedDataSeries[i].Append(j + 1, Convert.ToDouble(arrayValues[j]));
                            }
                        }
                        this.mHorizontallyStackedDataSeries.Append(values, fftValues);
                        break;
                    }
                case Int8ArrayDatalogRecordItem arrayItem:
                    {
                        var values = new double[this.mDatalogItem.Count * (int)this.mDatalogItem.Descriptor.Length];
                        var fftValues = new double[values.Length];
                        for (int i = 0; i < this.mDatalogItem.Count; ++i)
                        {
                            var arrayValues = arrayItem[i];
                            for (int j = 0; j < (int)this.mDatalogItem.Descriptor.Length; ++j)
                            {
                                values[i * (int)this.mDatalogItem.Descriptor.Length + j] = (double)j / (int)this.mDatalogItem.Descriptor.Length + (i + 1);
                                fftValues[i * (int)this.mDatalogItem.Descriptor.Length + j] = Convert.ToDouble(arrayValues[j]);
                                this.mVerticallyStackedDataSeries[i].Append(j + 1, Convert.ToDouble(arrayValues[j]));
                            }
                        }
                        this.mHorizontallyStackedDataSeries.Append(values, fftValues);
                        break;
                    }
                // Same layout as the Boolean branch, with 16-bit unsigned elements.
                case UInt16ArrayDatalogRecordItem arrayItem:
                    {
                        var values = new double[this.mDatalogItem.Count * (int)this.mDatalogItem.Descriptor.Length];
                        var fftValues = new double[values.Length];
                        for (int i = 0; i < this.mDatalogItem.Count; ++i)
                        {
                            var arrayValues = arrayItem[i];
                            for (int j = 0; j < (int)this.mDatalogItem.Descriptor.Length; ++j)
                            {
                                values[i* (int)this.mDatalogItem.Descriptor.Length + j] = (double)j / (int)this.mDatalogItem.Descriptor.Length + (i + 1);
                                fftValues[i* (int)this.mDatalogItem.Descriptor.Length + j] = Convert.ToDouble(arrayValues[j]);
                                this.mVerticallyStackedDataSeries[i].Append(j + 1, Convert.ToDouble(arrayValues[j]));
                            }
                        }
                        this.mHorizontallyStackedDataSeries.Append(values, fftValues);
                        break;
                    }
                case Int16ArrayDatalogRecordItem arrayItem:
                    {
                        var values = new double[this.mDatalogItem.Count * (int)this.mDatalogItem.Descriptor.Length];
                        var fftValues = new double[values.Length];
                        for (int i = 0; i < this.mDatalogItem.Count; ++i)
                        {
                            var arrayValues = arrayItem[i];
                            for (int j = 0; j < (int)this.mDatalogItem.Descriptor.Length; ++j)
                            {
                                values[i * (int)this.mDatalogItem.Descriptor.Length + j] = (double)j / (int)this.mDatalogItem.Descriptor.Length + (i + 1);
                                fftValues[i * (int)this.mDatalogItem.Descriptor.Length + j] = Convert.ToDouble(arrayValues[j]);
                                this.mVerticallyStackedDataSeries[i].Append(j + 1, Convert.ToDouble(arrayValues[j]));
                            }
                        }
                        this.mHorizontallyStackedDataSeries.Append(values, fftValues);
                        break;
                    }
                case UInt32ArrayDatalogRecordItem arrayItem:
                    {
                        var values = new double[this.mDatalogItem.Count * (int)this.mDatalogItem.Descriptor.Length];
                        var fftValues = new double[values.Length];
                        for (int i = 0; i < this.mDatalogItem.Count; ++i)
                        {
                            var arrayValues = arrayItem[i];
                            for (int j = 0; j < (int)this.mDatalogItem.Descriptor.Length; ++j)
                            {
                                values[i * (int)this.mDatalogItem.Descriptor.Length + j] = (double)j / (int)this.mDatalogItem.Descriptor.Length + (i + 1);
                                fftValues[i * (int)this.mDatalogItem.Descriptor.Length + j] = Convert.ToDouble(arrayValues[j]);
                                this.mVerticallyStackedDataSeries[i].Append(j + 1, Convert.ToDouble(arrayValues[j]));
                            }
                        }
                        this.mHorizontallyStackedDataSeries.Append(values, fftValues);
                        break;
                    }
                case Int32ArrayDatalogRecordItem arrayItem:
                    {
                        var values = new double[this.mDatalogItem.Count * (int)this.mDatalogItem.Descriptor.Length];
                        var fftValues = new double[values.Length];
                        for (int i = 0; i < this.mDatalogItem.Count; ++i)
                        {
                            var arrayValues = arrayItem[i];
                            for (int j = 0; j < (int)this.mDatalogItem.Descriptor.Length; ++j)
                            {
                                values[i * (int)this.mDatalogItem.Descriptor.Length + j] = (double)j / (int)this.mDatalogItem.Descriptor.Length + (i + 1);
                                fftValues[i * (int)this.mDatalogItem.Descriptor.Length + j] = Convert.ToDouble(arrayValues[j]);
                                this.mVerticallyStackedDataSeries[i].Append(j + 1, Convert.ToDouble(arrayValues[j]));
                            }
                        }
                        this.mHorizontallyStackedDataSeries.Append(values, fftValues);
                        break;
                    }
                // Same layout as the Boolean branch; the float elements widen to double without
                // loss.
                case Float32ArrayDatalogRecordItem arrayItem:
                    {
                        var values = new double[this.mDatalogItem.Count * (int)this.mDatalogItem.Descriptor.Length];
                        var fftValues = new double[values.Length];
                        for (int i = 0; i < this.mDatalogItem.Count; ++i)
                        {
                            var arrayValues = arrayItem[i];
                            for (int j = 0; j < (int)this.mDatalogItem.Descriptor.Length; ++j)
                            {
                                values[i * (int)this.mDatalogItem.Descriptor.Length + j] = (double)j / (int)this.mDatalogItem.Descriptor.Length + (i + 1);
                                fftValues[i * (int)this.mDatalogItem.Descriptor.Length + j] = Convert.ToDouble(arrayValues[j]);
                                this.mVerticallyStackedDataSeries[i].Append(j + 1, Convert.ToDouble(arrayValues[j]));
                            }
                        }
                        this.mHorizontallyStackedDataSeries.Append(values, fftValues);
                        break;
                    }
            }
        }

        /// <summary>
        /// Raises the event only when a handler is attached; callers pass the property name as a
        /// literal, which must match the property exactly for bindings to refresh.
        /// </summary>
        private void UpdateProperty(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
