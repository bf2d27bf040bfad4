/*
 * Callbacks for approving a graphic object's name, resolving a WPF Style by name, and raising
 * named events with argument arrays.
 */
using System.Windows;
using Graphics.Objects.Properties;

namespace Graphics.Objects;

public delegate bool AcceptGraphicObjectNameHandler(GValidatedPropEdit property, IGraphicObject graphicObject);

public delegate Style GetObjectStyleHandler(string styleName);

public delegate void UniversalEventHandler(string eventName, object[] args);
