using Editors;
using System.Threading;
using System.Windows.Controls;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;
using Graphics.Dialogs.Controls;
using System;
using Kernel.Logic;
using Kernel.Tag;
using System.ComponentModel;
using System.Linq;
using Graphics.Objects.ScriptObjects;
using ConfigSuite.Security;
using System.Windows.Threading;
using ConfigSuite;
using System.IO;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
#if false // repeat of GDocument.6.2.cs
        public void LoadAllContainers(bool validateObj = false)
        {
            // The screen's own links are made first; items are still processed even when this
            // returns early without linking.
            LoadContainer();

            int count = 0;
            IGraphicObject item2;

            List<MessageData> messages;

            // Items.Count is read on every pass, so items added during the loop are also linked.
            while (count < Items.Count)
            {
                item2 = Items[count];

                if (validateObj)
                {
                    messages = new List<MessageData>();
                    item2.Validate(ref messages, ((IRuntimeLoggerHelp)item2).ParentName, Path);
                }

                // Each item is unlinked before it is linked again, so repeated calls re-link
                // items.
                item2.CleanContainer();
                item2.LoadContainer();

                count++;
            }
        }

        public void LoadContainer()
        {
            // Nothing is linked on the thread named SAVE_HTML_THREAD_NAME.
            if (Thread.CurrentThread.Name == SAVE_HTML_THREAD_NAME) return;

            // With no view, or a disposed one, existing links are left unchanged.
            if (viewElement == null) return;

            if (viewElement.Disposed) return;

            viewElement.LoadContainer();

            windowSize._HeightTag.Container = viewElement;
            windowSize._WidthTag.Container = viewElement;
            windowLocation._LeftTag.Container = viewElement;
            windowLocation._TopTag.Container = viewElement;
            titleExpr.Container = viewElement;

            SetScreenTagsItemsEvents();
        }
#endif

        public void CleanContainer()
        {
            if (viewElement != null)
                viewElement.CleanContainer();

            // These links are cleared even when there is no view.
            windowSize._HeightTag.Container = null;
            windowSize._WidthTag.Container = null;
            windowLocation._LeftTag.Container = null;
            windowLocation._TopTag.Container = null;
            titleExpr.Container = null;
        }
    }
}
