/*
 * Opens a screen template inside a group-screen container of the current view. It either reuses a
 * cached ScrollViewer-hosted document or builds a fresh one through DisplayView. After a fresh
 * load, the engine subscribes to the document and its objects. It then recursively opens the
 * initial screens chosen in nested group screens and refreshes tab selections. Init functions are
 * queued with GEngineHelper and flushed; while pre-caching, that work moves into a dispatcher
 * callback that also toggles cache mode on the runtime view. CleanOpenedScreens walks a document
 * and its nested runtime documents, removing their group screens from the view's opened list.
 */
using Editors;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using ConfigSuite.ProjectSettings;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using ConfigSuite.Internationalization;

using System.Windows.Controls;
using System.Windows;
using WPFHelpers;
using WPFHelpers.Utils;
using System.Linq.Expressions;

namespace GraphicsEngine
{
	public partial class GEngine : AbstractEngine, IGraphicsEngine
	{
		private void OpenScreen(GGroupScreen screenContainer, string template, Dictionary<string, string> initialTags)
		{
			#region controllo screenActual

			// Removing an already-listed container before adding it keeps one entry per container,
			// with the most recently opened one last.
			if (actualView != null)
			{
				if (actualView.lOpenedScreens == null)
					actualView.lOpenedScreens = new List<GGroupScreen>();
				else
				if (actualView.lOpenedScreens.Contains(screenContainer))
					actualView.lOpenedScreens.Remove(screenContainer);

				actualView.lOpenedScreens.Add(screenContainer);
			}
			#endregion

			Paths.ResetCache();
			GGroupScreen container = screenContainer;

			if (container != null && !container.Disposed)
			{
				// While pre-caching, only a debug entry is logged and the cache lookup is skipped,
				// so a fresh view is always built.
				if (container.IsCaching)
					RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.PreLoad, string.Format(StringTable.PreCaching_Screen_Starting, container.Name.Text, template));
				else
				if (container.Cache.IsEnable.Value)
				{
					// Only a ScrollViewer holding a GTabRuntimeView whose Document is a GDocument
					// is reused; any other cached shape falls through to a fresh DisplayView.
					object cachedView = container.GetCachedWindow(template);

					if (cachedView is ScrollViewer cache)
					{
						if (cache.Content is GTabRuntimeView tab)
						{
							if (tab.Document is GDocument document)
							{
								// The view is displayed before its tags are set and cache
								// functions initialised, so those steps act on the document now
								// shown.
								tab.IsCached = false;

								container.DisplayView(document.FullNameDocument, cachedView);

								document.SetInitialScreenTags(initialTags);

								document.InitializeCacheFunctions();

								foreach (GTab gTab in document.Items.Where(e => e is GTab))
								{
									GraphicsManager.InitTabItem(gTab.m_oTab, gTab.m_oTab.SelectedItem as TabItem, true);
								}

								GEngineHelper.AddOnOpenActionToExecute(document.FullName, () => GTab_InitOnWhile(document));
								GEngineHelper.ExecutePendingActions();

								// Only the first GViewElement in the document gets its init and
								// timer restarted.
								if (document.Items.FirstOrDefault(e => e is GViewElement) is GViewElement GViewElement)
								{
									GViewElement.InitOnWhile();
									GViewElement.StartTimer();
								}
								document.ExecuteTemplatesAllOnTagChanged();

								return;
							}
						}
					}
				}

				// DisplayView may rewrite template through ref, and later checks and the cache key
				// use that rewritten value; a null result means nothing was loaded.
				var initReferences = container.DisplayView(ref template, this);
				if (initReferences is null)
					return;

				// The content is cached before the name check, so even a not-found placeholder
				// view is stored under this template.
				if (container.Cache.IsEnable.Value)
				{
					if (container.ContentControl != null)
						container.AddCachedWindow(template, container.ContentControl.Content);
				}

				// Example: for template "a\b", the document passes if its Name is "a\b" or its
				// FullName ends with "a/b"; otherwise a not-found text replaces the content.
				if (initReferences.Name != template && !initReferences.FullName.EndsWith(template.Replace("\\", "/")))
				{
					#region Log && Content

					ContentControl containerControl = container.ContentControl;

					TextBlock textBlockControl = new TextBlock()
					{
						Text = string.Format(StringTable.GTab_NotFoundTab, template)
					};

					RuntimeLogger.Log(LogLevel.MessageSeverity.WARNING, RuntimeSource.RuntimeError, string.Format(StringTable.GTab_NotFoundTab, template));

					containerControl.Content = textBlockControl;
					containerControl.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);
					containerControl.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);

