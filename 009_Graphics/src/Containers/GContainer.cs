/*
 * Holds an ordered list of graphic objects and is marked for data contract serialization under the
 * name GContainer in the Graphics namespace. Objects are appended one at a time, and the list
 * itself is handed out for reading or changing in place.
 */
using System.Collections.Generic;
using System.Windows.Markup;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml.Serialization;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Microsoft.Win32;
using System.Windows.Ink;
using Editors;
using Memento;
using Graphics.Objects.Properties;
using Newtonsoft.Json.Converters;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace Containers
{
	/// <summary>
	/// The field is typed by the IGraphicObject interface, so the serializer needs these known
	/// types to write and read the concrete objects stored in it.
	/// </summary>
	[KnownType(typeof(GMatrixGrid))]
	[KnownType(typeof(GPolyLine))]
	[KnownType(typeof(GPolygon))]
	[KnownType(typeof(GLabel))]
	[KnownType(typeof(GGroupbox))]
	[KnownType(typeof(GGrouping))]
	[KnownType(typeof(GTab))]
	[KnownType(typeof(GMenu))]
	[KnownType(typeof(GNetControl))]
	[KnownType(typeof(GTrend))]
	[KnownType(typeof(GTrendScottPlot))]
	[KnownType(typeof(GUserObject))]
	[KnownType(typeof(GDocument))]
	[KnownType(typeof(GListBox))]
	[KnownType(typeof(GDateTimePicker))]
	[KnownType(typeof(GEllipse))]
	[KnownType(typeof(GGroupScreen))]
	[KnownType(typeof(GRectangle))]
	[KnownType(typeof(MultiTagViewer))]
	[KnownType(typeof(GAlarm))]
	[KnownType(typeof(GLine))]
	[DataContract(Namespace = "Graphics", Name = "GContainer")]
	[KnownType(typeof(GBarGraph))]
	[KnownType(typeof(GScatterGraph))]
	[KnownType(typeof(GButton))]
	[KnownType(typeof(GSlider))]
	[KnownType(typeof(GVideoPlayer))]
	[KnownType(typeof(GBrowserCtrl))]
	[KnownType(typeof(GPieGraph))]
	[KnownType(typeof(GTextBox))]
	[KnownType(typeof(GLocation))]
	[KnownType(typeof(GSize))]
	[KnownType(typeof(GViewElement))]
	[KnownType(typeof(GComboBox))]
	[KnownType(typeof(GBitmap))]
	[KnownType(typeof(GCheckBox))]
	[KnownType(typeof(GRadioButton))]
	class GContainer
	{
		/// <summary>
		/// Serialized as GraphicObjects, and kept in insertion order.
		/// </summary>
		[DataMember(Name = "GraphicObjects")]
		List<IGraphicObject> _gObjs;

		/// <summary>
		/// Appends with no check, so null or duplicate entries are kept as given.
		/// </summary>
		public void AddObject(IGraphicObject obj)
		{
			_gObjs.Add(obj);
			
		}

		/// <summary>
		/// Returns the live list rather than a copy, so callers' changes alter this container.
		/// </summary>
		public List<IGraphicObject> GetGraphicObjects() { return _gObjs; }

		/// <summary>
		/// DataContractSerializer does not call constructors, so after deserialization the list
		/// comes from the GraphicObjects data instead.
		/// </summary>
		public GContainer()
		{
			_gObjs = new List<IGraphicObject>();
		}
	}
}
