using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace Kernel.Tag
{
    /// <summary>
    /// A tags document's engineering password and its hash (EPHC), as the documents of the editors keep theirs
    /// (AbstractDocument): the studio (005 Main.SettingsDialogs.cs, StudioTreeView) protects tags documents with them.
    /// </summary>
    public partial class TagManager
    {
        public delegate void UDTRenamedHandler(string oldName, string newName);
        public delegate void UDTFolderRenamedHandler(List<string> oldNames, List<string> newNames);
        public delegate void UDTDeletedHandler(string name);
        public delegate void UDTDeleteDlgHandler(string name);
        public delegate void UDTFolderDeleteDlgHandler(List<string> namesInUse);
        public delegate void TagManagerReloadingHandler(string name);

        private static UDTRenamedHandler udtRenamed, udtChanged;
        private static UDTFolderRenamedHandler udtFolderRenamed;
        private static UDTDeletedHandler udtDeleted, udtFolderDeleted;
        private static UDTDeleteDlgHandler udtDeleteDlg;
        private static UDTFolderDeleteDlgHandler udtFolderDeleteDlg;
        private static TagManagerReloadingHandler tagManagerReloading;

        // The studio (005 Main.Constructor.cs) follows the data types (UDT) renamed, changed and deleted, and is asked to
        // tell the user why a data type still in use is not deleted.
        public static void RegisterOnUDTRenamed(UDTRenamedHandler handler) { udtRenamed += handler; }
        public static void RegisterOnUDTFolderRenamed(UDTFolderRenamedHandler handler) { udtFolderRenamed += handler; }
        public static void RegisterOnUDTChanged(UDTRenamedHandler handler) { udtChanged += handler; }
        public static void RegisterOnUDTDeleted(UDTDeletedHandler handler) { udtDeleted += handler; }
        public static void RegisterOnUDTFolderDeleted(UDTDeletedHandler handler) { udtFolderDeleted += handler; }
        public static void RegisterOnUDTDeleteDlg(UDTDeleteDlgHandler handler) { udtDeleteDlg += handler; }
        public static void RegisterOnUDTFolderDeleteDlg(UDTFolderDeleteDlgHandler handler) { udtFolderDeleteDlg += handler; }
        public static void RegisterOnTagManagerReloading(TagManagerReloadingHandler handler) { tagManagerReloading += handler; }

        /// <summary>A data type's document was renamed in the project tree (005 StudioTreeNode).</summary>
        public static void OnUDTRenamed(string oldName, string newName)
        {
            udtRenamed?.Invoke(oldName, newName);
        }

        private static void RaiseUDTChanged(string oldName, string newName) { udtChanged?.Invoke(oldName, newName); }

        private static void RaiseUDTFolderRenamed(List<string> oldNames, List<string> newNames) { udtFolderRenamed?.Invoke(oldNames, newNames); }

        private static void RaiseTagManagerReloading(string name) { tagManagerReloading?.Invoke(name); }

        private static void RaiseUDTDeleteDlg(string name) { udtDeleteDlg?.Invoke(name); }

        /// <summary>
        /// The data types of a folder about to be deleted (005 TreeViewHelpers): allowed only while no tag is an
        /// instance of any of them; else the studio is told which are in use (UDTFolderDeleteDlg).
        /// </summary>
        public static bool OnDeleteUDTFolder(List<string> names)
        {
            List<string> inUse = names.Where(n => getTagsWithDataType(n) > 0).ToList();
            if (inUse.Count > 0)
            {
                udtFolderDeleteDlg?.Invoke(inUse);
                return false;
            }
            foreach (string name in names)
                udtFolderDeleted?.Invoke(name);
            return true;
        }

        [DataMember(Name = "EngineeringPassword", Order = 5, EmitDefaultValue = false)]
        private string engineeringPassword;

        [DataMember(Name = "EPHC", Order = 6, EmitDefaultValue = false)]
        private string ephc;

        public string EngineeringPassword
        {
            get { return engineeringPassword ?? ""; }
            set { engineeringPassword = value; }
        }

        /// <summary>The stored hash matches the password given (or the document's own); a document never hashed passes.</summary>
        public bool ValidateEPHC(string encryptedPassword = null)
        {
            if (ephc == null)
                return true;
            return ephc == EncryptMD5(encryptedPassword ?? EngineeringPassword);
        }

        public void UpdateEPHC()
        {
            ephc = EncryptMD5(EngineeringPassword);
        }

        private static string EncryptMD5(string text)
        {
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
            StringBuilder builder = new StringBuilder();
            foreach (byte b in hash)
                builder.Append(b.ToString("x2"));
            return builder.ToString();
        }
    }
}