					if (initReferences.Window is GTabRuntimeView runtime)
						runtime.IsAdornerVisible = false;
					#endregion

					return;
				}

				// IsCaching is set on the document only while it subscribes and hooks its viewers,
				// and is cleared again before initial screens open.
				if (container.IsCaching)
					initReferences.IsCaching = true;

				initReferences.Subscribe(this);

				foreach (MultiTagViewer mtv in initReferences.Items.Where(e => e is MultiTagViewer).ToList())
				{
					HookUpdateMTVDynamic(mtv);
				}

				initReferences.SubscribeObjects(this);

				#region setting initial screens
				if (container.IsCaching)
					initReferences.IsCaching = false;
				// Collects group screens directly in the document and one level inside user
				// objects; deeper levels are reached by the recursion in OpenInitialScreens.
				List<IGraphicObject> lgroupScreens = initReferences.Items.Where(a => a is GGroupScreen).ToList();
				foreach (var objReferences in initReferences.Items.Where(a => a is GUserObject))
				{
					List<IGraphicObject> lgroupScreens2 = (objReferences as GUserObject).Children.Where(ee => ee is GGroupScreen).ToList();
					lgroupScreens.AddRange(lgroupScreens2);
				}

				//Foreach myPlanning I need to set the initial screen
				foreach (var objReferences in lgroupScreens)
				{
					#region execute initial screen when loaded
					GGroupScreen groupScreen = objReferences as GGroupScreen;

					// Index 0 or below means no initial screen is chosen; any other index picks the
					// template name from Options.
					if (groupScreen.InitialScreenList.SelectedIndex > 0)
						OpenInitialScreens(groupScreen, groupScreen.InitialScreenList.Options[groupScreen.InitialScreenList.SelectedIndex]);
					#endregion
				}

				//Foreach GTab inside the template I need to update the selected tab.
				foreach (var objReferences in initReferences.Items.Where(a => a is GTab))
				{
					GraphicsManager.UpdateGTabItems(objReferences as GTab, this, activate: true);
				}
				#endregion

