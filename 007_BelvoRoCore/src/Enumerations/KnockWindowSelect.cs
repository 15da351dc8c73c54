/*
 * Selects one knock window: None, twenty cylinder windows or twenty reference windows, each with a
 * Description used as its label. Values follow declaration order, so None is 0, Cylinder01 through
 * Cylinder20 are 1 to 20, and ReferenceWindow01 through ReferenceWindow20 are 21 to 40.
 */
using BelvoRo.Core.Attributes;
using System.ComponentModel;

namespace BelvoRo.Core.Enumerations
{
    public enum KnockWindowSelect
    {
        /// <summary>
        /// None is the zero default, so a selection that was never set reads as no window.
        /// </summary>
        [Description("None")]
        None,

        /// <summary>
        /// Cylinder members match their numbers: CylinderNN has the underlying value NN, so
        /// Cylinder07 is 7. Inserting or reordering members would shift these values for every
        /// later entry.
        /// </summary>
        [Description("Cylinder 01")]
        Cylinder01,
        [Description("Cylinder 02")]
        Cylinder02,
        [Description("Cylinder 03")]
        Cylinder03,
        [Description("Cylinder 04")]
        Cylinder04,
        [Description("Cylinder 05")]
        Cylinder05,
        [Description("Cylinder 06")]
        Cylinder06,
        [Description("Cylinder 07")]
        Cylinder07,
        [Description("Cylinder 08")]
        Cylinder08,
        [Description("Cylinder 09")]
        Cylinder09,
        [Description("Cylinder 10")]
        Cylinder10,
        [Description("Cylinder 11")]
        Cylinder11,
        [Description("Cylinder 12")]
        Cylinder12,
        [Description("Cylinder 13")]
        Cylinder13,
        [Description("Cylinder 14")]
        Cylinder14,
        [Description("Cylinder 15")]
        Cylinder15,
        [Description("Cylinder 16")]
        Cylinder16,
        [Description("Cylinder 17")]
        Cylinder17,
        [Description("Cylinder 18")]
        Cylinder18,
        [Description("Cylinder 19")]
        Cylinder19,
        [Description("Cylinder 20")]
        Cylinder20,

        /// <summary>
        /// Reference windows carry on the numbering after the cylinders, so ReferenceWindowNN
        /// equals NN plus 20; ReferenceWindow05 is 25, for example.
        /// </summary>
        [Description("Reference Window 01")]
        ReferenceWindow01,
        [Description("Reference Window 02")]
        ReferenceWindow02,
        [Description("Reference Window 03")]
        ReferenceWindow03,
        [Description("Reference Window 04")]
        ReferenceWindow04,
        [Description("Reference Window 05")]
        ReferenceWindow05,
        [Description("Reference Window 06")]
        ReferenceWindow06,
        [Description("Reference Window 07")]
        ReferenceWindow07,
        [Description("Reference Window 08")]
        ReferenceWindow08,
        [Description("Reference Window 09")]
        ReferenceWindow09,
        [Description("Reference Window 10")]
        ReferenceWindow10,
        [Description("Reference Window 11")]
        ReferenceWindow11,
        [Description("Reference Window 12")]
        ReferenceWindow12,
        [Description("Reference Window 13")]
        ReferenceWindow13,
        [Description("Reference Window 14")]
        ReferenceWindow14,
        [Description("Reference Window 15")]
        ReferenceWindow15,
        [Description("Reference Window 16")]
        ReferenceWindow16,
        [Description("Reference Window 17")]
        ReferenceWindow17,
        [Description("Reference Window 18")]
        ReferenceWindow18,
        [Description("Reference Window 19")]
        ReferenceWindow19,
        [Description("Reference Window 20")]
        ReferenceWindow20,
    }
}
