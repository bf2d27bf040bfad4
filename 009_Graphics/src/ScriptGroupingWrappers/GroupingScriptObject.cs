/*
 * Wraps a grouping graphics object for scripts. It exposes the grouping's canvas size, its
 * children as script wrappers, and enabled and visible state that is applied to the grouping and
 * then to each child in turn. Size setters only log a warning. State writes run synchronously on
 * the component's dispatcher, and an exception there ends the pass silently.
 */
using Kernel.Helpers;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using RotatableObjects;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using ConfigSuite.Internationalization;

namespace ScriptGroupingWrappers
{
	class GroupingScriptObject : RotatableScriptObject, IGrouping
	{
		// FIELDS
		object groupingObject;

		// CONSTRUCTORS
		public GroupingScriptObject(GGrouping grouping) : base(grouping)
		{
			// Kept as object, so each member casts it to AbstractGObject or GGrouping where it is
			// used.
			groupingObject = grouping;
		}

		public double Width
		{
			get
			{
				try
				{
					// A failed cast or read falls into the catch, which returns 0.
					return ((Canvas)((AbstractGObject)groupingObject).Component).Width;
				}
				catch (Exception)
				{
					return 0;
				}
			}
			set
			{
				// Size cannot be set from scripts, so a write only logs this warning and changes
				// nothing.
				RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARN, Kernel.Messages.RuntimeSource.SCRIPTING, StringTable.Description_Set_Grouping);
			}
		}

		public double Height
		{
			get
			{
				try
				{
					return ((Canvas)((AbstractGObject)groupingObject).Component).Height;
				}
				catch (Exception)
				{
					return 0;
				}
			}
			set
			{
				RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARN, Kernel.Messages.RuntimeSource.SCRIPTING, StringTable.Description_Set_Grouping);
			}
		}

		public List<IAbstractGObject> Children
		{
			get
			{
				var objs = new List<IAbstractGObject>();
				foreach (var child in ((GGrouping)groupingObject).Children )
				{
					// Each child is added as its script wrapper to a new list, so editing the
					// returned list leaves the grouping unchanged.
					objs.Add(child.getScriptWrapperObject());
				}
				return objs;
			}
		}

		public override bool IsEnabled
		{
			// Reads the base state rather than the component.
			get => base.IsEnabled;
			set
			{
				bool enabled = value;
				((AbstractGObject)groupingObject).Component.Dispatcher.Invoke((Action) ApplyEnabledToChildren);

				// Runs on the component's UI thread through Dispatcher.Invoke, which blocks until
				// it finishes.
				void ApplyEnabledToChildren()
				{
					try
					{
						((UIElement)((AbstractGObject)groupingObject).Component).IsEnabled = enabled;
						foreach (var p in ((GGrouping)groupingObject).Children)
						{
							((UIElement)((AbstractGObject) p).Component).IsEnabled = enabled;
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public override bool IsVisible
		{
			get
			{
				// Both Hidden and Collapsed read as false here.
				return ((UIElement)((AbstractGObject)groupingObject).Component).Visibility == Visibility.Visible;
			}
			set
			{
				bool visible = value;
				((AbstractGObject)groupingObject).Component.Dispatcher.Invoke((Action) ApplyVisibilityToChildren);

				void ApplyVisibilityToChildren()
				{
					try
					{
						// False sets Collapsed rather than Hidden, so the grouping and its
						// children give up their layout space.
						if (visible)
						{
							((UIElement)((AbstractGObject)groupingObject).Component).Visibility =
								Visibility.Visible;
							foreach (var p in ((GGrouping)groupingObject).Children)
							{
								((UIElement)((AbstractGObject)p).Component).Visibility = Visibility.Visible;
							}
						}
						else
						{
							((UIElement)((AbstractGObject)groupingObject).Component).Visibility = Visibility.Collapsed;
							foreach (var p in ((GGrouping)groupingObject).Children)
							{
								((UIElement)((AbstractGObject)p).Component).Visibility = Visibility.Collapsed;
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}
}
