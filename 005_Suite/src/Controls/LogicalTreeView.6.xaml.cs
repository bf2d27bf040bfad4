/*
 * Declares four delegate signatures for document notifications: change, creation and deletion pass
 * one path, while rename passes the old and new paths.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Suite.Controls;

namespace Suite.Controls
{
    public partial class LogicalTreeView
    {
        public delegate void DocChangedDelegate(string sPath);
        public delegate void DocCreatedDelegate(string sPath);
        public delegate void DocDeletedDelegate(string sPath);
        public delegate void DocRenamedDelegate(string sOldPath, string sNewPath);
    }
}
