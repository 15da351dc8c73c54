namespace Obtanix.ToolKit.Tool
{
    /// <summary>
    /// Shows messages to the user.
    /// </summary>
    public interface IUserInteraction
    {
        void InformUser(string caption, string message);
    }

    public class UserInteractionProvider
    {
        /// <summary>
        /// Null while no user interface is attached.
        /// </summary>
        public IUserInteraction UserInteraction { get; set; }
    }
}
