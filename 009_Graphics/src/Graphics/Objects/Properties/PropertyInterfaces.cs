/*
 * Small interfaces for property objects: drag-and-drop move notifications, validation that knows
 * about undo and redo, index-ordered items, a decimal count, and a flag for text set from scripts.
 */
using System;
using System.Collections.Generic;
using Kernel.Helpers;
using Kernel.Messages;

namespace Graphics.Objects.Properties;

public interface IDragDropProperty
{
	bool IsMoving { get; set; }

	event ItemMovingHandler ItemMoving;

	void OnItemMoving();

	/// <summary>
	/// ItemMoved is declared with ItemMovingHandler, so it has the same signature as ItemMoving.
	/// </summary>
	event ItemMovingHandler ItemMoved;

	void OnItemMoved();
}

public interface IGraphicProperty : ICommonProperty
{
	bool InUndoRedo { get; set; }

	/// <summary>
	/// The errors list is passed by ref, and every name argument after it defaults to an empty
	/// string.
	/// </summary>
	bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "");

	bool HasError { get; }
}

/// <summary>
/// Items carry a settable Index and are both cloneable and comparable.
/// </summary>
public interface IIndexableItem : ICloneable, IComparable
{
	int Index { get; set; }
}

public interface INumberOfDecimals
{
	GNumberOfDecimals NumberOfDecimals { get; set; }
}

public interface IScriptSetText
{
	bool NeedCheckDecimals { get; }
}
