// Stands in for the Obtanix SDK (Obtanix.Sid): the value of a logic manager: up to three inputs, each with a unary
// operator, joined by two binary operators, with on and off delays. Its text is those parts, comma-separated.
using System.Globalization;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Sid
{
    public class LogicManagerValue : TextValue
    {
        public enum UnaryOperator
        {
            None,
            Not
        }

        public enum BinaryOperator
        {
            None,
            And,
            Or,
            Xor
        }

        public LogicManagerValue(uint delayOn, uint delayOff, UnaryOperator unaryOperator, BinaryOperator firstOperator,
            UnaryOperator secondUnaryOperator, BinaryOperator secondOperator, UnaryOperator thirdUnaryOperator,
            string firstInput, string secondInput, string thirdInput, LogicManagerDescriptor documentDescriptor)
            : base(string.Join(",", delayOn.ToString(CultureInfo.InvariantCulture), delayOff.ToString(CultureInfo.InvariantCulture),
                unaryOperator, firstInput, firstOperator, secondUnaryOperator, secondInput, secondOperator, thirdUnaryOperator, thirdInput))
        {
        }
    }
}
