using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Input;
using Graphics.Objects;
using Editors;
using Graphics.Objects.ScriptObjects;
using Kernel.Logic;
using Kernel;
using ConfigSuite.Security;
using System.ComponentModel.Design;
using Kernel.Tag;
using Kernel.Helpers;
using Graphics.Objects.Properties;
using System.Linq;
using Graphics.Objects.ChartObjects;

namespace Graphics
{
    /// <summary>
    /// Represents the root of a drawing, and owns/refers to global resources.
    /// </summary>
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        #region Protected Methods

        /// <summary>
        /// Tears down the document once. Two flags guard it: isDisposing is set only after
        /// base.Dispose returns, so any later call exits at once, and disposeInProgress makes a
        /// nested call exit while the managed teardown below is still running. With disposing
        /// false, only base.Dispose runs and the flags are updated.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposing)
            {
                return;
            }
            if (disposeInProgress)
            {
                return;
            }
            if (disposing)
            {
                // This is set before any handlers are detached or children disposed, so a callback
                // that reaches Dispose again during teardown returns early instead of freeing the
                // same objects twice.
                disposeInProgress = true;
                Closed -= OnIgnoredEvent;
                if (cancellationSource != null)
                {
                    // Cancelling signals every token taken from this source, so work that observes
                    // it can stop before the objects it uses are disposed below.
                    cancellationSource.Cancel();
                }
                // Compilation resources are released here only when no compile is active.
                if (!compileActive)
                {
                    CleanupCompilation();
                }
                if (objectsByName != null)
                {
                    // Each pass takes the first remaining entry and removes it from the dictionary
                    // before disposing its object. The object is therefore gone from the name
                    // lookup by the time its own Dispose runs, and the loop ends when the count
                    // reaches zero.
                    while (objectsByName.Count > 0)
                    {
                        KeyValuePair<string, Graphics.Objects.IGraphicObject> keyValuePair = objectsByName.ElementAt(0);
                        Graphics.Objects.IGraphicObject graphicObject = keyValuePair.Value;
                        objectsByName.Remove(keyValuePair.Key);
                        graphicObject.Dispose();
                    }
                    objectsByName.Clear();
                    objectsByName = null;
                }
                if (graphicObjects != null)
                {
                    for (int i = 0; i < graphicObjects.Count; i++)
                    {
                        // Null slots are skipped. For each live object, the document's
                        // property-changed and name-validation handlers are detached before the
                        // object is disposed, so the object cannot call back into the document
                        // while it is being torn down. The slot is then nulled.
                        if (graphicObjects[i] != null)
                        {
                            graphicObjects[i].UnregisterOnPropertyChanged(OnSubjectPropertyChanged);
                            graphicObjects[i].UnregisterAcceptGraphicObjectNameHandler(isValidGraphicObjectName);
                            graphicObjects[i].Dispose();
                            graphicObjects[i] = null;
                        }
                    }
                    graphicObjects.Clear();
                    graphicObjects = null;
                }
                if (NeedDeleteSystemImages)
                {
                    // The folder to delete is found by replacing the install-path part of the
                    // template path with the runtime system-images path.
                    string text = GetSystemImagesTemplateInstallPath();
                    if (text != null)
                    {
                        text = text.Replace(Paths.SystemImagesInstallPath, Paths.SystemImagesPath);
                        if (Directory.Exists(text))
                        {
                            // Any failure to delete the folder is swallowed, so disposal
                            // continues. NeedDeleteSystemImages is cleared only after a delete
                            // succeeds, so after a failure it stays true.
                            try
                            {
                                Directory.Delete(text, true);
                                NeedDeleteSystemImages = false;
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                if (propCache != null)
                {
                    // Change notifications are switched off before the handler is detached and the
                    // cache disposed, so disposing the cache raises no property events into the
                    // document.
                    propCache.SetNotificationChanges(false);
                    propCache.UnregisterOnPropertyChanged(OnSubjectPropertyChanged);
                    propCache.Dispose();
                    propCache = null;
                }
                if (m_oCanCloseThisGraphicPermissions != null)
                {
                    // All three permission objects are released the same way: the
                    // permission-configuration and property-changed handlers are detached, then
                    // the object is disposed and the field nulled.
                    m_oCanCloseThisGraphicPermissions.UnregisterOnConfigurePermissions(ConfigurePermissions);
                    m_oCanCloseThisGraphicPermissions.UnregisterOnPropertyChanged(OnSubjectPropertyChanged);
                    m_oCanCloseThisGraphicPermissions.Dispose();
                    m_oCanCloseThisGraphicPermissions = null;
                }
                if (m_oCanOpenThisGraphicPermissions != null)
                {
                    m_oCanOpenThisGraphicPermissions.UnregisterOnConfigurePermissions(ConfigurePermissions);
                    m_oCanOpenThisGraphicPermissions.UnregisterOnPropertyChanged(OnSubjectPropertyChanged);
                    m_oCanOpenThisGraphicPermissions.Dispose();
                    m_oCanOpenThisGraphicPermissions = null;
                }
                if (m_oCanEditDoActionPermissions != null)
                {
                    m_oCanEditDoActionPermissions.UnregisterOnConfigurePermissions(ConfigurePermissions);
                    m_oCanEditDoActionPermissions.UnregisterOnPropertyChanged(OnSubjectPropertyChanged);
                    m_oCanEditDoActionPermissions.Dispose();
                    m_oCanEditDoActionPermissions = null;
                }
                if (screenTags != null)
                {
                    // All three handlers the document attached to screenTags are detached before
                    // it is disposed.
                    screenTags.UnregisterOnPropertyChanged(OnScreenTagChanged2);
                    screenTags.UnregisterOnPropertyChanging(OnScreenTagChanging2);
                    screenTags.UnregisterOnPropertyChanged(OnSubjectPropertyChanged);
                    screenTags.Dispose();
                    screenTags = null;
                }
                // This call is made whether or not screenTags was present above.
                RemoveScreenTagsItemsEvents();
                if (nameList != null)
                {
                    for (int j = 0; j < nameList.Count; j++)
                    {
                        nameList[j] = null;
                    }
                    nameList.Clear();
                    nameList = null;
                }
                if (windowSize != null)
                {
                    windowSize.Dispose();
                    windowSize = null;
                }
                if (windowLocation != null)
                {
                    windowLocation.Dispose();
                    windowLocation = null;
                }
                if (titleExpr != null)
                {
                    titleExpr.UnregisterOnAcceptExpressionValueEvent(Title_AcceptExpressionValueEvent);
                    titleExpr.UnregisterOnPropertyChanged(OnSubjectPropertyChanged);
                    titleExpr.Dispose();
                    titleExpr = null;
                }
                if (propertyValues != null)
                {
                    // propertyValues and tagNames are only emptied; the collections themselves
                    // stay assigned.
                    propertyValues.Clear();
                }
                if (viewElement != null)
                {
                    viewElement.Dispose();
                    viewElement = null;
                }
                if (tagNames != null)
                {
                    tagNames.Clear();
                }
                if (templateSecurityItems != null)
                {
                    foreach (GTemplateSecurityItem item in templateSecurityItems)
                    {
                        item.Dispose();
                    }
                    templateSecurityItems.Clear();
                    templateSecurityItems = null;
                }
                // These references are dropped without being disposed here.
                hostWindow = null;
                background = null;
                backgroundPictureUri = null;
                cachedBackground = null;
                DisposeBackgroundAnimator();
            }
            // base.Dispose runs on every call that passes the two guards at the top, whatever the
            // value of disposing.
            base.Dispose(disposing);
            isDisposing = true;
            disposeInProgress = false;
        }
        #endregion
    }
}
