/*
 * Contract for items held inside a graphic object. Each item knows its parent document and parent
 * object, can be compared and cloned (optionally to a given Type), and produces HTML body and
 * logic fragments for a given row and column. The GetItemParametersHandler delegate asks a sender
 * for an index and value pair, returned as an ItemParameterStruct.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Editors;
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers.Compilers;

namespace Graphics.Objects.ItemObjects;

public delegate ItemParameterStruct GetItemParametersHandler(object sender);

public interface IItemGraphicObject : IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, ICloneable, IComparable, IMtvItem
{
	FrameworkElement Component { get; }

	void LoadContainer();

	void CleanContainer();

	GDocument ParentDocument { get; set; }

	IGraphicObject ParentObject { get; set; }

	void InitializeFunctionCode();

	string ObjectType { get; }

	EnumLogicalExprItemReferenceType DataSourceType { get; set; }

	object Clone(Type t);

	/// <summary>
	/// Line and column indexes arrive as strings, and isMTVModel defaults to false.
	/// </summary>
	string GetHTMLBody(string lineIndex, string columnIndex, string path, string mtvName, bool inputEnabled, double width, double height, string defaultStyle, string fontStyle, bool isMTVModel = false);

	string GetHTMLLogics(string columnIndex, ITagProperty property, bool input, GPropBrush textBackground, string mtvName);

	/// <summary>
	/// Unlike IGraphicObject.Validate, this also takes property and object names; all three strings
	/// default to empty.
	/// </summary>
	bool Validate(ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "");

	IEngine Engine { get; }

	bool HasError { get; }

	IList<CsToJsObject> CsToJsObjectsList { get; }

	string GenerateCsToJsFunctionName(string sFunctionName);

	void SubscribeQuality(IEngine e, bool activate, ITagProperty propValue);

	void UpdateLanguageDictionary();

	string GetMtvItemLanguage();
}

/// <summary>
/// Mutable pair returned by GetItemParametersHandler: an int index and an untyped value.
/// </summary>
public struct ItemParameterStruct
{
	public int index;
	public object val;
}