				if (container.IsCaching)
				{
					RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.PreLoad, string.Format(StringTable.PreCaching_Screen_Ending, container.Name.Text, template));
				}
				else
				{
					// Outside pre-caching, tags are applied and the init function is queued and
					// flushed at once.
					initReferences.SetInitialScreenTags(initialTags);
					GEngineHelper.AddOnOpenActionToExecute(initReferences.FullName, () => InitializeRuntimeInitFunc(initReferences));
					GEngineHelper.ExecutePendingActions();
				}
				// False exactly when pre-caching; the local function captures it.
				bool needsRefresh = !container.IsCaching;

				// The callback is posted at Send priority to the view's own dispatcher, or to the
				// current thread's dispatcher when the view is not a DispatcherObject.
				if (initReferences.Window is DispatcherObject dispatcherObject)
				{
					dispatcherObject.Dispatcher.BeginInvoke(new Action(ExecuteAction), DispatcherPriority.Send);
				}
				else
				{
					Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => ExecuteAction()), DispatcherPriority.Send);
				}

				void ExecuteAction()
				{
					// Throws if the callback runs on a thread other than the one owning the
					// container's control.
					container.ContentControl.Dispatcher.VerifyAccess();

					// When pre-caching, the init function is queued only here, from inside the
					// dispatcher callback; the flush runs in both modes.
					if (!needsRefresh)
						GEngineHelper.AddOnOpenActionToExecute(initReferences.FullName, () => InitializeRuntimeInitFunc(initReferences));
					GEngineHelper.ExecutePendingActions();

					if (!needsRefresh && initReferences.Window is GTabRuntimeView runtime)
					{
						runtime.IsCached = true;
						runtime.SetCacheMode();
					}

					// The callback that removes cache mode is handed to
					// AbstractEngine.ExecuteAction together with a context bound to the
					// container's dispatcher.
					AbstractEngine.ExecuteAction((deleted) =>
					{
						if (!needsRefresh && initReferences.Window is GTabRuntimeView runtime)
						{
							runtime.RemoveCacheMode(false);
						}
					}, new DispatcherSynchronizationContext(container.ContentControl.Dispatcher), false);
				}
			}
		}
		/// <summary>
		/// A null document is ignored; Items is copied with ToList before the loop.
		/// </summary>
		public void CleanOpenedScreens(GDocument doc)
		{
			if (doc == null)
				return;

			foreach (var itm in doc.Items.ToList())
			{
				if (itm is GGroupScreen gScreen)
				{
					if (actualView?.lOpenedScreens != null)
					{
						if (actualView.lOpenedScreens.Contains(itm as GGroupScreen))
							actualView.lOpenedScreens.Remove(itm as GGroupScreen);
					}

					#region innerScreens
					// Recursion only follows a ScrollViewer whose content is a GTabRuntimeView,
					// cleaning the inner document's group screens as well.
					if (gScreen.ContentControl != null && gScreen.ContentControl.Content is ScrollViewer scroll)
					{
						var initRuntime = scroll.Content as GTabRuntimeView;
						if (initRuntime != null)
						{
							CleanOpenedScreens(initRuntime.Document);
						}
					}
					#endregion
				}
			}
		}

		/// <summary>
		/// A reduced form of OpenScreen, with no cache use, name check or tag setup, whose init
		/// function is queued but not flushed here.
		/// </summary>
		private void OpenInitialScreens(GGroupScreen screenContainer, string template)
		{
			var initReferences = screenContainer.DisplayView(ref template, this);

			if (initReferences == null)
				return;

			initReferences.Subscribe(this);

			GEngineHelper.AddOnOpenActionToExecute(initReferences.FullName, () => InitializeRuntimeInitFunc(initReferences));

			initReferences.SubscribeObjects(this);

			#region setting initial screens
			List<IGraphicObject> lgroupScreens = initReferences.Items.Where(a => a is GGroupScreen).ToList();
			foreach (var objReferences in initReferences.Items.Where(a => a is GUserObject))
			{
				List<IGraphicObject> lgroupScreens2 = (objReferences as GUserObject).Children.Where(ee => ee is GGroupScreen).ToList();
				lgroupScreens.AddRange(lgroupScreens2);
			}

			foreach (var objReferences in lgroupScreens)
			{
				GGroupScreen groupScreen = objReferences as GGroupScreen;

				// Recurses for each nested group screen whose selected index is above 0, picking
				// the matching Options entry as the template.
				if (groupScreen.InitialScreenList.SelectedIndex > 0)
					OpenInitialScreens(groupScreen, groupScreen.InitialScreenList.Options[groupScreen.InitialScreenList.SelectedIndex]);
			}

			foreach (var objReferences in initReferences.Items.Where(a => a is GTab))
			{
				GraphicsManager.UpdateGTabItems(objReferences as GTab, this, activate: true);
			}
			#endregion

			// The adorner is hidden on any view implementing IRuntimeView.
			if (initReferences.Window is IRuntimeView runtime)
				runtime.IsAdornerVisible = false;
		}
	}
}
