/*
 * Lets the AI builder rename a project document through the studio tree. RenameDocumentForAI
 * checks the studio state and the new name, then matches the requested project-relative path first
 * against the renameable descriptors and then against a live tree node. It renames through the
 * node, reopens the view if it was open, and restores captured snapshots when a step fails.
 * IsRenameableDocumentNode is the filter that decides which tree nodes qualify. All of this relies
 * on _root, _container and Kernel.Helpers.Paths.ProjectPath.
 */
using ConfigSuite;
using ConfigSuite.Extensions;
using ConfigSuite.ViewModels;
using DatabaseEditor;
using Editors;
using Kernel.Partitions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Suite.AI.Context;
using Suite.AI.Host;
using Suite.AI.Plan;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Controls
{
    /// <summary>
    /// Lógica de interacción para StudioTreeView.xaml
    /// </summary>
    public partial class StudioTreeView
    {
        /// <summary>
        /// Preconditions are checked in order (runtime, open project, path form, name validity,
        /// dirty documents) before any lookup, and each failure comes back as a Failed result with
        /// a reason rather than as an exception.
        /// </summary>
        internal AIDocumentRenameResult RenameDocumentForAI(string documentPath, string newName)
        {
            if (Main.IsRunning)
                return AIDocumentRenameResult.Failed("Documents cannot be renamed while Runtime is running.");
            if (_root == null)
                return AIDocumentRenameResult.Failed("No project is open.");
            if (string.IsNullOrWhiteSpace(Kernel.Helpers.Paths.ProjectPath))
                return AIDocumentRenameResult.Failed("No project is open.");
            // A null documentPath passes this check; it is then treated as an empty string at the
            // descriptor lookup and fails there.
            if (documentPath != null && Path.IsPathRooted(documentPath))
                return AIDocumentRenameResult.Failed("documentPath must be project-relative.");
            string validationError = "";
            // validationError is passed by ref so the policy can supply the reason that is
            // returned on rejection.
            if (!AIDocumentRenamePolicy.TryValidateNewName(newName, ref validationError))
                return AIDocumentRenameResult.Failed(validationError);

            Main activeMain = _container as Main;
            // The dirty-document check only runs when the container is a Main.
            if (activeMain != null && activeMain.HasDirtyDocumentsForAI())
                return AIDocumentRenameResult.Failed("Close or save dirty documents before renaming a document with AI Builder.");

            IReadOnlyList<AIRenameableDocumentContext> descriptors = GetRenameableDocumentsForAI();
            // The input is trimmed and compared case-insensitively, so " Scripts/A.x " matches a
            // descriptor "scripts/a.x".
            AIRenameableDocumentContext descriptor = descriptors.FirstOrDefault(d => string.Equals(d.DocumentPath, (documentPath ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            if (descriptor == null)
                return AIDocumentRenameResult.Failed($"Document '{documentPath}' is not available in renameableDocuments.");

            // The node is found by recomputing each renameable node's project-relative path with
            // the same normalization as the descriptor. A document that disappeared after the
            // descriptors were listed fails here.
            StudioTreeNode node = EnumerateNodes(_root).FirstOrDefault(n => IsRenameableDocumentNode(n) && string.Equals(AIDocumentRenamePolicy.NormalizeDocumentPath(Path.GetRelativePath(Kernel.Helpers.Paths.ProjectPath, n.Path)), descriptor.DocumentPath, StringComparison.OrdinalIgnoreCase));
            if (node == null)
                return AIDocumentRenameResult.Failed($"Document '{documentPath}' is no longer available.");

            string oldFullPath = Path.GetFullPath(node.Path);
            string oldName = node.NodeName;
            string destinationRelative = AIDocumentRenamePolicy.GetDestinationDocumentPath(descriptor.DocumentPath, newName);
            // The destination path uses '/' separators, so they are converted to the platform
            // separator before combining and resolving to a full path.
            string destinationFullPath = Path.GetFullPath(Path.Combine(Kernel.Helpers.Paths.ProjectPath, destinationRelative.Replace('/', Path.DirectorySeparatorChar)));
            // The project root is resolved and stripped of trailing separators before the
            // containment check, so a name that resolves outside the project is rejected.
            if (!IsPathWithinProject(Path.GetFullPath(Kernel.Helpers.Paths.ProjectPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), destinationFullPath))
                return AIDocumentRenameResult.Failed("The destination path is outside the active project.");
            // Only an exact ordinal match is rejected; a change in letter case alone continues.
            if (string.Equals(oldName, newName.Trim(), StringComparison.Ordinal))
                return AIDocumentRenameResult.Failed("newName is identical to the current document name.");

            // True when source and destination differ only in case. In that case the existence
            // check is skipped, because File.Exists could find the source file itself.
            bool directoryCase = string.Equals(oldFullPath, destinationFullPath, StringComparison.OrdinalIgnoreCase);
            if (!directoryCase && File.Exists(destinationFullPath))
                return AIDocumentRenameResult.Failed($"Destination document '{destinationRelative}' already exists.");

            string temporaryName = "";
            string temporaryFullPath = "";
            // For a case-only change such as "main" to "Main", a unique temporary name is chosen
            // so the rename goes old to temp to new. The loop repeats until no file with that name
            // exists.
            if (string.Equals(oldName, newName.Trim(), StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(oldName, newName.Trim(), StringComparison.Ordinal))
            {
                do
                {
                    temporaryName = "__AIRenameTemp" + Guid.NewGuid().ToString("N");
                    temporaryFullPath = Path.Combine(Path.GetDirectoryName(oldFullPath), temporaryName + Path.GetExtension(oldFullPath));
                }
                while (File.Exists(temporaryFullPath));
            }

            // The open state is recorded before renaming so the view can be reopened at the new
            // path afterwards.
            bool wasOpen = activeMain != null && activeMain.IsViewOpened(oldFullPath) != null;

            // Snapshots of all three paths are taken before any change so RestoreRenameFailure can
            // undo partial work. The temporary path is empty when it is unused.
            var renameSnapshots = CaptureRenameSnapshots(new[] { oldFullPath, destinationFullPath, temporaryFullPath });

            try
            {
                if (!string.IsNullOrWhiteSpace(temporaryName))
                {
                    string tempMessage;
                    if (!node.TryResolveName(temporaryName, out tempMessage))
                    {
                        RestoreRenameFailure(node, oldName, oldFullPath, destinationFullPath, renameSnapshots);
                        return AIDocumentRenameResult.Failed(tempMessage);
                    }
                }

                string message;
                if (!node.TryResolveName(newName, out message))
                {
                    RestoreRenameFailure(node, oldName, oldFullPath, destinationFullPath, renameSnapshots);
                    return AIDocumentRenameResult.Failed(message);
                }

                // TryResolveName can report success without the file existing on disk, so the
                // file's presence is verified before success is reported.
                if (!File.Exists(destinationFullPath))
                {
                    RestoreRenameFailure(node, oldName, oldFullPath, destinationFullPath, renameSnapshots);
                    return AIDocumentRenameResult.Failed($"Studio did not create the destination document '{destinationRelative}'.");
                }

                if (wasOpen)
                {
                    Main main = _container as Main;
                    if (main != null && main.IsViewOpened(destinationFullPath) == null)
                    {
                        main.OpenView(destinationFullPath);
                    }
                }

                // NewDocumentPath is made relative to the trimmed project root and normalized the
                // same way as descriptor paths.
                return new AIDocumentRenameResult
                {
                    Success = true,
                    OldDocumentPath = descriptor.DocumentPath,
                    NewDocumentPath = AIDocumentRenamePolicy.NormalizeDocumentPath(Path.GetRelativePath(Path.GetFullPath(Kernel.Helpers.Paths.ProjectPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), destinationFullPath)),
                    DocumentKind = descriptor.DocumentKind
                };
            }
            catch (Exception ex)
            {
                // Exceptions raised during the rename are rolled back in the same way as reported
                // failures.
                RestoreRenameFailure(node, oldName, oldFullPath, destinationFullPath, renameSnapshots);
                return AIDocumentRenameResult.Failed(ex.Message);
            }
        }

        /// <summary>
        /// Returns false for folders, system, locked and template nodes, editor and RBS nodes,
        /// nodes without an editor, editors that forbid renaming, and missing files.
        /// </summary>
        private static bool IsRenameableDocumentNode(StudioTreeNode node)
        {
            if (node == null ||
                node.IsFolder ||
                node.IsSystem ||
                node.IsLocked ||
                node.IsSystemTemplate ||
                node.IsEditor ||
                node.IsRbsFact ||
                node.IsRbsAssertion ||
                node.Editor == null)
                return false;

            if (!node.Editor.CanRenameDocument)
                return false;
            if (!File.Exists(node.Path))
                return false;

            // These two reserved documents are excluded by a case-sensitive name match within
            // their editor type.
            if (node.Editor is ScriptEditor.SEditor && string.Equals(node.NodeName, "Startup", StringComparison.Ordinal))
                return false;
            if (node.Editor is TagsEditor.TEditor && string.Equals(node.NodeName, "SystemTags", StringComparison.Ordinal))
                return false;

            try
            {
                // The final decision is the editor's IsDeletable for the normalized name. A blank
                // name allows the rename, and any exception excludes the node.
                string normalizedName = Kernel.Helpers.Paths.GetNameFromPath(node.Path);
                return !string.IsNullOrWhiteSpace(normalizedName)
                    ? node.Editor.IsDeletable(normalizedName)
                    : true;
            }
            catch
            {
                return false;
            }
        }
    }
}
