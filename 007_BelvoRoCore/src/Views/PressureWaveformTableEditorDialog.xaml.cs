/*
 * A dialog holds an arithmetic operation and an operand (Value), and callers apply both to their
 * own numbers through GetModifiedValue. The operation is set at construction or changed later
 * through SetOperationCommand, whose parameter must be an operation value. OK confirms unless the
 * choice is a division by zero, and Cancel always returns false. The default operation, Equals,
 * has no case in the switch, so it replaces the input with Value.
 */
using System.Windows;
using System.Windows.Input;
using MotoSim.Common.Commands;

namespace BelvoRo.Core.Views
{
    public partial class PressureWaveformTableEditorDialog
    {
        #region DP: Operation - read-only

        /// <summary>
        /// This is a read-only key, so only this class can set Operation: through the constructor
        /// or the command.
        /// </summary>
        public static readonly DependencyPropertyKey OperationProperty = DependencyProperty.RegisterReadOnly(
            nameof(Operation), typeof (PressureWaveformTableEditorDialogOperation), typeof (PressureWaveformTableEditorDialog),
            new PropertyMetadata(PressureWaveformTableEditorDialogOperation.Equals));

        public PressureWaveformTableEditorDialogOperation Operation
        {
            // A read-only registration is read through the key's DependencyProperty, while writes
            // go through the key itself.
            get { return (PressureWaveformTableEditorDialogOperation)GetValue(OperationProperty.DependencyProperty); }
            private set { SetValue(OperationProperty, value); }
        }

        #endregion

        #region DP: Value - read-write

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
        nameof(Value), typeof (double), typeof (PressureWaveformTableEditorDialog), new PropertyMetadata(2.0));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion

        private ICommand mSetOperationCommand;

        public ICommand SetOperationCommand => mSetOperationCommand;

        public PressureWaveformTableEditorDialog()
        {
            InitializeComponent();

            // Binding a button's CommandParameter to an operation enables it, and any other
            // parameter type disables it.
            mSetOperationCommand = new RelayCommand(param => ExecuteSetOperationCommand(param), param => CanExecuteSetOperationCommand(param));
        }

        public PressureWaveformTableEditorDialog(PressureWaveformTableEditorDialogOperation operation) : this()
        {
            Operation = operation;
        }

        private bool CanExecuteSetOperationCommand(object parameter)
        {
            // A null or non-operation parameter gives false.
            return parameter is PressureWaveformTableEditorDialogOperation;
        }

        private void ExecuteSetOperationCommand(object parameter)
        {
            if (parameter is PressureWaveformTableEditorDialogOperation)
            {
                Operation = (PressureWaveformTableEditorDialogOperation) parameter;
            }
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            // For example, Divide with Value 0.0 yields false, the same result as Cancel, while
            // Divide with 4.0 or any other operation yields true.
            DialogResult = Operation != PressureWaveformTableEditorDialogOperation.Divide || !Value.Equals(0.0);
            Close();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        public double GetModifiedValue(double value)
        {
            switch (Operation)
            {
                case PressureWaveformTableEditorDialogOperation.Add: return value + Value;
                case PressureWaveformTableEditorDialogOperation.Subtract: return value - Value;
                case PressureWaveformTableEditorDialogOperation.Multiply: return value*Value;
                // OnOK refuses a zero divisor, so a confirmed Divide never has Value equal to 0.0.
                case PressureWaveformTableEditorDialogOperation.Divide: return value/Value;
                // For example, with Equals, input 5 and Value 2, this returns 2.
                default: return Value;
            }
        }
    }
}
