/*
 * Tears down a graphic document on disposal. Two flags guard the work: isDisposing blocks nested
 * calls while teardown runs, and isCleanupPending makes every later call return at once. With
 * disposing false, only the base class is disposed. With disposing true, pending work is
 * cancelled, and owned objects are detached from this document's handlers, disposed and their
 * fields set to null. A temporary system-images folder may also be deleted before the base Dispose
 * runs last.
 */
namespace Graphics
{
    using ConfigSuite.Security;

    using Editors;

    using global::ICSharpCode.AvalonEdit.Rendering;

    using Graphics.Dialogs.Controls;
    using Graphics.Dialogs.Controls.ConnectTemplates;
    using Graphics.Dialogs.Controls.WebView2GraphicControl;
    using Graphics.Dialogs.Editors.PropertyGridEditors.Helpers;
    using Graphics.Helpers;
    using Graphics.Helpers.Serializer;
    using Graphics.Helpers.Threadsafe;
    using Graphics.Log;
    using Graphics.Objects;
    using Graphics.Objects.ChartObjects;
    using Graphics.Objects.Properties;
    using Graphics.Objects.ScriptObjects;
    using Graphics.ViewModels;

    using LibVLCSharp.Shared;

    using Microsoft.Win32;
    using Microsoft.Web.WebView2.Core;

    using MS.WindowsAPICodePack.Internal;

    using RENVOBEX.Controls.ScreenElements;
    using RENVOBEX.Controls.Widgets;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    using ScottPlot.Renderable;

    using SYROZA.SymbolFactory.API.Joint_Objects;

    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Runtime.Versioning;
    using System.Security.Cryptography;
    using System.Security.Permissions;
    using System.Text.Json;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Shell;
    using System.Windows.Threading;
    using System.Xaml;

    using Kernel.Tag;

    using Window = System.Windows.Window;
    using TextBox = GraphicsSuite.Lib.Dialogs.Controls.TextBox;
    using EventArgs = System.EventArgs;
    using Application = System.Windows.Application;
    using GroupBox = Graphics.Objects.GGroupbox;
    using Size = System.Windows.Size;
    using Point = System.Windows.Point;
    using Kernel.Helpers;
    using Kernel.Helpers.Configuration;
    using RadioButton = Graphics.Objects.GRadioButton;
    using ComboBox = Graphics.Objects.GComboBox;
    using PersonalizedMessageBox = Dialogs.Controls.GMessageBox;
    using Image = Graphics.Objects.GBitmap;
    using Setting = Graphics.Dialogs.Controls.Setting;
    using Application_Shutdown = Graphics.Log.Application_Shutdown;
    using Path = System.IO.Path;
    using Graphics.Objects.Helpers.Convert;
    using Graphics.Helpers.PowerShellExtension;
    using Graphics.Converters.ToXAML;

    using AvalonDock;
    using LibVLCSharp.WPF;
    using Kernel;
    using Graphics.Objects.ShowSettings;
    using Message = Helpers.Dialogs.Message;

