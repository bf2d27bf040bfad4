/*
 * Contract for a screen document's logic object: it stores and reads screen tags by variable name,
 * evaluates a screen tag expression to a value, and raises changing and changed notifications,
 * which callers can join through the events or through the Register and Unregister methods.
 */
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;

namespace Graphics;

public interface IDocumentLogic
{
	/// <summary>
	/// Write-only, so callers of this interface can hand the document in but cannot read it back.
	/// </summary>
	IGDocumentWrapper Document { set; }

	void setScreenTag(string varName, ScriptTagWrapper tag);

	event ScreenTagChangedHandler ScreenTagChanged;

	event ScreenTagChangingHandler ScreenTagChanging;

	ScriptTagWrapper getScreenTag(string varName);

	object getScreenTagValue(string screenTagExpr);

	void RegisterOnScreenTagChanged(ScreenTagChangedHandler handler);

	void UnregisterOnScreenTagChanged(ScreenTagChangedHandler handler);

	void RegisterOnScreenTagChanging(ScreenTagChangingHandler handler);

	void UnregisterOnScreenTagChanging(ScreenTagChangingHandler handler);
}
