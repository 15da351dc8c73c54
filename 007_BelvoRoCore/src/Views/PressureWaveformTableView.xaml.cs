/*
 * A WPF control that shows a pressure waveform table in a data grid and lets one unit column (ADC,
 * electrical or bar) be edited at a time, chosen by EditMode. When the DataContext is a
 * PressureWaveformTableViewModel, EditMode is bound one-way to its TableEditMode, and every
 * EditMode change recomputes which columns are read-only. Copy writes the selected block to the
 * clipboard as comma-separated text, and paste reads one number per line back into the active
 * unit. A context-menu command opens an editor dialog and applies its change to the active unit of
 * every selected row.
 */
using MotoSim.Common.Commands;
using MotoSim.Common.Extensions;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
namespace BelvoRo.Core.Views {
    using BelvoRo.Core.ViewModels;
    
    
    /// <summary>
    /// PressureWaveformTableView
    /// </summary>
    public partial class PressureWaveformTableView : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// The default is Pressure, which has no case of its own in UpdateReadOnlyStates, Paste or
        /// ExecuteOpenEditorCommand, so it takes their default branches and works on the Bar
        /// column.
        /// </summary>
        public static readonly System.Windows.DependencyProperty EditModeProperty = DependencyProperty.Register("EditMode", typeof(PressureWaveformTableEditMode), typeof(PressureWaveformTableView), new PropertyMetadata(PressureWaveformTableEditMode.Pressure, OnEditModePropertyChanged));
        
        /// <summary>
        /// Created once in the constructor, and both the public property and the context menu item
        /// use it.
        /// </summary>
        private ICommand mOpenEditorCommand;
        
