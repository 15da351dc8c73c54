/*
 * Edits an axis range through a working copy. Assigning Range copies its Min and Max into the
 * Minimum and Maximum properties, which can then be changed independently. Each change to either
 * bound recomputes the read-only CanClose flag as Minimum < Maximum. When OnClose runs, the edited
 * bounds are written back into the same Range object only if they still form a non-empty interval,
 * and Closed is raised in every case. Setting Range to null resets Minimum and Maximum to their
 * defaults of 0 and 10.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SciChart.Data.Model;

namespace BelvoRo.Core.Views
{
    public partial class ChartManualAxisSettingsEditorAnnotationView : UserControl
    {
        public static readonly System.Windows.DependencyProperty RangeProperty = System.Windows.DependencyProperty.Register("Range", typeof(DoubleRange), typeof(ChartManualAxisSettingsEditorAnnotationView), new PropertyMetadata(null, ChartManualAxisSettingsEditorAnnotationView.OnRangePropertyChanged));

        public static readonly System.Windows.DependencyProperty MinimumProperty = System.Windows.DependencyProperty.Register("Minimum", typeof(double), typeof(ChartManualAxisSettingsEditorAnnotationView), new PropertyMetadata(0.0, ChartManualAxisSettingsEditorAnnotationView.OnMinMaxPropertyChanged));

        public static readonly System.Windows.DependencyProperty MaximumProperty = System.Windows.DependencyProperty.Register("Maximum", typeof(double), typeof(ChartManualAxisSettingsEditorAnnotationView), new PropertyMetadata(10.0, ChartManualAxisSettingsEditorAnnotationView.OnMinMaxPropertyChanged));

        public static readonly System.Windows.DependencyPropertyKey CanCloseProperty = System.Windows.DependencyProperty.RegisterReadOnly("CanClose", typeof(bool), typeof(ChartManualAxisSettingsEditorAnnotationView), new PropertyMetadata(true));

        public event EventHandler<EventArgs> Closed;

        private static void OnRangePropertyChanged(System.Windows.DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = (ChartManualAxisSettingsEditorAnnotationView)obj;

            if (control.Range != null)
            {
                // Minimum is set before Maximum, so OnMinMaxPropertyChanged fires twice and
                // CanClose can be false for a moment. For example, with bounds 0..10 and a new
                // range of 20..30, setting Minimum to 20 gives 20 < 10, which is false, and
                // setting Maximum to 30 then makes it true.
                control.Minimum = control.Range.Min;
                control.Maximum = control.Range.Max;
            }
            else
            {
                // ClearValue restores the registered defaults of 0 and 10, so CanClose ends up
                // true.
                control.ClearValue(MinimumProperty);
                control.ClearValue(MaximumProperty);
            }
        }

        private static void OnMinMaxPropertyChanged(System.Windows.DependencyObject obj, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = (ChartManualAxisSettingsEditorAnnotationView)obj;
            // Equal bounds also count as invalid: a Minimum of 5 and a Maximum of 5 give false.
            control.CanClose = control.Minimum < control.Maximum;
        }

        public DoubleRange Range
        {
            get { return (DoubleRange)GetValue(RangeProperty); }
            set { SetValue(RangeProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public bool CanClose
        {
            get { return (bool)GetValue(CanCloseProperty.DependencyProperty); }
            private set { SetValue(CanCloseProperty, value); }
        }

        public ChartManualAxisSettingsEditorAnnotationView() { InitializeComponent(); }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            // This repeats the CanClose test, so an inverted or empty interval is never written
            // back. Range is changed in place rather than replaced, so every holder of that same
            // object sees the new bounds.
            if (Range != null && Minimum < Maximum)
            {
                Range.Min = Minimum;
                Range.Max = Maximum;
            }

            // Closed is raised even when nothing was written back.
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
