/*
 * Wraps a WPF Image element as a report object whose name, stretch choice, source file and size
 * are serialized through DataContract and edited in a property grid. When no element is attached,
 * the Image getter builds a new one from the serialized state; the constructor taking an Image,
 * and Update, attach an existing element and copy its state into the child property objects.
 * SetNotificationChanges subscribes to the stretch, source and size children, and
 * ProcessPropertyChanged pushes their edits onto the attached element before raising this
 * container's own change notification. Clone and Dispose manage those subscriptions and the child
 * objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Editors.PropertyObjects;
using Graphics;
using Graphics.Objects.Properties;
using Kernel.AppClient;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;

namespace ReportEditor.Objects
{
    /// <summary>
    /// The DataContract and DataMember names fix the serialized element names, and KnownType lets
    /// the serializer accept SolidColorBrush instances in the object graph.
    /// </summary>
    [DataContract(Name = "RImage", Namespace = "ReportEditor")]
    [KnownType(typeof(System.Windows.Media.SolidColorBrush))]
    public class RImage : AbstractPropertyContainer, ICloneable, ITooltip
    {
        /// <summary>
        /// The parameterless constructor sets this to "Image", and the Image getter uses
        /// "unamedImage" when it is null or empty.
        /// </summary>
        [DataMember(Name = "Name")]
        private string _name = "";

        /// <summary>
        /// Stretch is stored as a combo index: 0 means Fill and any other index means Uniform, in
        /// both the Image getter and ProcessPropertyChanged.
        /// </summary>
        [DataMember(Name = "Stretch")]
        private PropCombo _stretch = new PropCombo();

        [DataMember(Name = "Source")]
        private GBrowser _source = new GBrowser();

        /// <summary>
        /// Holds numeric _Height/_Width values plus _HeightTag/_WidthTag text expressions; wherever
        /// both are read, a nonzero parsed expression wins over the numeric value.
        /// </summary>
        [DataMember(Name = "Size")]
        private GSize _size = new GSize();

        /// <summary>
        /// Not a DataMember, so after deserialization this is null until the Image constructor or
        /// Update attaches an element; ImageStretch and every branch of ProcessPropertyChanged
        /// dereference it.
        /// </summary>
        private System.Windows.Controls.Image _image;

        /// <summary>
        /// Lets Dispose run its body only once.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Returns null when project settings turn tooltips off.
        /// </summary>
        [Browsable(false)]
        public string TooltipSourceFile => ProjectSettingsHandler.ShowTooltip ? StringTable.PropertyGrid_Config_SourceFile : null;

        [Browsable(false)]
        public System.Windows.Controls.Image Image
        {
            // An attached element is returned as is. Otherwise a new element is built on every
            // call and never stored in _image, so ProcessPropertyChanged does not reach it.
            get
            {
                if (_image != null)
                {
                    return _image;
                }

                var invalid = false;

                var image = new System.Windows.Controls.Image();

                var imageSource = new BitmapImage();

                // EndInit only runs when a UriSource was set without an exception; on failure the
                // returned element has no Source.
                imageSource.BeginInit();

                // DataContract deserialization skips constructors and field initializers, so a
                // child missing from the data arrives null and is recreated here.
                if (_source == null)
                {
                    _source = new GBrowser();
                }

                if (!string.IsNullOrEmpty(_source.SourceFile))
                {
                    // The full Path is tried first, then a file with the same name under
                    // Paths.ImagesPath; for example a missing C:\pics\logo.png falls back to
                    // Paths.ImagesPath + "logo.png", a plain concatenation, so ImagesPath must
                    // already end with a separator.
                    if (File.Exists(_source.Path))
                    {
                        try
                        {
                            imageSource.UriSource = new Uri(_source.Path);
                        }
                        catch
                        {
                            invalid = true;
                        }
                    }
                    else
                    {
                        var destImage = Path.GetFileName(_source.Path);
                        var tempImage = Paths.ImagesPath + destImage;

                        if (File.Exists(tempImage))
                        {
                            try
                            {
                                imageSource.UriSource = new Uri(tempImage);
                            }
                            catch
                            {
                                invalid = true;
                            }
                        }
                        else
                        {
                            invalid = true;
                        }
                    }
                }
                else
                {
                    // An empty SourceFile shows the icon from the install path as a placeholder.
                    imageSource.UriSource = new Uri(Paths.AppendInstallPath(@"Quamelin.ico"));
                }

                if (!invalid)
                {
                    imageSource.EndInit();

                    image.Source = imageSource;
                }
                else
                {
                    // The warning names only the file name, not the full path that failed.
                    var destFile = Path.GetFileName(_source.Path);

                    var msg = string.Format(StringTable.Report_Image_Error_Runtime, destFile);

                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.RuntimeHandler, msg);
                }

                if (_stretch == null || _stretch.SelectedIndex == 0)
                {
                    image.Stretch = System.Windows.Media.Stretch.Fill;
                }
                else
                {
                    image.Stretch = System.Windows.Media.Stretch.Uniform;
                }

                // A missing size defaults to 200 by 200, and the expressions are filled from those
                // numbers so later edits start from matching text.
                if (_size == null)
                {
                    _size = new GSize();

                    _size._Height = image.Height = 200;
                    _size._Width = image.Width = 200;

                    _size._HeightTag.Expression = _size._Height.ToString();
                    _size._WidthTag.Expression = _size._Width.ToString();
                }
                else
                {
                    double height = 0;
                    double width = 0;

                    // A failed parse leaves 0, so text such as "abc" and a literal "0" both fall
                    // back to the numeric field, e.g. _Height 150 gives a height of 150; no
                    // 20..1200 clamping is applied here.
                    double.TryParse(_size._HeightTag.Expression, out height);
                    double.TryParse(_size._WidthTag.Expression, out width);

                    if (height == 0)
                    {
                        height = _size._Height;
                    }

                    if (width == 0)
                    {
                        width = _size._Width;
                    }

                    image.Height = height;
                    image.Width = width;
                }

                image.Tag = "Image";

                image.Name = string.IsNullOrEmpty(_name) ? "unamedImage" : _name;

                // Anchoring top-left matches what the constructor and Update apply to an attached
                // element.
                image.HorizontalAlignment = HorizontalAlignment.Left;
                image.VerticalAlignment = VerticalAlignment.Top;

                return image;
            }
        }

        [Browsable(false)]
        public string Name
        {
            get => _name;
            set => _name = value;
        }

        /// <summary>
        /// Reads and writes the attached element directly, so it needs an element from the Image
        /// constructor or Update.
        /// </summary>
        [Browsable(false)]
        public System.Windows.Media.Stretch ImageStretch
        {
            get => _image.Stretch;
            set => _image.Stretch = value;
        }

        /// <summary>
        /// The two options are added in the order Fill, Uniform to match the index rule of the
        /// stretch field; handlers are registered last, once every child exists. Clone creates
        /// objects through this constructor.
        /// </summary>
        public RImage()
        {
            _name = @"Image";

            _source = new GBrowser();

            _size = new GSize();

            _stretch = new PropCombo();

            var opts = new List<string>();
            opts.Add(StringTable.Bitmap_StretchType_Fill);
            opts.Add(StringTable.Bitmap_StretchType_Uniform);

            _stretch.Options = opts;

            SetNotificationChanges();
        }

        public RImage(System.Windows.Controls.Image img)
        {
            _image = img;

            _name = _image.Name;

            _size._Height = _image.Height;

            _size._Width = _image.Width;

            Size._HeightTag.Expression = _image.Height.ToString();

            Size._WidthTag.Expression = _image.Width.ToString();

            AcceptedSizeValues();

            if (_image.Source is not null)
            {
                _source.SourceFile = Path.GetFileName(_image.Source.ToString());
            }

            if (_source is not null)
            {
                _source.SrcEnabled = true;
            }

            var opts = new List<string>();
            opts.Add(StringTable.Bitmap_StretchType_Fill);
            opts.Add(StringTable.Bitmap_StretchType_Uniform);

            _stretch.Options = opts;

            // Every stretch other than Fill, such as None or UniformToFill, is stored as index 1,
            // which the getter renders as Uniform.
            if (_image.Stretch == System.Windows.Media.Stretch.Fill)
            {
                _stretch.SelectedIndex = 0;
            }
            else
            {
                _stretch.SelectedIndex = 1;
            }

            _image.HorizontalAlignment = HorizontalAlignment.Left;
            _image.VerticalAlignment = VerticalAlignment.Top;

            // The handlers are not yet registered while the children are filled above, so those
            // assignments do not call ProcessPropertyChanged on this object.
            SetNotificationChanges();
        }

        /// <summary>
        /// Attaches another element to an existing object, repeating the constructor's copying
        /// apart from how the source path is kept.
        /// </summary>
        public void Update(System.Windows.Controls.Image img)
        {
            _image = img;

            _name = _image.Name;

            _size._Height = _image.Height;

            _size._Width = _image.Width;

            Size._HeightTag.Expression = _image.Height.ToString();

            Size._WidthTag.Expression = _image.Width.ToString();

            AcceptedSizeValues();

            // An image with no Source leaves SourceFile as it is, like the constructor.
            if (_image.Source is not null)
            {
                _source.SourceFile = _image.Source.ToString().Replace(@"file:///", @"");
            }

            _source.SrcEnabled = true;

            var opts = new List<string>();
            opts.Add(StringTable.Bitmap_StretchType_Fill);
            opts.Add(StringTable.Bitmap_StretchType_Uniform);

            _stretch.Options = opts;

            if (_image.Stretch == System.Windows.Media.Stretch.Fill)
            {
                _stretch.SelectedIndex = 0;
            }
            else
            {
                _stretch.SelectedIndex = 1;
            }

            _image.HorizontalAlignment = HorizontalAlignment.Left;
            _image.VerticalAlignment = VerticalAlignment.Top;

            SetNotificationChanges();
        }

        /// <summary>
        /// Limits both size expressions to numeric constants by rejecting string constants, double
        /// tag identifiers and reserved words; both attach paths call this right after filling the
        /// expressions.
        /// </summary>
        public void AcceptedSizeValues()
        {
            _size._HeightTag.AcceptNumericConstants = true;
            _size._HeightTag.AcceptStringConstants = false;
            _size._HeightTag.AcceptDoubleTagIdentifier = false;
            _size._HeightTag.AcceptReservedWords = false;

            _size._WidthTag.AcceptNumericConstants = true;
            _size._WidthTag.AcceptStringConstants = false;
            _size._WidthTag.AcceptDoubleTagIdentifier = false;
            _size._WidthTag.AcceptReservedWords = false;
        }

        /// <summary>
        /// The Order values 0 to 2 place Source, Stretch and Size in that order under the
        /// Category_Info grid category, and the attribute strings are keys for the displayed texts.
        /// </summary>
        [Order(0)]
        [AttributeDescription("Description_SrcFile")]
        [AttributeDisplayName("BitmapProperty_Header")]
        [AttributeCategory("Category_Info")]
        [AttributeTooltip("PropertyGrid_Config_SourceFile")]
        public GBrowser Source
        {
            get => _source;
            set => _source = value;
        }

        [Order(1)]
        [AttributeTooltip("PropertyGrid_Config_Stretch")]
        [AttributeDescription("Description_Stretch")]
        [AttributeDisplayName("DisplayName_Stretch")]
        [AttributeCategory("Category_Info")]
        public PropCombo Stretch
        {
            get => _stretch;
            // The setter does not subscribe to the new combo; only SetNotificationChanges
            // registers the handlers, and the Source and Size setters behave the same way.
            set
            {
                if (_stretch == value)
                {
                    return;
                }

                _stretch = value;
            }
        }

        [ExpandableObject]
        [Order(2)]
        [IsChildCategorized(false)]
        [AttributeTooltip("PropertyGrid_Info_Size")]
        [AttributeDescription("Description_Size")]
        [AttributeDisplayName("DisplayName_Size")]
        [AttributeCategory("Category_Info")]
        public GSize Size
        {
            get => _size;
            set => _size = value;
        }

        /// <summary>
        /// Dispatches on the property name raised by any child, applies it to the attached element,
        /// and always forwards the name through SetChanged, including names no branch handles.
        /// </summary>
        public void ProcessPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // SelectedIndex is raised by the stretch combo.
            if (e.PropertyName == @"SelectedIndex")
            {
                if (_stretch.SelectedIndex != 0)
                {
                    ImageStretch = System.Windows.Media.Stretch.Uniform;
                }
                else
                {
                    ImageStretch = System.Windows.Media.Stretch.Fill;
                }
            }
            else if (e.PropertyName == @"SourceFile")
            {
                string srcImage;

                if (_image.Source is null)
                {
                    srcImage = "";
                }
                else
                {
                    srcImage = _image.Source.ToString().Replace(@"file:///", @"");
                }

                var img = new BitmapImage();

                img.BeginInit();

                // A new Path that throws while building the Uri falls back to the previous source.
                // When there is no previous source, the image is left without one.
                if (!string.IsNullOrEmpty(_source.SourceFile))
                {
                    try
                    {
                        img.UriSource = new Uri(_source.Path);
                    }
                    catch
                    {
                        if (!string.IsNullOrEmpty(srcImage))
                        {
                            img.UriSource = new Uri(srcImage);
                        }
                    }
                }
                else
                {
                    img.UriSource = new Uri(Paths.AppendInstallPath(@"Quamelin.ico"));
                }

                if (img.UriSource is not null)
                {
                    img.EndInit();

                    _image.Source = img;
                }
            }
            else if (e.PropertyName == @"Expression" || e.PropertyName == @"Width" || e.PropertyName == @"Height")
            {
                double height = 0;
                double width = 0;

                if (double.TryParse(_size._HeightTag.Expression, out height))
                {
                    if (height < 20)
                    {
                        height = 20;
                    }

                    _image.Height = height;
                }
                else
                {
                    _size._HeightTag.Expression = _image.Height.ToString();
                }

                if (double.TryParse(_size._WidthTag.Expression, out width))
                {
                    if (width > 1200)
                    {
                        width = 1200;
                    }

                    if (width < 20)
                    {
                        width = 20;
                    }

                    _image.Width = width;
                }
                else
                {
                    _size._WidthTag.Expression = _image.Width.ToString();
                }
            }

            SetChanged(e.PropertyName);
        }

        /// <summary>
        /// Forwards the child's pending change unchanged, so each child edit raises SetChanging
        /// here before SetChanged.
        /// </summary>
        public void ProcessPropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            SetChanging(e.PropertyName);
        }

        /// <summary>
        /// Registers both handlers on all three children, with _size setting up its own
        /// notifications before this object subscribes; it must run again whenever the children are
        /// replaced, as Clone does.
        /// </summary>
        public void SetNotificationChanges()
        {
            _stretch.RegisterOnPropertyChanged(ProcessPropertyChanged);
            _stretch.RegisterOnPropertyChanging(ProcessPropertyChanging);

            _source.RegisterOnPropertyChanged(ProcessPropertyChanged);
            _source.RegisterOnPropertyChanging(ProcessPropertyChanging);

            _size.SetNotificationChange();

            _size.RegisterOnPropertyChanged(ProcessPropertyChanged);
            _size.RegisterOnPropertyChanging(ProcessPropertyChanging);
        }

        /// <summary>
        /// Removes the same handlers SetNotificationChanges adds; Clone calls it so the default
        /// children made by the constructor stop calling into the clone.
        /// </summary>
        public void UnsetNotificationChanges()
        {
            _stretch.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            _source.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            _size.UnregisterOnPropertyChanging(ProcessPropertyChanging);

            _stretch.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            _source.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            _size.UnregisterOnPropertyChanged(ProcessPropertyChanged);
        }

        /// <summary>
        /// Raises a TooltipName change so bound tooltips are read again.
        /// </summary>
        public void UpdateTooltip()
        {
            SetChanged("TooltipName");
        }

        /// <summary>
        /// Returns the help page name for this object type.
        /// </summary>
        public override string getIndex()
        {
            return "ReportImage.html";
        }

        /// <summary>
        /// Activator keeps the runtime type for derived classes. Going through the parameterless
        /// constructor gives fresh defaults; its handlers move from the default children to the
        /// cloned children set below.
        /// </summary>
        public virtual object Clone()
        {
            // Activator needs a public parameterless constructor on whatever derived type is
            // cloned.
            var img = (RImage) Activator.CreateInstance(GetType());
            img.UnsetNotificationChanges();

            img._stretch = _stretch.Clone() as PropCombo;
            // The index is set from this object after cloning, so the clone starts on the same
            // stretch choice whatever PropCombo.Clone copies.
            img._stretch.SelectedIndex = _stretch.SelectedIndex;

            img._source = _source.Clone() as GBrowser;
            img._size = _size.Clone() as GSize;

            // _image is not copied, so the clone has no attached element until Update is called,
            // and its Image getter builds from the copied state.
            img._name = _name.Clone() as string;
            img.SetNotificationChanges();

            return img;
        }

        /// <summary>
        /// Disposes and clears each child; the attached element is released on its dispatcher
        /// thread only when that thread's state is exactly Running, since the switch has no other
        /// case, and otherwise _image keeps its reference.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                if (_source is not null)
                {
                    _source.Dispose();
                    _source = null;
                }

                if (_stretch != null)
                {
                    _stretch.Dispose();
                    _stretch = null;
                }

                if (_size != null)
                {
                    _size.Dispose();
                    _size = null;
                }

                if (_image != null)
                {
                    var t = _image.Dispatcher.Thread;

                    if (t.IsAlive)
                    {
                        switch (t.ThreadState)
                        {
                            case System.Threading.ThreadState.Running:
                                // Invoke runs the release synchronously on the element's own
                                // dispatcher thread, as WPF objects require. A stream behind the
                                // bitmap is closed unless it is an RStream, which is left open.
                                _image.Dispatcher.Invoke(delegate
                                {
                                    if (_image == null)
                                    {
                                        return;
                                    }

                                    var r = _image.Source as BitmapImage;

                                    if (r != null)
                                    {
                                        if (r.StreamSource != null)
                                        {
                                            if (r.StreamSource is not RStream)
                                            {
                                                r.StreamSource.Close();
                                                r.StreamSource.Dispose();
                                            }
                                        }
                                    }

                                    _image.Source = null;
                                    _image = null;
                                });
                                break;
                        }
                    }
                }

                _name = null;
            }

            // The base Dispose runs on the first call whether or not disposing is true, and
            // _disposed is set only afterwards.
            base.Dispose(disposing);

            _disposed = true;
        }
    }
}
