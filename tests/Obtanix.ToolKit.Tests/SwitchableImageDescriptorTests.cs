/*
 * Checks how a switchable image descriptor maps parameter values to images. Its image keys come
 * from the bound parameter's type: enumeration element names in declared order, or True and False
 * for a boolean. Parameters of other types are refused. Mappings set under the else key go to
 * ElseImage and stay out of Images. Once the descriptor is a child of a node whose services hold
 * the device applications, renaming it to an unknown parameter throws and keeps the old name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Obtanix.DataAccess;
using Obtanix.Sid.Descriptors;
using Obtanix.ToolKit.ImageRepresentations;
using Obtanix.ToolKit.Tool;
using Obtanix.ToolKit.ToolGraph;
using Xunit;

namespace Obtanix.ToolKit.Tests
{
    public class SwitchableImageDescriptorTests
    {
        /// <summary>
        /// Read-only boolean parameter descriptor, also used by the deserializer tests.
        /// </summary>
        internal static ParameterDescriptor Boolean(string name)
        {
            return new ParameterDescriptor(name, null, null, Access.ReadOnly, false, new BooleanDescriptor(), 0, 0, null, null, null, null, null, null);
        }

        /// <summary>
        /// One-byte 1x1 image named "i" plus its byte, so Image(2) is "i2" and assertions can tell
        /// which image landed where.
        /// </summary>
        static SerializableImage Image(byte b)
        {
            return new SerializableImage(new[] { b }, "i" + b, 1, 1);
        }

        [Fact]
        public void PicksTheImageOfTheValueAndKeepsTheElseImageApart()
        {
            var enumeration = new EnumerationDescriptor(new[] { new EnumerationDescriptor.EnumerationElement("Off", 0), new EnumerationDescriptor.EnumerationElement("On", 1) });
            var descriptor = new SwitchableImageDescriptor(new ToolParameterName(null, new ParameterName("Mode")),
                new ParameterDescriptor("Mode", null, null, Access.ReadOnly, false, new EnumeratedIntegerDescriptor(enumeration), 0, 0, null, null, null, null, null, null));
            // Keys follow the enumeration's element order, Off then On, before any images are set.
            Assert.Equal(new[] { "Off", "On" }, descriptor.Images.Keys);

            // The else entry is split off: "On" maps to i2 in Images, and i3 becomes ElseImage
            // without being a key.
            descriptor.ImageMappings = new Dictionary<string, SerializableImage> { { "Off", Image(1) }, { "On", Image(2) }, { SwitchableImageDescriptor.ElseString, Image(3) } };

            Assert.Equal("i2", descriptor.Images["On"].Name);
            Assert.Equal("i3", descriptor.ElseImage.Name);
            Assert.False(descriptor.Images.ContainsKey(SwitchableImageDescriptor.ElseString));
        }

        [Fact]
        public void OnlyBooleanAndEnumeratedParametersCanSwitchImages()
        {
            Assert.Equal(new[] { "True", "False" }, new SwitchableImageDescriptor(new ToolParameterName(null, new ParameterName("Lamp")), Boolean("Lamp")).Images.Keys);
            // A plain 16-bit integer parameter has no finite value set to switch on, and the
            // constructor throws.
            Assert.Throws<ArgumentException>(() => new SwitchableImageDescriptor(new ToolParameterName(null, new ParameterName("Speed")),
                new ParameterDescriptor("Speed", null, null, Access.ReadOnly, false, new IntegerDescriptor(16, false), 0, 0, null, null, null, null, null, null)));
        }

        [Fact]
        public void AParameterNameTheDeviceApplicationsDoNotKnowIsRefused()
        {
            var services = new ServiceContainer();
            services.AddService(typeof(DeviceApplications), new DeviceApplications(new[] { Boolean("Lamp"), Boolean("Horn") }));
            // The node carries the services; adding the descriptor as its child is what lets the
            // ParameterName setter check names against DeviceApplications.
            var page = new Node { ServiceProvider = services };
            var descriptor = new SwitchableImageDescriptor(new ToolParameterName(null, new ParameterName("Lamp")), Boolean("Lamp"));
            page.AddChild(descriptor);

            descriptor.ParameterName = new ParameterName("Horn");
            // "Siren" is unknown, so the setter throws, and the following assertion shows the name
            // stays "Horn".
            Assert.Equal("Invalid ParameterName", Assert.Throws<ArgumentException>(() => descriptor.ParameterName = new ParameterName("Siren")).Message);
            Assert.Equal("Horn", descriptor.ParameterName.EscapedName);
        }
    }
}
