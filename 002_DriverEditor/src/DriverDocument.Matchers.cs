/*
 * Extends DriverDocument with a static logical factory, a save-then-refresh step, and small
 * holders whose methods compare property names.
 */
using ConfigSuite.ProjectSettings;
using DriverEditor.Objects.Properties;
using Editors;
using Kernel.Helpers;
using Kernel.Logic;
using System.Runtime.Serialization;

namespace DriverEditor
{
	[KnownType(typeof(LogicalExpr))]
	public partial class DriverDocument : AbstractDocument, IDriverDocument, IDriverAsDeviceDocument
	{
		static DriverDocument()
		{
			logicalFactory = new LogicalFactory();
		}

		private void ApplyPendingFill()
		{
			// Under unit tests, nothing is saved and the view callback is not run.
			if (ProjectSettingsHandler.IsUnitTest)
			{
				return;
			}
			Save();
			// The delegate is read once into a local, so the null check and the call use the same
			// value.
			FillView cachedLocMethod = fillView;
			if (cachedLocMethod != null)
			{
				cachedLocMethod(this);
			}
		}

		private sealed class PropertyMatcher
		{
			public DriverDocumentProperty TargetProperty;

			internal bool MatchesTargetName(DriverDocumentProperty p)
			{
				return p.Name == TargetProperty.Name;
			}
		}

		private sealed class PropertyFinder
		{
			public DriverDocumentProperty TargetProperty;

			internal bool MatchesTargetName(DriverDocumentProperty p)
			{
				return p.Name == TargetProperty.Name;
			}
		}

		private sealed class CaseInsensitiveNameMatcher
		{
			public string TargetName;

			internal bool MatchesName(DriverDocumentProperty prop)
			{
				// Both sides are upper-cased, so "speed" matches "SPEED". A null property name
				// gives null, which never equals the target.
				return prop.Name?.ToUpper() == TargetName.ToUpper();
			}
		}
	}
}
