/*
 * Base script contract for graphic objects: enable and visibility flags, position and size as
 * doubles, and per-profile action and e-sign permissions. IAbstractGObjectRotatable adds an angle,
 * and IGDocumentWrapper looks up objects by name and returns the window.
 */
namespace Graphics.Objects.ScriptObjects;

public enum ESizeLocation
{
	Top = 0,
	Left = 1,
	Width = 2,
	Height = 3
}

public interface IAbstractGObject
{
	bool IsEnabled { get; set; }

	bool IsVisible { get; set; }

	double Width { get; set; }

	double Height { get; set; }

	double Left { get; set; }

	double Top { get; set; }

	/// <summary>
	/// Permissions are read and written per profile name, each with its own getter and setter.
	/// </summary>
	bool GetCanDoAction(string profileName);

	void SetCanDoAction(string profileName, bool permission);

	bool GetCanESign(string profileName);

	void SetCanESign(string profileName, bool permission);

	void Dispose();
}

public interface IAbstractGObjectRotatable : IAbstractGObject
{
	double Angle { get; set; }
}

public interface IGDocumentWrapper
{
	IAbstractGObject getScriptGraphicObjectByName(string sName);

	IGWindow getWindow();
}
