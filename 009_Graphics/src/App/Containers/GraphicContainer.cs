/*
 * Holds a list of graphic objects that DataContractSerializer can write and read back under the
 * contract name "GContainer" in the "Graphics" namespace. The constructor starts the list empty.
 * AddGraphicObject appends to it, and GetGraphicObjects hands the same list to callers. The
 * KnownType attributes let the serializer handle each concrete object type stored behind the
 * IGraphicObject interface.
 */
namespace App.Containers
{
    using Graphics = global::Graphics;
    // DataContractSerializer only writes and reads list elements whose runtime type is one of the
    // types listed here. A new IGraphicObject implementation stored in the list must be added to
    // these attributes, or serializing the container fails for that element.
    [System.Runtime.Serialization.DataContractAttribute(Name = "GContainer", Namespace = "Graphics")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.ChartObjects.GBarGraph))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.ChartObjects.GScatterGraph))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GButton))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GSlider))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GVideoPlayer))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GBrowserCtrl))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.ChartObjects.GPieGraph))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GTextBox))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GMatrixGrid))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.Properties.GLocation))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.Properties.GSize))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GPolyLine))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GPolygon))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GLabel))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GGroupbox))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GGrouping))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GTab))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GMenu))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GNetControl))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GTrend))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GTrendScottPlot))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GUserObject))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.GViewElement))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.GDocument))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GListBox))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GDateTimePicker))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GEllipse))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GGroupScreen))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GRectangle))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GComboBox))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GBitmap))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GCheckBox))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GRadioButton))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.MultiTagViewer))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GAlarm))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Graphics.Objects.GLine))]
    internal class GraphicContainer
    {
        // This is the only serialized member. Its data member name "GraphicObjects" is part of the
        // stored format, so renaming the field keeps saved data readable but changing Name does
        // not.
        [System.Runtime.Serialization.DataMemberAttribute(Name = "GraphicObjects")]
        private System.Collections.Generic.List<Graphics.Objects.IGraphicObject> graphicObjects;

        // Returns the field itself rather than a copy. Adding to, removing from or reordering the
        // returned list changes the container's contents directly.
        public System.Collections.Generic.List<Graphics.Objects.IGraphicObject> GetGraphicObjects()
        {
            return this.graphicObjects;
        }

        // Appends with no null or duplicate check. The same object added twice appears twice in
        // the list and is serialized twice.
        public void AddGraphicObject(Graphics.Objects.IGraphicObject graphicObject)
        {
            this.graphicObjects.Add(graphicObject);
        }

        // DataContractSerializer does not run this constructor when it deserializes. If the stored
        // data has no GraphicObjects member, the field stays null.
        public GraphicContainer()
        {
            this.graphicObjects = new System.Collections.Generic.List<Graphics.Objects.IGraphicObject>();
        }
    }
}
