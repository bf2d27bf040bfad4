namespace RuleBasedSystemEditor.DiagramDesigner
{
  // Use for connector
  public enum ArrowSymbol

  {
    /// <summary>
    /// None leaves the connector end bare; it is the enum's default value.
    /// </summary>
    None,
    Arrow,
    Diamond,
  }
}
