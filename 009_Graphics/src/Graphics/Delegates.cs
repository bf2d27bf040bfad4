/*
 * Delegate types for accepting an edited expression value and for screen tag changing and changed
 * notifications.
 */
namespace Graphics;

/// <summary>
/// The error text comes back through the ref m_sError parameter, and showMessageBox defaults to
/// true.
/// </summary>
public delegate bool AcceptExpressionValueHandler(GExpr property, string propertyName, string newValue, ref string m_sError, bool showMessageBox = true);

public delegate void ScreenTagChangedHandler(string screenTagName);

public delegate void ScreenTagChangingHandler(string screenTagName);