        private static void OnEditModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PressureWaveformTableView)d).UpdateReadOnlyStates();
        }
        
        /// <summary>
        /// Property: EditMode
        /// Get the DependencyProperty EditModeProperty
        /// Set the DependencyProperty EditModeProperty
        /// </summary>
        public PressureWaveformTableEditMode EditMode {
            get {
                return (PressureWaveformTableEditMode)this.GetValue(EditModeProperty);
            }
            set {
                this.SetValue(EditModeProperty, value);
            }
        }
        
        public ICommand OpenEditorCommand
        {
    		get { return mOpenEditorCommand; }
    	}
    	
    	public PressureWaveformTableView()
        {
            InitializeComponent();
            
            this.DataContextChanged += OnDataContextChanged;
    		mOpenEditorCommand = new RelayCommand(ExecuteOpenEditorCommand, CanExecuteOpenEditorCommand);
    		
    		EditContextMenuItem.Command = mOpenEditorCommand;
    		// The Equals operation is the parameter that CanExecuteOpenEditorCommand checks and
    		// that is passed on to the dialog.
    		EditContextMenuItem.CommandParameter = PressureWaveformTableEditorDialogOperation.Equals;
    		
    		// Sets the column states before any DataContext arrives, so the default mode's columns
    		// are correct from the start.
    		UpdateReadOnlyStates();
        }
        
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
    		if(e.OldValue is PressureWaveformTableViewModel)
    		{
                // Without this, an old view model would keep driving EditMode. Clearing the
                // binding returns EditMode to its default, Pressure, unless a new binding follows.
                BindingOperations.ClearBinding(this, EditModeProperty);
    		}
            
    		if(e.NewValue is PressureWaveformTableViewModel)
    		{
                SetBinding(EditModeProperty, new Binding("TableEditMode") { Source = e.NewValue, Mode = BindingMode.OneWay });
    		}
            
            // Queued on the dispatcher rather than called at once, so MainDataGrid.IsReadOnly is
            // read only after the work pending from the DataContext change has run.
            MainDataGrid.Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateReadOnlyStates();
            }));
        }
        
        /// <summary>
        /// Only the column of the active unit may be editable, and only as far as the grid itself
        /// is. For example, with Electrical mode and an editable grid, only the Electrical column
        /// accepts input. The CrankAngle column is never changed here.
        /// </summary>
        private void UpdateReadOnlyStates()
        {
            switch(EditMode)
            {
                case PressureWaveformTableEditMode.ADC:
            		ADCDataGridTextColumn.IsReadOnly = MainDataGrid.IsReadOnly;
            		ElectricalDataGridTextColumn.IsReadOnly = true;
            		BarDataGridTextColumn.IsReadOnly = true;
                    break;
                case PressureWaveformTableEditMode.Electrical:
            		ADCDataGridTextColumn.IsReadOnly = true;
            		ElectricalDataGridTextColumn.IsReadOnly = MainDataGrid.IsReadOnly;
            		BarDataGridTextColumn.IsReadOnly = true;
                    break;
                default:
            		ADCDataGridTextColumn.IsReadOnly = true;
            		ElectricalDataGridTextColumn.IsReadOnly = true;
            		BarDataGridTextColumn.IsReadOnly = MainDataGrid.IsReadOnly;
                    break;
            }
        }
        

		/// <summary>
		/// Copies the rectangle between the first and last selected cells, including cells inside
		/// it that are not selected. Column indices 0 to 3 map to CrankAngle, ADC, Electrical and
		/// Bar. For example, rows 2–3 and columns 1–2 give "adc,electrical" on each of two lines,
		/// with no trailing newline.
		/// </summary>
		private void Copy(object sender, ExecutedRoutedEventArgs e)
    	{
    		int firstRow, lastRow;
    		int firstColumn, lastColumn;
    		
    		StringBuilder builder = new StringBuilder();
    		
    		MainDataGrid.GetFirstSelectedRowAndColumnIndices(out firstRow, out firstColumn);
    		MainDataGrid.GetLastSelectedRowAndColumnIndices(out lastRow, out lastColumn);
    		
    		// Only when both row indices are non-negative is the clipboard written and the command
    		// marked handled.
    		if(firstRow >= 0 && lastRow >= 0)
    		{
        		for(int i = firstRow; i <= lastRow; i++)
        		{
        			var row = MainDataGrid.Items[i] as PressureWaveformTableRow;
        			
        			for(int j = firstColumn; j <= lastColumn; j++)
        			{
        				switch(j)
        				{
                            case 0:
                                builder.Append(row.CrankAngle);
                                break;
        					case 1:
        						builder.Append(row.ADC);
        						break;
        					case 2:
        						builder.Append(row.Electrical);
        						break;
        					case 3:
        						builder.Append(row.Bar);
        						break;
        				}
        				
        				if(j != lastColumn)
        				{
        					builder.Append(',');
        				}
        			}
        			
        			if(i != lastRow)
        			{
        				builder.AppendLine();
        			}
        		}
        		
        		Clipboard.SetText(builder.ToString(), TextDataFormat.Text);
        		e.Handled = true;
    		}
    	}
    	
    	private void CanCopy(object sender, CanExecuteRoutedEventArgs e)
    	{
            e.CanExecute = MainDataGrid.SelectedCells.Count > 0;
    	}
    	
    	
    	private void CanPaste(object sender, CanExecuteRoutedEventArgs e)
    	{
    		// Paste is offered only when every selected cell is in an editable column, which in
    		// practice means the active unit's column, and the clipboard text parses fully.
    		e.CanExecute = MainDataGrid.SelectedCells.Count > 0 &&
    		               MainDataGrid.SelectedCells.All(x => !x.Column.IsReadOnly) &&
    		               TryParseForPasteOperation(out double[] column);
    	}
    	
    	private void Paste(object sender, ExecutedRoutedEventArgs e)
    	{
    		if(MainDataGrid.SelectedCells.Count > 0)
    		{
    			if (MainDataGrid.SelectedCells.All(x => !x.Column.IsReadOnly) &&
    		        TryParseForPasteOperation(out double[] column))
                {
                    // Values are matched to selected cells by position: value i goes to the row of
                    // selected cell i. Math.Min drops whichever side is longer, so five selected
                    // cells and three lines update only the first three rows.
                    var rows = MainDataGrid.SelectedCells.Select(x => x.Item as PressureWaveformTableRow).ToArray();
                    var count = Math.Min(rows.Length, column.Length);
                    
                    // The target is the active unit, not the selected column. ADC values are cast
                    // to ushort, so a pasted 12.7 becomes 12.
                    switch(EditMode)
                    {
                        case PressureWaveformTableEditMode.ADC:
                            for(int i = 0; i < count; i++)
                            {
                                rows[i].ADC = (ushort)column[i];
                            }
                            break;
                        case PressureWaveformTableEditMode.Electrical:
                            for(int i = 0; i < count; i++)
                            {
                                rows[i].Electrical = column[i];
                            }
                            break;
                        default:
                            for(int i = 0; i < count; i++)
                            {
                                rows[i].Bar = column[i];
                            }
                            break;
                    }
                }
    		}
    	}
    	
    	private bool TryParseForPasteOperation(out double[] column)
    	{
    		if(Clipboard.ContainsText())
    		{
    			// Any newline other than Environment.NewLine is not a separator. Empty lines are
    			// dropped, so the text "1.5", newline, "2", newline gives the values 1.5 and 2.
    			var lines = Clipboard.GetText().Split(new [] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
    			
    			if(lines != null && lines.Count() > 0)
    			{
    				column = new double[lines.Count()];
    				
    				for(int i = 0; i < column.Length; i++)
    				{
    					// Parsing uses the current culture. A single line that fails makes the
    					// whole paste fail, leaving the column null.
    					if(double.TryParse(lines[i].Trim(), out double result))
    					{
    					    column[i] = result;
    					}
    					else
    					{
    					    column = null;
    					    return false;
    					}
    				}
    				
                    return true;
    			}
    		}
    		
    		column = null;
    		return false;
    	}
    	
    	private bool CanExecuteOpenEditorCommand(object parameter)
    	{
    		// All three conditions must hold: the parameter must be a dialog operation, at least
    		// one cell must be selected, and the grid must be editable.
    		return (parameter is PressureWaveformTableEditorDialogOperation) && MainDataGrid.SelectedCells.Count > 0 && !MainDataGrid.IsReadOnly;
    	}
    	
    	private void ExecuteOpenEditorCommand(object parameter)
    	{
    		// The dialog is owned by the nearest parent Window, so it stays modal over the window
    		// that contains this control.
    		var inputForm = new PressureWaveformTableEditorDialog((PressureWaveformTableEditorDialogOperation)parameter) { Owner = this.GetVisualParentOrDefault<Window>() };
    		
    		if(inputForm.ShowDialog() == true)
    		{
    			// Each row is changed once, however many of its cells are selected. Only the
    			// active unit is changed, whichever columns are selected.
    			var rows = MainDataGrid.SelectedCells.Select(x => x.Item as PressureWaveformTableRow).Distinct().ToArray();
    			
                switch(EditMode)
                {
                    case PressureWaveformTableEditMode.ADC:
        				foreach(var row in rows)
        				{
            				// The dialog computes each new value from the row's current value. For
            				// ADC, the result is truncated to ushort, just as in Paste.
            				row.ADC = (ushort)inputForm.GetModifiedValue(row.ADC);
        				}
                        break;
                    case PressureWaveformTableEditMode.Electrical:
        				foreach(var row in rows)
        				{
            				row.Electrical = inputForm.GetModifiedValue(row.Electrical);
        				}
                        break;
                    default:
        				foreach(var row in rows)
        				{
            				row.Bar = inputForm.GetModifiedValue(row.Bar);
        				}
                        break;
                }
    		}
    	}
	}
}
