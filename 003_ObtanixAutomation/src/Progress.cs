/*
 * Progress report whose ToString returns Message alone, or null when Message is unset.
 */
namespace Obtanix.Automation 
{
    public struct Progress 
    {
        public string Message;
        public int Count;
        public int TotalCount;

        public override string ToString()
        {
            return Message;
        }
    }
}
