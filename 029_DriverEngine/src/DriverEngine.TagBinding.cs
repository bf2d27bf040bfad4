/*
 * Resolves a tag given as a name plus a driver-relative path to a loaded DriverDocument, then
 * changes how that document is driven. BindTag sets read/write trigger subscriptions, a periodic
 * refresh timer, or per-tag change subscriptions, depending on its flags. RefreshDocumentByPath
 * reopens the resolved document. Both methods do nothing if the path matches no entry in
 * documents.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System;
using System.Threading;
using DriverEditor;
using DriverEditor.Helpers;
using Editors;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using static System.String;
using Timer = System.Threading.Timer;
using Kernel.Security;

namespace DriverEngine
{
    public partial class DriverEngine : AbstractEngine
    {
        private void BindTag(string sTagIO, string sPath, bool bInterval, bool bEvent, bool bIsNotReturn, string sTrigger)
        {
            DriverDocument document;
            int          trig;

            // The key joins DriverPath, sPath and sTagIO and turns backslashes into forward
            // slashes, so it must match how keys in documents are stored.
            var sTagFullName = Paths.GetFullNameFromPath(Paths.FormPath(Paths.DriverPath, Paths.FormPath(sPath, sTagIO))).Replace('\\','/');
            document = null;
            if (documents.ContainsKey(sTagFullName))
                document = documents[sTagFullName];
            if (document == null)
                return;

            if (bIsNotReturn)
            {
                if (bInterval)
                {
                    document.IsTriggerRead = bEvent;
                    document.TriggerRead = bEvent ? sTrigger : "";
                }
                else
                {
                    document.IsTriggerWrite = bEvent;
                    document.TriggerWrite = bEvent ? sTrigger : "";
                }

                // The read/write flag and trigger are stored before this check, so an empty
                // trigger still clears them but skips subscribing.
                if (string.IsNullOrEmpty(sTrigger))
                    return;

                document.SubscribeTag(this, bEvent, subscriptionEvents, sTrigger, bInterval ? "Read" : "Write", -1, -1, -1, -1);
                return;
            }

            if (bInterval)
            {
                // The old timer is stopped before rescheduling so a document never gets two
                // timers; it is also stopped when refreshing is turned off.
                if (document.IsRefreshTimeRead || !bEvent)
                    StopRefresh(document);
                document.IsRefreshTimeRead = bEvent;
                // A numeric trigger such as "500" sets RefreshTime to 500; non-numeric text keeps
                // the previous interval.
                if (int.TryParse(sTrigger, out trig))
                    document.RefreshTime = trig;
                if (bEvent)
                    ScheduleRefresh(document);
                return;
            }

            // The flag is stored even when the document has no tag strings to subscribe.
            document.IsTagChanged = bEvent;
            if (!DocumentTypeStrings.ContainsKey(document))
                return;

            // The document's partial path is used with tabs turned into slashes, and one
            // subscription is made for each tag string.
            sTagIO = Paths.GetParcialPath(document.FullName);
            if (!string.IsNullOrEmpty(sTagIO))
                sTagIO = sTagIO.Replace("\t", "/");

            foreach (var tag in DocumentTypeStrings[document])
            {
                SubscribeTagChanges(document, tag, sTagIO, bEvent, -1);
            }
        }
        private void RefreshDocumentByPath(string sTagIO, string sPath, Dictionary<string, string> parameters)
        {
            var sTagFullName = Paths.GetFullNameFromPath(Paths.FormPath(Paths.DriverPath, Paths.FormPath(sPath, sTagIO))).Replace('\\', '/');
            DriverDocument document = null;
            if (documents.ContainsKey(sTagFullName))
                document = documents[sTagFullName];
            if (document != null)
            {
                // The document is reopened by its name under the caller's path, not by the full
                // key.
                OpenDriverDocument(document.Name, sPath);
            }
        }
    }
}
