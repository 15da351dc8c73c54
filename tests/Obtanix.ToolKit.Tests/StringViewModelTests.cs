/*
 * Checks a string view bound to a device parameter. It shows the value read from the device,
 * writes a committed value back, takes help text from the parameter descriptor, and goes inactive
 * when the device is disposed. Each test builds the view through View. View wires services and a
 * registry and then makes the device available to that registry.
 */
using System.ComponentModel.Design;
using Obtanix.DataAccess;
using Obtanix.Sid.Descriptors;
using Obtanix.ToolKit.Tool;
using Xunit;

namespace Obtanix.ToolKit.Tests
{
    public class StringViewModelTests
    {
        /// <summary>
        /// Read-write string parameter; its description text is what the help test expects back.
        /// </summary>
        static readonly ParameterDescriptor Serial = new ParameterDescriptor("Serial", null, null, Access.ReadWrite, false, new StringDescriptor(), 0, 0,
            "Serial number of the unit", null, null, null, null, null);
        readonly SimulatedDevice _device = new SimulatedDevice();

        /// <summary>A view of the device's Serial, as a tool's host makes it: its services, the registry told of the device.</summary>
        StringViewModel View()
        {
            var services = new ServiceContainer();
            services.AddService(typeof(DeviceApplications), new DeviceApplications(new[] { Serial }));
            services.AddService(typeof(UserInteractionProvider), new UserInteractionProvider());
            var registry = new ParameterDocumentUserRegistry();
            var view = new StringViewModel(new StringViewDescriptor(new ToolParameterName(null, Serial.Name)), registry, () => NullParameterPollingGroup.Singleton, services);
            // The device gets its value before the registry hears of it, so the bound parameter
            // exists and UpdateValue can pull "SN-4711" into the view before it is returned.
            _device.SetValue(Serial.Name, "SN-4711");
            registry.ParameterDocumentAvailable(_device);
            view.Parameter.UpdateValue();
            return view;
        }

        [Fact]
        public void ShowsTheDevicesStringAndCommitsANewOne()
        {
            StringViewModel view = View();
            Assert.Equal("SN-4711", view.ParameterValue);
            Assert.Equal(ParameterStatus.Valued, view.Status);

            // The view is put into its editing state first; a successful commit must clear it
            // again, as the last assertion checks.
            view.IsUserChangingValue = true;
            Assert.True(view.CanCommitValue("SN-0815"));
            view.CommitValue("SN-0815");

            Assert.Equal("SN-0815", _device.GetValue(Serial.Name).AsString());
            Assert.False(view.IsUserChangingValue);
        }

        [Fact]
        public void HelpShowsTheDescriptionOfTheBoundParameterFromTheSid()
        {
            Assert.Equal("Serial number of the unit", View().HelpInformation.Description.ToString());
        }

        [Fact]
        public void WhenTheDevicesSessionEndsTheViewLetsGoOfItsParameter()
        {
            StringViewModel view = View();
            // Disposing the device ends its session, which must unbind the view's parameter and
            // drop its status to Inactive.
            _device.Dispose();

            Assert.Null(view.Parameter);
            Assert.Equal(ParameterStatus.Inactive, view.Status);
        }
    }
}
