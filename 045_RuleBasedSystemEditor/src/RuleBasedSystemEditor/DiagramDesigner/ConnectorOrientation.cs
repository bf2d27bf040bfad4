/*
 * Enumerates the four sides, plus None, as connector orientations.
 */
namespace RuleBasedSystemEditor.DiagramDesigner {
  public enum ConnectorOrientation {
    None,
    Left,
    Top,
    Right,
    Bottom
  }
}
