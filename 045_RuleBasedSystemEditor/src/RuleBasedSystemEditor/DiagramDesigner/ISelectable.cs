/*
 * A single read-write flag marks an implementer as selected.
 */
namespace RuleBasedSystemEditor.DiagramDesigner {
  public interface ISelectable {
    bool IsSelected { get; set; }
  }
}
