/*
 * Represents a chart element of the report editor as a data-contract object that holds a size, a
 * title, a name and a chart configuration. The constructor creates these parts, offers six chart
 * types, hooks each part's change events to this object's handlers and then applies default
 * values. ProcessPropertyChanged and ProcessPropertyChanging relay those events to the base
 * container's SetChanged and SetChanging. Clone and Dispose have to unhook, rehook or release the
 * same parts that this wiring connects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Controls.DataVisualization.Charting;
using Graphics.Objects;
using System.ComponentModel;
using Editors.PropertyObjects;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Shapes;
using Editors;
using WPFHelpers.Collections;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using Kernel.Helpers;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;

namespace ReportEditor.Objects
{
    /// <summary>
    /// The KnownType entries let the data contract serializer read and write these three brush
    /// types wherever they appear in the serialized graph under a more general declared type.
    /// </summary>
    [DataContract(Name="RChart",Namespace="ReportEditor")]
    [KnownType(typeof(RadialGradientBrush))]
    [KnownType(typeof(LinearGradientBrush))]
    [KnownType(typeof(SolidColorBrush))]
    public class RChart : AbstractPropertyContainer, ICloneable
    {
        [DataMember(Name="Size")]
        GSize size;
        [DataMember(Name="Title",IsRequired=false)]
        PropEdit title;
        [DataMember(Name="Name",IsRequired=false)]
        string name;
        [DataMember(Name="Config")]
        PropChartConfig config;

        /// <summary>
        /// This field has no DataMember attribute, so it is not serialized. Clone does not copy it
        /// and Dispose does not touch it.
        /// </summary>
        MyChart chart;
        

        /// <summary>
        /// This flag makes Dispose do its work only once. Any later call returns straight away.
        /// </summary>
        bool disposed = false;

        [Browsable(false)]
        public MyChart Chart
        {
            get { return chart; }
            set { chart = value; }
        }

        public RChart()
            : base()
        {
            this.size = new GSize();
            this.title = new PropEdit();
            this.name = "";
            this.config = new PropChartConfig();
            // The order of this list fixes each type's position. The default SelectedIndex of 1 in
            // SetDefaultValues therefore points at the second entry, StackedBar.
            List<string> options = new List<string>();
            options.Add(ChartTypes.Bar.ToString());
            options.Add(ChartTypes.StackedBar.ToString());
            options.Add(ChartTypes.Pie.ToString());
            options.Add(ChartTypes.Column.ToString());
            options.Add(ChartTypes.StackedColumn.ToString());
            options.Add(ChartTypes.Line.ToString());

            Config.ChartType.Options = options;
            Config.ShowChartType = Visibility.Visible;

            // SetNotificationChanges dereferences Size, Title and Config, so it must run after
            // those parts are created above.
            SetNotificationChanges();
            SetDefaultValues();
        }

        public RChart(string name)
            : this()
        {
            // The given name becomes both the visible title text and the stored name.
            this.title.Text = name;
            this.name = name;
        }

        private void SetDefaultValues()
        {
            // Each numeric dimension is paired with a tag expression holding the same value as
            // text, 250 for height and 300 for width, so the two stay consistent.
            Size._Height = 250d;
            Size._Width = 300d;
            Size._HeightTag.Expression = "250";
            Size._WidthTag.Expression = "300";
            Config.ChartType.SelectedIndex = 1;
        }

        /// <summary>
        /// This runs after the serializer has filled the data members. A document saved without
        /// Config or Series gets empty ones, so later code can dereference them. It also re-enables
        /// the size display tags.
        /// </summary>
        [OnDeserialized]
        void CompatibilityLayerReports(StreamingContext a)
        {
            if (Config == null)
            {
                Config = new PropChartConfig();
            }
            if (Config.Series == null)
            {
                Config.Series = new PHIObservableCollectionWpf<Serie>();
            }
            Size.DisplayWidthTag.IsEnabled = true;
            Size.DisplayHeightTag.IsEnabled = true;
        }

        /// <summary>
        /// Returns a fixed key that identifies this element type.
        /// </summary>
        public override string getIndex()
        {
            return "report-chart";
        }

        /// <summary>
        /// Size and Config first set up their own internal notifications before this object
        /// subscribes to them. Title is only subscribed to.
        /// </summary>
        public void SetNotificationChanges()
        {
            Size.SetNotificationChange();
            Size.RegisterOnPropertyChanged(ProcessPropertyChanged);
            Size.RegisterOnPropertyChanging(ProcessPropertyChanging);

            Title.RegisterOnPropertyChanged(ProcessPropertyChanged);
            Title.RegisterOnPropertyChanging(ProcessPropertyChanging);

            Config.SetNotificationChanges();

            Config.RegisterOnPropertyChanged(ProcessPropertyChanged);
            Config.RegisterOnPropertyChanging(ProcessPropertyChanging);

        }

        /// <summary>
        /// This mirrors SetNotificationChanges and must run against the same part instances that
        /// were hooked. Clone relies on it to detach the parts the constructor made before it
        /// replaces them.
        /// </summary>
        public void UnsetNotificationChanges()
        {
            Size.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            Size.UnregisterOnPropertyChanging(ProcessPropertyChanging);

            Title.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            Title.UnregisterOnPropertyChanging(ProcessPropertyChanging);

            Config.UnsetNotificationChanges();

            Config.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            Config.UnregisterOnPropertyChanging(ProcessPropertyChanging);

        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory(CategoryIndex.Configuration)]
        [AttributeDisplayName("DisplayName_GChartConfig")]
        [AttributeTooltip("PropertyGrid_Config_ChartConfiguration")]
        [AttributeDescription("Description_GChartConfig")]
        public PropChartConfig Config
        {
            get { return config; }
            set { config = value; }
        }


        [Order(7)]
        [ExpandableObject]
        [AttributeCategory("Category_Info")]
        [AttributeDescription("Description_Size")]
        [AttributeTooltip("PropertyGrid_Info_Size")]
        [IsChildCategorized(false)]
        [AttributeDisplayName("DisplayName_Size")]
        [OrderCategory(CategoryIndex.Info)]
        public GSize Size
        {
            get { return size; }
            set { size = value; }
        }

        [AttributeTooltip("PropertyGrid_Config_ChartTitle")]
        [AttributeDescription("Description_Title")]
        [AttributeDisplayName("DisplayName_Title")]
        [Order(0)]
        [AttributeCategory("Category_Info")]
        [OrderCategory(CategoryIndex.Info)]
        public PropEdit Title
        {
            get { return title; }
            set { title = value; }
        }

        [Browsable(false)]
        public string Name
        {
            get { return name; }
            set { name = value; }

        }

        public void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any event whose sender is the Title part is reported as "Title". Events from every
            // other sender pass their own property name through unchanged, whichever of these
            // branches they take.
            if(sender == Title) SetChanged("Title");
            else if(e.PropertyName == "Expression") SetChanged(e.PropertyName);
            else if(e.PropertyName == "Width") SetChanged(e.PropertyName);
            else if(e.PropertyName == "Height") SetChanged(e.PropertyName);
            else
            {
                SetChanged(e.PropertyName);             
            }
        }


        public void ProcessPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Uses the same mapping as ProcessPropertyChanged, so the changing and changed
            // notifications carry matching names.
            if (sender == Title)
            {
                SetChanging("Title");
            }
            else
            {
                SetChanging(e.PropertyName);
            }
        }


        #region ICloneable Members

        public virtual object Clone()
        {
            // Creating the clone through the runtime type keeps subclasses cloning as their own
            // type. The constructor has already set defaults and hooked notifications on its own
            // parts, and those parts are then replaced by copies. The copies are hooked to
            // this clone's handlers once the copies are in place.
            var clone = Activator.CreateInstance(this.GetType()) as RChart;
            clone.UnsetNotificationChanges();
            clone.Config = this.config.Clone() as PropChartConfig;
            clone.Title = this.title.Clone() as PropEdit;
            clone.Size = this.size.Clone() as GSize;
            clone.SetNotificationChanges();
            // Name is assigned after the notifications are rehooked. It is a plain field with no
            // handlers of its own.
            clone.Name = this.name.Clone() as string;
            return clone;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // A repeated call returns here without touching the parts or calling the base class
            // again.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Each part is disposed and its field set to null, and the null checks let
                // disposal go ahead when a part is already missing. From here on Size, Title and
                // Config return null.
                if (this.config != null)
                {
                    this.config.Dispose();
                    this.config = null;
                }

                if (this.size != null)
                {
                    this.size.Dispose();
                    this.size = null;
                }

                if (this.title != null)
                {
                    this.title.Dispose();
                    this.title = null;
                }

                this.name = null;
            }

            // The base class is disposed on the first call whether disposing is true or false. The
            // flag is set only after that call.
            base.Dispose(disposing);

            disposed = true;

        }
    }
}
