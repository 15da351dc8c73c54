/*
 * Arithmetic choices for the table editor dialog: Equals, Add, Subtract, Multiply, Divide.
 */
namespace BelvoRo.Core.Views
{
    public enum PressureWaveformTableEditorDialogOperation
    {
        Equals,
        Add,
        Subtract,
        Multiply,
        Divide
    }
}