    /// <summary>
    /// Componente di documento grafico.
    /// </summary>
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
	{
		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
			// Returns at once if an earlier call has finished (isCleanupPending) or a call is
			// still running (isDisposing), so repeated or re-entrant calls do nothing.
			if (this.isCleanupPending || this.isDisposing)
			{
				return;
			}

			// On this path no managed field is touched. Because isCleanupPending is set here, a
			// later call with disposing true returns at the guard above and skips all the cleanup
			// below.
			if (!disposing)
			{
				base.Dispose(disposing);

				this.isCleanupPending = true;
				this.isDisposing = false;
				return;
			}

			// Set before any step below, so a Dispose call triggered from inside one of them stops
			// at the guard.
			this.isDisposing = true;

			this.Closed -= new System.EventHandler(this.OnEventFired);

			if (this.cancellationSource != null)
			{
				// Signals cancellation to any work that holds this source's token.
				this.cancellationSource.Cancel();
			}

			// While a compile is running, this method does not call ReleaseResources.
			if (!this.isCompiling)
			{
				this.ReleaseResources();
			}

			if (objectsByName != null)
			{
				// Each pass takes the first entry and removes it from the map before disposing its
				// object, so the count drops by one per pass. For example, three entries give
				// three passes and an empty map.
				while (objectsByName.Count > 0)
				{
					KeyValuePair<string, IGraphicObject> item = this.objectsByName.ElementAt(0);
					IGraphicObject obj = item.Value;
					this.objectsByName.Remove(item.Key);
					obj.Dispose();
				}

				this.objectsByName.Clear();
				objectsByName = null;
			}

			if (this.graphicObjects != null)
			{
				// Null slots are skipped. Each other object loses its property-changed and
				// name-acceptance handlers before Dispose, and its slot is then set to null.
				for (int i = 0; i < this.graphicObjects.Count; i++)
				{
					if (this.graphicObjects[i] != null)
					{
						this.graphicObjects[i].UnregisterOnPropertyChanged(this.HandlePropertyChanged);
						this.graphicObjects[i].UnregisterAcceptGraphicObjectNameHandler(this.AcceptGraphicObjectName);
						this.graphicObjects[i].Dispose();
						this.graphicObjects[i] = null;
					}
				}

				this.graphicObjects.Clear();
				this.graphicObjects = null;
			}

			// The folder path is built by replacing every occurrence of the install path in the
			// template path. For example, with install path "A" and images path "B", "A\T1"
			// becomes "B\T1". A failed delete is swallowed and leaves NeedDeleteSystemImages true.
			if (this.NeedDeleteSystemImages)
			{
				var systemImagesPath = this.GetSystemImagesTemplateInstallPath();

				if (systemImagesPath != null)
				{
					var directory = systemImagesPath.Replace(Paths.SystemImagesInstallPath, Paths.SystemImagesPath);

					if (Directory.Exists(directory))
					{
						try
						{
							Directory.Delete(directory, true);
							this.NeedDeleteSystemImages = false;
						}
						catch { }
					}
				}
			}

			if (this.propCache != null)
			{
				// Change notifications are switched off before the handler is removed, so disposal
				// raises no property-change callbacks here.
				this.propCache.SetNotificationChanges(false);
				this.propCache.UnregisterOnPropertyChanged(this.HandlePropertyChanged);
				this.propCache.Dispose();
				this.propCache = null;
			}

			// The three permission objects are handled the same way: detached from
			// ApplySecurityPermissions and HandlePropertyChanged, then disposed and set to null.
			if (this.m_oCanCloseThisGraphicPermissions != null)
			{
				this.m_oCanCloseThisGraphicPermissions.UnregisterOnConfigurePermissions(this.ApplySecurityPermissions);
				this.m_oCanCloseThisGraphicPermissions.UnregisterOnPropertyChanged(this.HandlePropertyChanged);
				this.m_oCanCloseThisGraphicPermissions.Dispose();
				this.m_oCanCloseThisGraphicPermissions = null;
			}

			if (this.m_oCanOpenThisGraphicPermissions != null)
			{
				this.m_oCanOpenThisGraphicPermissions.UnregisterOnConfigurePermissions(this.ApplySecurityPermissions);
				this.m_oCanOpenThisGraphicPermissions.UnregisterOnPropertyChanged(this.HandlePropertyChanged);
				this.m_oCanOpenThisGraphicPermissions.Dispose();
				this.m_oCanOpenThisGraphicPermissions = null;
			}

			if (this.m_oCanEditDoActionPermissions != null)
			{
				this.m_oCanEditDoActionPermissions.UnregisterOnConfigurePermissions(this.ApplySecurityPermissions);
				this.m_oCanEditDoActionPermissions.UnregisterOnPropertyChanged(this.HandlePropertyChanged);
				this.m_oCanEditDoActionPermissions.Dispose();
				this.m_oCanEditDoActionPermissions = null;
			}

			if (this.screenTags != null)
			{
				// All three handlers this document registered on the screen tags are removed
				// before the collection is disposed.
				this.screenTags.UnregisterOnPropertyChanged(this.OnScreenTagPropertyChanged);
				this.screenTags.UnregisterOnPropertyChanging(this.OnScreenTagChanging2);
				this.screenTags.UnregisterOnPropertyChanged(this.HandlePropertyChanged);
				this.screenTags.Dispose();
				this.screenTags = null;
			}

			// Runs whether or not screenTags was set.
			this.RemoveScreenTagsItemsEvents();

			if (this.nameEntries != null)
			{
				// Each slot is set to null before the list is cleared and the field released.
				for (int i = 0; i < this.nameEntries.Count; i++)
				{
					this.nameEntries[i] = null;
				}

				this.nameEntries.Clear();
				this.nameEntries = null;
			}

			if (this.windowSize != null)
			{
				this.windowSize.Dispose();
				this.windowSize = null;
			}

			if (this.windowLocation != null)
			{
				this.windowLocation.Dispose();
				this.windowLocation = null;
			}

			if (this.titleExpr != null)
			{
				this.titleExpr.UnregisterOnAcceptExpressionValueEvent(this.Title_AcceptExpressionValueEvent);
				this.titleExpr.UnregisterOnPropertyChanged(this.HandlePropertyChanged);
				this.titleExpr.Dispose();
				this.titleExpr = null;
			}

			if (this.cachedItems != null)
			{
				// cachedItems and objectsById are only cleared, and their fields keep the empty
				// collections, unlike the lists that are set to null.
				this.cachedItems.Clear();
			}

			if (this.viewElement != null)
			{
				this.viewElement.Dispose();
				this.viewElement = null;
			}

			if (this.objectsById != null)
			{
				this.objectsById.Clear();
			}

			if (this.templateSecurityItems != null)
			{
				// Each security item is disposed before the list is cleared and dropped.
				foreach (GTemplateSecurityItem securityItem in this.templateSecurityItems)
				{
					securityItem.Dispose();
				}

				this.templateSecurityItems.Clear();
				this.templateSecurityItems = null;
			}

			// These references are only dropped, not disposed, since this method does not end
			// their lifetime.
			this.hostWindow = null;
			this.linkedReference = null;
			this.linkedOwner = null;
			this.linkedContext = null;

			DisposeBackgroundAnimator();

			// The base runs after the document's own state is gone. Only then is isCleanupPending
			// set, which turns every later call into a no-op.
			base.Dispose(disposing);

			this.isCleanupPending = true;
			this.isDisposing = false;
		}

        #endregion
    }
}
