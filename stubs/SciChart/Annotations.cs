// Stands in for the SciChart charting library (SciChart.Charting.Visuals.Annotations): annotation objects that
// hold their position and style; nothing draws them here. Values of WPF types are held as object, so the
// classes load where PresentationCore is missing.
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace SciChart.Charting.Visuals.Annotations
{
    /// <summary>
    /// How annotation coordinates are read: RelativeY takes Y as a share (0 to 1) of the chart height.
    /// </summary>
    public enum AnnotationCoordinateMode
    {
        RelativeY,
    }

    /// <summary>
    /// The layer an annotation is placed on.
    /// </summary>
    public enum AnnotationCanvas
    {
        BelowChart,
    }

    public interface IAnnotation
    {
        IComparable X1 { get; set; }

        IComparable X2 { get; set; }
    }

    /// <summary>
    /// A filled rectangle between (X1, Y1) and (X2, Y2).
    /// </summary>
    public class BoxAnnotation : IAnnotation
    {
        private object mBackground;

        public bool IsHidden { get; set; }

        public AnnotationCoordinateMode CoordinateMode { get; set; }

        public IComparable X1 { get; set; }

        public IComparable X2 { get; set; }

        public IComparable Y1 { get; set; }

        public IComparable Y2 { get; set; }

        public bool CanEditText { get; set; }

        public Brush Background
        {
            get { return (Brush)mBackground; }
            set { mBackground = value; }
        }
    }

    /// <summary>
    /// A vertical line at X1, from Y1 to Y2.
    /// </summary>
    public class VerticalLineAnnotation
    {
        private object mStroke;
        private object mStrokeDashArray;

        public IComparable X1 { get; set; }

        public IComparable Y1 { get; set; }

        public IComparable Y2 { get; set; }

        public Brush Stroke
        {
            get { return (Brush)mStroke; }
            set { mStroke = value; }
        }

        public double StrokeThickness { get; set; }

        public DoubleCollection StrokeDashArray
        {
            get { return (DoubleCollection)mStrokeDashArray; }
            set { mStrokeDashArray = value; }
        }

        public bool CanEditText { get; set; }

        public bool ShowLabel { get; set; }

        public bool IsEditable { get; set; }

        public bool IsEnabled { get; set; }

        public AnnotationCoordinateMode CoordinateMode { get; set; }

        public AnnotationCanvas AnnotationCanvas { get; set; }
    }

    public class AnnotationCollection : ObservableCollection<IAnnotation>
    {
    }

    public class VerticalLineAnnotationCollection : ObservableCollection<VerticalLineAnnotation>
    {
    }
}
