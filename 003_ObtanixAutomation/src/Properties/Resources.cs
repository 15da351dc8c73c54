// Written for this build: Automation's own resources, missing from the first commit. The tray icon (ToolKit) is not
// in the repository; it is a blank 16 x 16 placeholder.
using System.Drawing;

namespace Obtanix.Automation.Properties
{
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
