/*
 * Serializes a list of graphic objects as the data contract "GContainer" in namespace "Graphics".
 * The KnownType attributes tell DataContractSerializer which concrete classes may stand behind the
 * IGraphicObject elements.
 */
using System.Collections.Generic;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using System.Runtime.Serialization;

namespace d6YYliVL2mWoAmDTuF {
    /// <summary>
    /// If an object in the list has a concrete type missing from this list, serialization or
    /// deserialization throws a SerializationException.
    /// </summary>
    [DataContract(Name = "GContainer", Namespace = "Graphics")]
    [KnownType(typeof(GEllipse))]
    [KnownType(typeof(GMatrixGrid))]
    [KnownType(typeof(GPolyLine))]
    [KnownType(typeof(GPolygon))]
    [KnownType(typeof(GLabel))]
    [KnownType(typeof(GGroupbox))]
    [KnownType(typeof(GGrouping))]
    [KnownType(typeof(GTab))]
    [KnownType(typeof(GGroupScreen))]
    [KnownType(typeof(GNetControl))]
    [KnownType(typeof(GTrend))]
    [KnownType(typeof(GTrendScottPlot))]
    [KnownType(typeof(GUserObject))]
    [KnownType(typeof(GDocument))]
    [KnownType(typeof(GDateTimePicker))]
    [KnownType(typeof(GRectangle))]
    [KnownType(typeof(GMenu))]
    [KnownType(typeof(GLine))]
    [KnownType(typeof(GListBox))]
    [KnownType(typeof(GRadioButton))]
    [KnownType(typeof(GAlarm))]
    [KnownType(typeof(GBarGraph))]
    [KnownType(typeof(GPieGraph))]
    [KnownType(typeof(GButton))]
    [KnownType(typeof(GSlider))]
    [KnownType(typeof(GVideoPlayer))]
    [KnownType(typeof(GBrowserCtrl))]
    [KnownType(typeof(GScatterGraph))]
    [KnownType(typeof(GTextBox))]
    [KnownType(typeof(GLocation))]
    [KnownType(typeof(GSize))]
    [KnownType(typeof(GViewElement))]
    [KnownType(typeof(GComboBox))]
    [KnownType(typeof(GBitmap))]
    [KnownType(typeof(MultiTagViewer))]
    [KnownType(typeof(GCheckBox))]
    class GraphicContainer {
        [DataMember(Name = "GraphicObjects")]
        private List<IGraphicObject> graphicObjects;

        public void AddObject(IGraphicObject graphicObject) {
            graphicObjects.Add(graphicObject);
        }

        /// <summary>
        /// This returns the live list, not a copy, so changes the caller makes show up in the
        /// container.
        /// </summary>
        public List<IGraphicObject> GetGraphicObjects() {
            return this.graphicObjects;
        }

        public GraphicContainer() {
            this.graphicObjects = new List<IGraphicObject>();
        }
    }
}
