/*
 * Callbacks that property editors use to accept options and values, report drag-and-drop moves and
 * row edits, and ask whether a change may go ahead.
 */
namespace Graphics.Objects.Properties;

public delegate bool AcceptOptionValueHandler(string option);

/// <summary>
/// minValue and m_sError are passed by ref, so the handler can change the minimum and return an
/// error text, and newValue may be null.
/// </summary>
public delegate bool AcceptValueDoubleHandler(GValidatedPropEditDouble property, ref double minValue, double? newValue, ref string m_sError);

public delegate bool AcceptValueHandler(GValidatedPropEdit property);

public delegate void ItemMovedHandler(IDragDropProperty property);

public delegate void ItemMovingHandler(IDragDropProperty property);

public delegate void OnRowChanged(object sender, object[] rowItems);

public delegate bool canChanging();
