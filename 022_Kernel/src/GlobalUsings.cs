// The severities are written LogLevel.MessageSeverity.X all through the code, with LogLevel the
// namespace ConfigSuite.ProjectSettings.LogLevel; a using of ConfigSuite.ProjectSettings does not
// bring a nested namespace into scope, so the name is given here once for every Kernel file.
global using LogLevel = ConfigSuite.ProjectSettings.LogLevel;
