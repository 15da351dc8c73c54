using System.Drawing;

namespace Obtanix.Automation.Properties
{
    /// <summary>
    /// Automation's resources: the tray icon (ToolKit), a blank 16 x 16 icon.
    /// </summary>
    internal static class Resources
    {
        private static Icon _toolKit;

        internal static Icon ToolKit
        {
            get
            {
                if (_toolKit == null)
                {
                    using (var bitmap = new Bitmap(16, 16))
                    {
                        _toolKit = Icon.FromHandle(bitmap.GetHicon());
                    }
                }
                return _toolKit;
            }
        }
    }
}
