/*
 * Contract for graphic objects on a screen. It combines selection, cloning, property containment,
 * change notification, disposal and security with members for the WPF element that draws the
 * object, its size, location, name and z-order, and its design-time decorator and markers. It also
 * covers the script wrapper, the generated HTML fragments, validation, hot keys, styles and
 * language updates. Pluggable behaviour such as name acceptance, style lookup and property
 * notifications is attached through Register and Unregister method pairs instead of public events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ConfigSuite.Security;
using Editors;
using Graphics.Objects.Adorners;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers.Compilers;

namespace Graphics.Objects;

public interface IGraphicObject : ISelectable, ICloneable, IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, IReferencedObject, IObjectSecurity, IPropertyGridHelper, IRuntimeLoggerHelp
{
	/// <summary>
	/// Two elements are exposed: Component and ContentControlComponent, which is declared
	/// separately.
	/// </summary>
	FrameworkElement Component { get; }

	FrameworkElement ContentControlComponent { get; }

	void LoadContainer();

	void CleanContainer();

	void RegisterEvents();

	bool HasOwnMarker { get; }

	GSize Size { get; set; }

	GLocation Location { get; set; }

	GValidatedPropEdit Name { get; set; }

	/// <summary>
	/// The handler gets the proposed name property and the object and returns a bool, so a caller
	/// can veto a name.
	/// </summary>
	void RegisterAcceptGraphicObjectNameHandler(AcceptGraphicObjectNameHandler handler);

	void UnregisterAcceptGraphicObjectNameHandler(AcceptGraphicObjectNameHandler handler);

	int ZIndex { get; set; }

	void RefreshZIndex();

	/// <summary>
	/// Both offsets default to 0, so a call with no arguments passes a zero offset on each axis.
	/// </summary>
	void MoveMarkers(double offsetX = 0d, double offsetY = 0d);

	void StartSecurity();

	DesignerItemDecorator GetDecorator();

	void DefineDecorator(DesignerItemDecorator decorator);

	Brush GetStrokeMarker();

	void SetStrokeMarker(Brush brush);

	/// <summary>
	/// Returns the wrapper's Type, while getScriptWrapperObject returns an instance typed as
	/// IAbstractGObject.
	/// </summary>
	Type getScriptWrapper();

	IAbstractGObject getScriptWrapperObject();

	void ResetFunctionNames();

	void InitializeFunctionCode();

	void EnableSize(bool enable);

	System.Windows.Size getDefaultSize();

	System.Windows.Size getMinimumSize();

	GGrouping ParentGroup { get; set; }

	string NamePrefix { get; }

	void UpdateEditDoActionComponents();

	void RegisterOnPropertyChanged(PropertyChangedEventHandler handler);

	void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler);

	void RegisterOnPropertyChanging(PropertyChangingEventHandler handler);

	void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler);

	/// <summary>
	/// Takes a caller-owned dictionary from hot key to a list of objects, so several objects can be
	/// gathered into one map; RemoveRegisteredHotKeys takes the same dictionary shape.
	/// </summary>
	void GetRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys);

	void RemoveRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys);

	void ExecuteHotKey(GHotKeys hotKey, HotKeyExecuteAction action);

	void UpdateReadOnlyComponents();

	/// <summary>
	/// The HTML-prefixed properties below are read-only strings, each holding one fragment of the
	/// object's web output.
	/// </summary>
	string HTMLHeadCode { get; }

	string HTMLHeadDyn { get; }

	string HTMLHeadScript { get; }

	string HTMLBodyCode { get; }

	string HTMLLogics { get; }

	string HTMLExpressions { get; }

	string HTMLScreenTagChanged { get; }

	string HTMLScreenTagExpressions { get; }

	string HTMLLanguageCode { get; }

	/// <summary>
	/// Links the object to an IDocumentLogic, the type that holds screen tags and raises their
	/// change events.
	/// </summary>
	IDocumentLogic CompiledObject { get; set; }

	string HTMLReloadCode { get; }

	/// <summary>
	/// The error list is passed by ref, so an implementer may also replace it, and fileName and
	/// filePath default to empty strings.
	/// </summary>
	bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "");

	bool SetNotificationChange();

	bool Validated { get; set; }

	IEngine Engine { get; }

	bool HasError { get; }

	IList<CsToJsObject> CsToJsObjectsList { get; }

	string GenerateCsToJsFunctionName(string sFunctionName);

	List<string> ExpandedPropertiesCategories { get; }

	void UpdateLanguageExpression();

	/// <summary>
	/// Pairs with RegisterGetObjectStyle, whose GetObjectStyleHandler maps a style name to a Style.
	/// </summary>
	Style GetObjectStyle(string styleName);

	void RegisterGetObjectStyle(GetObjectStyleHandler handler);

	void UnregisterGetObjectStyle(GetObjectStyleHandler handler);

	void UpdateLanguageChanged();

	void SetObjectInitValues();

	void InitializeCacheFunctions();

	void PauseCacheFunctions();

	void PreSerialization();
}
