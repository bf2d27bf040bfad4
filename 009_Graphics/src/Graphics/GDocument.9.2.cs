/*
 * Compiles the document's logic through logicalCompiler after giving it the object names and the
 * member names of each type. If compilation fails, each failing unit that is not a GLogicalExpr
 * has its source swapped for a call that logs a runtime warning. The compiler is run again with
 * error logging off, and the original sources are then put back. At the end the compiling flag is
 * cleared and any deferred cleanup runs.
 */
using System;

using System.IO.Compression;

using System.Collections.Generic;
using System.Linq;


using System.Windows;
using System.Windows.Controls;

using System.Xml.Serialization;

using Editors;

using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.Security;

using Kernel;
using Kernel.Logic;

using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;

using ChartObjects = Graphics.Objects.ChartObjects;

namespace Graphics
{
	public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, Kernel.Tag.IEventHandler
	{
		private void CompileDocument()
		{
			try
			{
				this.logicalCompiler.Objects = this.ObjectsName();
				// The list is created once, outside the loop, so it gathers names across all
				// types, and every type added below gets that same shared list.
				List<string> memberNames = new List<string>();
				if (m_dTypeMembers != null)
				{
					foreach (KeyValuePair<Type, List<string>> typeMembers in m_dTypeMembers)
					{
						foreach (string memberName in typeMembers.Value)
						{
							if (!memberNames.Contains(memberName))
							{
								memberNames.Add(memberName);
							}
						}
						if (!this.logicalCompiler.PropAndMethods.ContainsKey(typeMembers.Key))
						{
							// A type already in PropAndMethods keeps its existing entry.
							this.logicalCompiler.PropAndMethods.Add(typeMembers.Key, memberNames);
						}
					}
				}
				if (!this.logicalCompiler.Compile(true))
				{
					Dictionary<ILogicalUnit, string> originalSources = new Dictionary<ILogicalUnit, string>();
					using (IEnumerator<ICompilationError> errors = this.logicalCompiler.Errors.GetEnumerator())
					{
						while (errors.MoveNext())
						{
							ICompilationError compilationError = errors.Current;
							if (compilationError.Unit != null)
							{
								ILogicalUnit logicalUnit = this.logicalCompiler.Units.FirstOrDefault((ILogicalUnit unit) => unit.Id == compilationError.Unit.Id);
								if (!(logicalUnit is GLogicalExpr))
								{
									// Only the first source is recorded, because a unit with
									// several errors has already been replaced when its later
									// errors are reached.
									if (!originalSources.ContainsKey(logicalUnit))
									{
										originalSources.Add(logicalUnit, logicalUnit.SourceCode);
									}
									logicalUnit.SourceCode = string.Concat(new string[]
									{
										"Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, Kernel.Messages.RuntimeSource.Graphics, \"",
										string.Format(StringTable.Log_CompilationError_Graphics, compilationError.Unit.FunctionName, this.Name),
										"\");"
									});
								}
							}
						}
					}
					// Turning logging off keeps the second compile from reporting errors again,
					// and it is turned back on right after.
					this.logicalCompiler.CanLogErrors = false;
					this.logicalCompiler.Compile(true);
					this.logicalCompiler.CanLogErrors = true;
					foreach (KeyValuePair<ILogicalUnit, string> originalSource in originalSources)
					{
						originalSource.Key.SourceCode = originalSource.Value;
					}
				}
			}
			catch
			{
			}
			finally
			{
				// Because this sits in finally, the flag is reset even when the empty catch
				// swallows an exception, and a cleanup that was deferred during compilation runs
				// now.
				this.isCompiling = false;
				if (this.isCleanupPending)
				{
					this.ProcessPendingCleanup();
				}
			}
		}
	}
}
