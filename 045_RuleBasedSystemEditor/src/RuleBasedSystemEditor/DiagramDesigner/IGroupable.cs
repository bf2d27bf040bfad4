/*
 * ID is read-only, but ParentID and IsGroup can be reassigned.
 */
using System;

namespace RuleBasedSystemEditor.DiagramDesigner {
  public interface IGroupable {
    Guid ID { get; }
    Guid ParentID { get; set; }
    bool IsGroup { get; set; }
  }
}
