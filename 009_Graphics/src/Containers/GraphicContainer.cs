/*
 * Keeps a list of graphic objects that can be saved and loaded through data-contract
 * serialization. The list is declared by interface, so the KnownType attributes tell the
 * serializer which concrete classes it may write and rebuild in that list. Callers create the
 * container, add objects one at a time and read them back through the getter.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;

namespace Containers
{
    /// <summary>
    /// A serializable container of graphical objects.
    /// </summary>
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
    [KnownType(typeof(GListBox))]
    [KnownType(typeof(GDateTimePicker))]
    [KnownType(typeof(GRectangle))]
    [KnownType(typeof(GMenu))]
    [KnownType(typeof(GLine))]
    [KnownType(typeof(GDocument))]
    [KnownType(typeof(GRadioButton))]
    [KnownType(typeof(GAlarm))]
    [DataContract(Name = "GContainer", Namespace = "Graphics")]
    [KnownType(typeof(GBarGraph))]
    [KnownType(typeof(GPieGraph))]
    [KnownType(typeof(GButton))]
    [KnownType(typeof(GSlider))]
    [KnownType(typeof(GVideoPlayer))]
    [KnownType(typeof(GBrowserCtrl))]
    [KnownType(typeof(GScatterGraph))]
    [KnownType(typeof(GTextBox))]
    [KnownType(typeof(GCheckBox))]
    [KnownType(typeof(GBitmap))]
    [KnownType(typeof(GComboBox))]
    [KnownType(typeof(MultiTagViewer))]
    [KnownType(typeof(GViewElement))]
    [KnownType(typeof(GSize))]
    [KnownType(typeof(GLocation))]
    internal class GraphicContainer
    {
        #region privates

        /// <summary>
        /// The graphical objects of the container.
        /// </summary>
        [DataMember(Name = "GraphicObjects")]
        private List<IGraphicObject> graphicObjects;

        #endregion privates

        #region publics

        /// <summary>
        /// Adds a graphical object to the container.
        /// </summary>
        /// <param name="graphicObject"></param>
        public void AddGraphicObject(IGraphicObject graphicObject)
        {
            // Nothing is checked before appending, so a null entry or the same object added twice
            // is stored as given, and insertion order is kept.
            graphicObjects.Add(graphicObject);
        }

        /// <summary>
        /// Gets the list of graphical objects.
        /// </summary>
        public List<IGraphicObject> GetGraphicObjects()
        {
            // The field itself is returned, not a copy, so changes the caller makes to this list
            // change the container's contents directly.
            return graphicObjects;
        }

        /// <summary>
        /// Initializes the container.
        /// </summary>
        public GraphicContainer()
        {
            // The list starts empty. Data-contract deserialization does not run this constructor,
            // so a loaded container holds whatever list the serialized data supplies.
            graphicObjects = new List<IGraphicObject>();
        }

        #endregion publics
    }

}
