/*
 * Describes a tool-panel image control that shows one image per value of a Boolean or enumerated
 * parameter, plus an else image for values that have no mapping. Images are kept in a map keyed by
 * value name, either enumeration element names or Boolean.TrueString and Boolean.FalseString, and
 * the else image is kept apart; ImageMappings merges the two under the "Else" key. Editable
 * properties build an edit operation holding the old and new value, then apply the change and
 * signal it with that operation. Serialization reads the current layout and several older stream
 * versions, and images that arrive without a document serialization context are registered in the
 * document image repository. Specify hands the whole configuration to a graph renderer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using Obtanix.DataAccess;
using Obtanix.Localize;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;
using Obtanix.ToolKit.ImageRepresentations;
using Obtanix.ToolKit.Search;
using Obtanix.ToolKit.Tool.Serialization;
using Obtanix.ToolKit.Tool.UndoRedo;
using Obtanix.ToolKit.ToolGraph;
using Obtanix.Utility;
using SerializableImage = Obtanix.ToolKit.ImageRepresentations.SerializableImage;

namespace Obtanix.ToolKit.Tool
{
    [Serializable]
    public class SwitchableImageDescriptor : Node, IControlDescriptor, ISpecificationChangeListener, IParameterAssociate, IDeviceAssociate, ICompatibleTypesFilterProvider
    {
        #region Fields
        /// <summary>
        /// Defaults to a 32 by 32 rectangle at the origin until Location or Size is set.
        /// </summary>
        Rectangle _bounds = new Rectangle(0,0,32,32);
        ToolParameterName _toolParameterName;
        /// <summary>
        /// A null value means no image has been chosen yet for that parameter value.
        /// </summary>
        Dictionary<string, SerializableImage> _images = new Dictionary<string, SerializableImage>();
        SerializableImage _elseImage;
        bool _updateContinuously;
        /// <summary>
        /// Reserved key under which ImageMappings exposes the else image alongside the value
        /// images.
        /// </summary>
        public const string ElseString = "Else";
        #endregion

        #region Constructors
        /// <summary>
        /// Used by DeepCopy: the copy gets its own dictionary and a new ToolParameterName built
        /// from the source's, so changing the name or the map entries on the copy does not change
        /// the source.
        /// </summary>
        SwitchableImageDescriptor(SwitchableImageDescriptor descriptor)
        {
            _bounds = descriptor._bounds;
            _toolParameterName = new ToolParameterName(descriptor._toolParameterName);
            foreach (KeyValuePair<string, SerializableImage> kvp in descriptor._images)
                _images.Add(kvp.Key, kvp.Value);
            _elseImage = descriptor._elseImage;
            _updateContinuously = descriptor._updateContinuously;
            // The copy's help child is built from the source's help information and the copy's own
            // parameter name.
            AddChild(new SidHelpInformationDescriptor(descriptor.HelpInformation, _toolParameterName));
        }

        public SwitchableImageDescriptor(ToolParameterName toolParameterName, ParameterDescriptor parameterDescriptor)
        {
            // Seeding the map throws ArgumentException for any data type other than enumerated
            // integer or Boolean, so construction stops before any other state is set.
            InitializeImages(parameterDescriptor);
            // Must be assigned before SetParameterDescriptor, which builds the help child from it.
            _toolParameterName = toolParameterName;
            SetParameterDescriptor(parameterDescriptor);
        }

        /// <summary>
        /// Chooses a stream layout from the kind of context and its Version, then reads the update
        /// flag, the parameter name and, for old streams, adds a help child.
        /// </summary>
        protected SwitchableImageDescriptor(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            _bounds = info.Get<Rectangle>("Bounds");

            ToolKitDocumentSerializationContext serializationContext = context.Context as ToolKitDocumentSerializationContext;
            // A context that is absent, or not a ToolKitDocumentSerializationContext, is read with
            // the current key names.
            if (serializationContext == null)
            {
                _images = info.Get<Dictionary<string, SerializableImage>>("_images");
                SerializableImage elseImage = info.Get<SerializableImage>("_elseImage");
                // The else image is registered in the repository at once; the map entries are
                // registered later in OnDeserialized, because a deserialized Dictionary is not
                // populated until its OnDeserialization runs.
                if (elseImage != null) _elseImage = ToolDocument.ImageRepository.Add(elseImage);
            }
            else if (serializationContext.Version >= 61)
            {
                // From version 61 on, the keys match those GetObjectData writes, and the values
                // are used as stored without registration.
                _images = info.Get<Dictionary<string, SerializableImage>>("_images");
                _elseImage = info.Get<SerializableImage>("_elseImage");
            }
            else if (serializationContext.Version > 24)
            {
                // For versions 25 to 60 the images are stored as a count plus numbered entries;
                // for example ImagesCount 2 reads EnumElementName0 with Image0 and
                // EnumElementName1 with Image1.
                int imagesCount = info.GetInt32("ImagesCount");
                for (int i = 0; i < imagesCount; ++i)
                {
                    string name = info.GetString("EnumElementName" + i);
                    _images.Add(name, serializationContext.LegacyUIDeserializer.DeserializeImage("Image" + i, info, serializationContext));
                }
                _elseImage = serializationContext.LegacyUIDeserializer.DeserializeImage("_toolKitImage.ElseImage", info, serializationContext);
            }
            else if (serializationContext.Version > 21)
            {
                // Versions 22 to 24 and versions up to 21 both take this legacy path: the
                // deserializer fills the map through the callback, and the else image is read from
                // its old key.
                serializationContext.LegacyUIDeserializer.DeserializeSwitchableImageImages(this, images => _images = images, info, serializationContext);
                _elseImage = serializationContext.LegacyUIDeserializer.DeserializeImage("_toolKitImage.ElseImage", info, serializationContext);
            }
            else
            {
                serializationContext.LegacyUIDeserializer.DeserializeSwitchableImageImages(this, images => _images = images, info, serializationContext);
                _elseImage = serializationContext.LegacyUIDeserializer.DeserializeImage("_toolKitImage.ElseImage", info, serializationContext);
            }

            // The flag is read from the stream only when there is no document context or the
            // version is above 29; older streams default to true.
            if (serializationContext == null || serializationContext.Version > 29)
            {
                _updateContinuously = info.GetBoolean("_updateContinuously");
            }
            else
            {
                _updateContinuously = true;
            }

            // The name is stored either as a ToolParameterName or as a bare ParameterName, which
            // is wrapped here with a null device name.
            if (info.CanGetValue("_toolKitImage.ParameterName", typeof(ToolParameterName)))
                _toolParameterName = (ToolParameterName)info.GetValue("_toolKitImage.ParameterName", typeof(ToolParameterName));
            else
                _toolParameterName = new ToolParameterName((DeviceName)null, (ParameterName)info.GetValue("_toolKitImage.ParameterName", typeof(ParameterName)));

            // For streams older than version 65 a help child is added with UseSidDescription
            // turned off.
            if (serializationContext != null && serializationContext.Version < 65)
                AddChild(new SidHelpInformationDescriptor(_toolParameterName){ UseSidDescription = false });
        }

        /// <summary>
        /// Runs after the whole object graph is deserialized, and acts only when the context is
        /// null.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            if (context.Context == null)
            {//if the context is null then this descriptor is deserializing because of the user clicking 'insert' or 'paste'
                // Completes the dictionary explicitly before it is enumerated; each non-null image
                // is then replaced by the instance returned from ImageRepository.Add, and null
                // entries stay null.
                _images.OnDeserialization(null);
                Dictionary<string, SerializableImage> newImages = new Dictionary<string, SerializableImage>();
                foreach (var pair in _images)
                    newImages.Add(pair.Key, (pair.Value != null) ? ToolDocument.ImageRepository.Add(pair.Value) : null);
                _images = newImages;           
            }
        }

        /// <summary>
        /// Writes the layout that the version 61 and context-free branches of the deserialization
        /// constructor read back.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Bounds", _bounds);
            info.AddValue("_updateContinuously", _updateContinuously);
            info.AddValue("_images",  _images);
            info.AddValue("_toolKitImage.ParameterName", _toolParameterName);
            info.AddValue("_elseImage", _elseImage);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Adds one null entry per possible value: each enumeration element name, or the two
        /// Boolean strings for both BooleanDescriptor and BitFieldBooleanDescriptor.
        /// </summary>
        void InitializeImages(ParameterDescriptor parameterDescriptor)
        {
            if (parameterDescriptor.DataTypeDescriptor is EnumeratedIntegerDescriptor)
            {
                foreach (EnumerationDescriptor.EnumerationElement element in
                    ((EnumeratedIntegerDescriptor)parameterDescriptor.DataTypeDescriptor).Enumeration.Elements)
                    _images.Add(element.Name, null);
            }
            else if (parameterDescriptor.DataTypeDescriptor is BitFieldBooleanDescriptor
                || parameterDescriptor.DataTypeDescriptor is BooleanDescriptor)
            {
                foreach (var s in new[]{Boolean.TrueString, Boolean.FalseString})
                    _images.Add(s, null);
            }
            else
                throw new ArgumentException("Invalid data type for Image");
        }

        #endregion

        #region Properties

        public string DefaultPropertyName
        {
            get { return "ParameterName"; }
        }

        public ParameterName ParameterName
        {
            get
            {
                return _toolParameterName.ParameterName;
            }
            set
            {
                // Setting the current name again returns early, with no lookup and no edit
                // operation.
                if (_toolParameterName.ParameterName.Equals(value))
                    return;
                ToolParameterName toolParameterName = new ToolParameterName(_toolParameterName.DeviceName, value);
                // The new name is resolved with the current device name; a name that does not
                // resolve throws before any state changes.
                ParameterDescriptor parameterDescriptor =
                    ((DeviceApplications)GetService(typeof(DeviceApplications))).ParameterDescriptor(toolParameterName);
                if (parameterDescriptor == null) throw new ArgumentException("Invalid ParameterName");
                SetParameterDescriptor(parameterDescriptor);
                // The operation captures the old name before the shared ToolParameterName is
                // changed in place.
                EditOperation<ParameterName> operation = new EditOperation<ParameterName>(
                    this, "ParameterName", _toolParameterName.ParameterName, value);
                _toolParameterName.ParameterName = value;
                this.SignalPropertyChanged(operation);
            }
        }

        public DeviceName DeviceName
        {
            get
            {
                return _toolParameterName.DeviceName;
            }
            set
            {
                // Unlike ParameterName, there is no equality check or lookup, so every assignment
                // records an edit operation.
                EditOperation<DeviceName> operation = new EditOperation<DeviceName>(
                    this, "DeviceName", _toolParameterName.DeviceName, value);
                _toolParameterName.DeviceName = value;
                this.SignalPropertyChanged(operation);
            }
        }

        public Point Location
        {
            get { return _bounds.Location; }
            set
            {
                // The operation stores the whole old and new rectangles, with the new one
                // combining the new location and the current size.
                EditBoundsOperation operation = new EditBoundsOperation(
                    this, "Location", _bounds, new Rectangle(value, Size));
                _bounds.Location = value;
                this.SignalPropertyChanged(operation);
            }
        }

        public Size Size
        {
            get { return _bounds.Size; }
            set
            {
                EditBoundsOperation operation = new EditBoundsOperation(
                    this, "Size", _bounds, new Rectangle(Location, value));
                _bounds.Size = value;
                this.SignalPropertyChanged(operation);
            }
        }

        public Dictionary<string, SerializableImage> Images
        {
            // The getter returns a copy, so changing it leaves the descriptor unchanged; changes
            // must go through the setter.
            get { return new Dictionary<string, SerializableImage>(_images); }
            set 
            {
                // The old dictionary object goes into the operation and a copy of value is stored,
                // so later changes to the caller's dictionary do not reach the descriptor.
                EditOperation<Dictionary<string, SerializableImage>> operation = new EditOperation<Dictionary<string, SerializableImage>>(
                    this, "Images", _images, value);
                _images = new Dictionary<string, SerializableImage>(value);
                this.SignalPropertyChanged(operation);
            }
        }

        /// <summary>
        /// Returns the BitmapImage corresponding to the given parameter value if there is one,
        /// otherwise returns null.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage GetBitmapImage(string parameterValue)
        {
            // The dictionary indexer throws KeyNotFoundException for a value that is not mapped,
            // so callers check the key first; a mapped key with no image gives null, and otherwise
            // the image is rendered at the current Size.
            return Images[parameterValue]?.GetBitmapImage(Size);
        }

        /// <summary>
        /// Returns the BitmapImage corresponding to the else string if there is one,
        /// otherwise returns null.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage GetElseBitmapImage()
        {
            // Null when no else image has been set; otherwise rendered at the current Size.
            return ElseImage?.GetBitmapImage(Size);
        }

        public SerializableImage ElseImage
        {
            get { return _elseImage; }
            set
            {
                EditImageOperation operation = new EditImageOperation(this, "ElseImage", _elseImage, value);
                _elseImage = value;
                this.SignalPropertyChanged(operation);
            }
        }

        public Dictionary<string, SerializableImage> ImageMappings
        {
            get
            {
                // For a Boolean map of True to A and False to null with else image E, the result
                // is True to A, False to null and Else to E.
                Dictionary<string, SerializableImage> images = new Dictionary<string, SerializableImage>();
                foreach (var pair in _images)
                    images.Add(pair.Key, pair.Value);
                images.Add(ElseString, _elseImage);
                return images;
            }
            set
            {
                // value must contain the ElseString key, since the indexer throws without it; that
                // key is removed from the passed dictionary itself before the rest becomes Images,
                // and two edit operations are signalled, the else image first.
                ElseImage = value[ElseString];
                value.Remove(ElseString);
                Images = value;
            }
        }

        public bool UpdateContinuously
        {
            get { return _updateContinuously; }
            set
            {
                EditOperation < bool > operation = new EditOperation<bool> (
                    this, "UpdateContinuously", _updateContinuously, value);
                _updateContinuously = value;
                this.SignalPropertyChanged (operation);
            }
        }

        public SidHelpInformationDescriptor HelpInformation
        {
            // The first child of that type; null until a help child has been added.
            get { return (SidHelpInformationDescriptor)Children.FirstOrDefault(child => child is SidHelpInformationDescriptor); }
        }

        public SearchableProperty HighlightedProperty
        {
            get { return null; }
            set { }
        }


        /// <summary>
        /// Hidden from property browsing; the filter admits parameter descriptors whose data type
        /// is Boolean or enumerated integer, and is built again on each read.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Func<IParameterDescriptor, bool> CompatibleDescriptorFilter
        {
            get
            {
                return CompatibleParameterDescriptorsProvider.FilterOnDataTypeDescriptor(new[]
                {
                    typeof(BooleanDescriptor),
                    typeof(EnumeratedIntegerDescriptor),
                });
            }
        }
        #endregion

        public IControlDescriptor DeepCopy()
        {
            return new SwitchableImageDescriptor(this);
        }

        public void SpecificationChanged(DeviceApplications deviceApplications, IUserMessages specificationChangedReport,
            System.ComponentModel.ISynchronizeInvoke synchronizingObject)
        {
            // The name is resolved again against the new specification; when it no longer
            // resolves, nothing changes.
            ParameterDescriptor parameterDescriptor = deviceApplications.ParameterDescriptor(_toolParameterName);
            if (parameterDescriptor != null) SetParameterDescriptor(parameterDescriptor);
        }

        /// <summary>
        /// Adds a help child bound to the current tool parameter name only when none exists, so
        /// repeated calls add at most one.
        /// </summary>
        void SetParameterDescriptor(ParameterDescriptor descriptor)
        {
            if (HelpInformation == null)
                AddChild(new SidHelpInformationDescriptor(_toolParameterName));
        }

        public override void Specify(IGraphRenderer formatter)
        {
            // Passes a copy of the value map and the else image separately, together with the
            // bounds and the shared flag.
            formatter.RenderToolKitImagePanel(_toolParameterName, Images, ElseImage, UpdateContinuously, Location, Size, IsShared);
        }

        /// <summary>
        /// The two help properties read HelpInformation when they are evaluated, so they need a
        /// help child to exist by then.
        /// </summary>
        public IEnumerable<SearchableProperty> GetSearchableProperties(Stack<Node> parents)
        {
            return new List<SearchableProperty>
            {
                new ParameterNameSearchableProperty(this, "ParameterName", () => ParameterName, value => ParameterName = value, "ImagesTreeXAML", new ToolGraphNodeSearchInfo(this, parents), SearchableProperty.PropertyCategory.ParameterName),
                new LocaliazedStringSearchableProperty(this, "Help Text", () => HelpInformation.Description, value => HelpInformation.Description = value, "ImagesTreeXAML", new ToolGraphNodeSearchInfo(this, parents), SearchableProperty.PropertyCategory.Help),
                new StringSearchableProperty(this, "Help Link", () => HelpInformation.HelpLink, value => HelpInformation.HelpLink = value, "ImagesTreeXAML", new ToolGraphNodeSearchInfo(this, parents), SearchableProperty.PropertyCategory.Help),
            };
        }
    }
}
