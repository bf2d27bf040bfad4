/*
 * Connects screen-tag OnChange scripts to live tag subscriptions and runs those scripts for
 * user-object templates. When a screen tag's binding changes, the changed handler finds the bound
 * tag and subscribes this document to a ViewHasChanged event on it. It stores the event and tag
 * pair on the screen tag item, and the changing handler uses that pair before the binding moves.
 * ExecuteTemplatesAllOnTagChanged walks the document's items, descending into groupings. For each
 * qualifying user object, its template document runs every screen tag's OnChange logic unit,
 * subscribing it first if needed and logging a debug line.
 */
using System;
using Graphics.Objects;
using Graphics.Objects.Properties;
using System.Windows;
using Editors;
using Kernel.Logic;
using ConfigSuite.Security;
using Graphics.Objects.ScriptObjects;

namespace Graphics
{
	public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, Kernel.Tag.IEventHandler
	{
		#region routines
		public virtual void CompiledObject_ScreenTagChangedDelegate(string screenTagName)
		{
			// Only a document acting as a user object sets up these subscriptions; other documents
			// ignore the notification.
			if (IsUserObject)
			{
				ScreenTagItem screenTagItem = FindScreenTag(screenTagName);
				if (screenTagItem != null)
				{
					if (screenTagItem.OnChangeScript != null)
					{
						if (!string.IsNullOrEmpty(screenTagItem.OnChangeScript.Code))
						{
							string inputTagName = GetScreenTagText(screenTagName);
							if (string.IsNullOrEmpty(inputTagName))
							{
								// An empty bound text means there is no tag to watch.
								return;
							}

							// A screen tag name wrapped in double quotes is treated as a literal
							// and gets no subscription.
							if (screenTagName.StartsWith("\"") && screenTagName.EndsWith("\""))
							{
								return;
							}

							try
							{
								// A leading '@' is dropped before lookup, so "@Motor1" is looked
								// up as "Motor1".
								if (inputTagName.StartsWith('@'))
								{
									inputTagName = inputTagName.Substring(1);
								}

								Kernel.Tag.ITagProperty tagProperty = Kernel.Tag.ViewerTagManager.GetTagProperty(inputTagName, false);
								if (tagProperty != null)
								{
									Kernel.Tag.IEvent tagEvent = new Kernel.Engine.SimpleTagEvent(this.engine, Kernel.Tag.TagEventType.ViewHasChanged);
									// Info carries the screen tag's name so the event handler can
									// tell which item's script the change belongs to.
									tagEvent.Info = screenTagItem.Name;
									tagEvent.Id = 3;
									tagEvent.Handler = this;
									tagProperty.Subscribe(tagEvent, true, false);
									// Keeping the event and tag together lets the changing handler
									// reach the same subscription later.
									screenTagItem.OnChangeScriptEvent = new Tuple<Kernel.Tag.IEvent, Kernel.Tag.ITagProperty>(tagEvent, tagProperty);
								}
								else return;
							}
							catch
							{
								// Tag does not exist.
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Runs before a screen tag's binding changes and repeats the changed handler's checks.
		/// </summary>
		public virtual void CompiledObject_ScreenTagChangingDelegate(string screenTagName)
		{
			ScreenTagItem changingScreenTagItem = FindScreenTag(screenTagName);
			if (changingScreenTagItem != null)
			{
				if (changingScreenTagItem.OnChangeScript != null)
				{
					if (!string.IsNullOrEmpty(changingScreenTagItem.OnChangeScript.Code))
					{
						if (!string.IsNullOrEmpty(GetScreenTagText(screenTagName)))
						{
							if (screenTagName.StartsWith("\"") && screenTagName.EndsWith("\""))
							{
								return;
							}

							if (changingScreenTagItem.OnChangeScriptEvent != null)
							{
								if (changingScreenTagItem.OnChangeScriptEvent.Item2 != null)
								{
									// Calls Subscribe on the stored pair with false where the
									// changed handler passed true.
									changingScreenTagItem.OnChangeScriptEvent.Item2.Subscribe(changingScreenTagItem.OnChangeScriptEvent.Item1, false, false);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Executes OnTagChanged code for all objects templates in the document.
		/// </summary>
		public void ExecuteTemplatesAllOnTagChanged()
		{
			var enumerator = Items.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					var item = enumerator.Current;
					ExecuteTemplatesForObject(item);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
		}

		/// <summary>
		/// User objects are leaves here: after handling one, the method returns without visiting
		/// anything inside it, while groupings recurse into each child.
		/// </summary>
		private void ExecuteTemplatesForObject(IGraphicObject graphicObject)
		{
			var userObject = graphicObject as GUserObject;
			if (userObject != null)
			{
				if (userObject.IsSubscribed)
				{
					if (userObject.TemplateDocument != null)
					{
						if (userObject.RunOnTagChangedScriptOnBeggining.Value)
						{
							userObject.TemplateDocument.ExecuteTemplateAllOnTagChanged();
						}
					}
				}
				return;
			}

			var grouping = graphicObject as GGrouping;
			if (grouping != null)
			{
				foreach (IGraphicObject child in grouping.Children)
				{
					ExecuteTemplatesForObject(child);
				}
			}
		}
		/// <summary>
		/// Runs on a template document and executes each screen tag's OnChange logic unit in turn.
		/// </summary>
		public void ExecuteTemplateAllOnTagChanged()
		{
			var enumerator = ScreenTags.Items.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ScreenTagItem screenTagItem = enumerator.Current;

					if (screenTagItem.OnChangeScript == null)
					{
						continue;
					}
					if (screenTagItem.OnChangeScript.LogicalUnit == null)
					{
						continue;
					}

					string tagText = GetScreenTagText(screenTagItem.Name);
					if (string.IsNullOrEmpty(tagText))
					{
						continue;
					}
					if (tagText.StartsWith("\"") && tagText.EndsWith("\""))
					{
						continue;
					}

					// The logic unit is subscribed once, before its first execution, under the
					// item's logic ID.
					if (!screenTagItem.OnChangeScript.LogicalUnit.IsSubscribed)
					{
						screenTagItem.OnChangeScript.LogicalUnit.Subscribe(engine, this, screenTagItem.GetLogicID(screenTagItem.OnChangeScript.LogicalUnit), true);
					}

					screenTagItem.OnChangeScript.LogicalUnit.Execute(new object[] { screenTagItem.OnChangeScript.LogicalUnit });

					// Logging happens only when this document's TemplateSecurity is a user object;
					// the parent name stays empty unless its ParentSecurity is a GDocument.
					var userObject = TemplateSecurity as Graphics.Objects.GUserObject;
					if (userObject == null)
					{
						continue;
					}

					string parentObj = "";
					if (userObject.ParentSecurity is GDocument)
						parentObj = ((GDocument)userObject.ParentSecurity).Name;

					string logMsg = "";
					logMsg = string.Format(ConfigSuite.Internationalization.StringTable.Template_OnTagChangedDebugLog, userObject.Name.Text, parentObj, screenTagItem.Name);

					Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Debug, Kernel.Messages.RuntimeSource.View, logMsg);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
		}
		#endregion
	}


}
