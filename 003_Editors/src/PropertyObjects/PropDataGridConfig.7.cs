using System;
using System.Windows.Media;
using WPFHelpers.Collections;

namespace Editors.PropertyObjects
{
    /// <summary>
    /// Class containing extra proeprties for the property grid for the PropReadOut class.
    /// The instance of this class will be assigned in the property PropOut.Extended.
    /// This class is the assigned instance for when the PropReadOut is assigned the enumerator Extended.DataGrid.
    /// </summary>
    public partial class PropDataGridConfig
    {
        /// <summary>
        /// The static constructor sets these two shared brushes once, before any instance is
        /// created; the default constructor below reads them.
        /// </summary>
        static PropDataGridConfig()
        {
            aj1w6eEMI7g = Brushes.White;
            Bf4w61FaZI3 = Brushes.DodgerBlue;
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public PropDataGridConfig()
            : base()
        {
            // Text fields start as empty strings rather than null.
            u2Aw6WYLerj = "";
            cG6w60psq6G = "";
            Q1Aw6Z0D7w5 = "";
            fn3w6GSAay2 = "";
            iy5w6Dbf64k = new PropBrush() { SelectedBrush = Brushes.Black };
            CR6w6C0p9xP = new PropBrush() { SelectedBrush = Brushes.White };
            ppmw6F8u7oo = new PropBrush() { SelectedBrush = Brushes.Black };
            vXUw6YXolho = new PropBrush() { SelectedBrush = Brushes.White };
            yfMw6OLD1bQ = new PropBrush() { SelectedBrush = aj1w6eEMI7g };
            t2pw6Sem5r2 = new PropBrush() { SelectedBrush = Bf4w61FaZI3 };
            kwlw6PhyouG = new CsvPropConfig();
            NTEw67kAxBL = "";
            RMvw6b0PEMG = new PHIObservableCollectionWpf<DataGridColumn>();
            // The default date range covers the last hour, from one hour before construction up to
            // the time of construction.
            kVcw6c9WHYB = new PropEditDateTime()
            {
                StartDate = DateTime.Now.AddHours(-1),
                EndDate = DateTime.Now,
                IndexCBStart = 0,
                IndexCBEnd = 2,
                TagNameStartDate = string.Empty,
                TagNameEndDate = string.Empty
            };
            // By default 1000 entries are returned.
            mfdw6k3IFQI = 1000;
            GoDw6oyHaK7 = "";
            bK6w6ygKtaG = "";
        }
        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls return here, so each owned object is disposed at most once and
            // base.Dispose runs only on the first call.
            if (_disposed) return;
            if (disposing)
            {
                // Change notification is switched off first so that setting the fields to null
                // below raises no change events while the object is torn down.
                SetNotificationChanges(false);
                if (CR6w6C0p9xP != null)
                {
                    CR6w6C0p9xP.Dispose();
                    CR6w6C0p9xP = null;
                }
                if (iy5w6Dbf64k != null)
                {
                    iy5w6Dbf64k.Dispose();
                    iy5w6Dbf64k = null;
                }
                if (vXUw6YXolho != null)
                {
                    vXUw6YXolho.Dispose();
                    vXUw6YXolho = null;
                }
                if (ppmw6F8u7oo != null)
                {
                    ppmw6F8u7oo.Dispose();
                    ppmw6F8u7oo = null;
                }
                if (t2pw6Sem5r2 != null)
                {
                    t2pw6Sem5r2.Dispose();
                    t2pw6Sem5r2 = null;
                }
                if (yfMw6OLD1bQ != null)
                {
                    yfMw6OLD1bQ.Dispose();
                    yfMw6OLD1bQ = null;
                }
                if (kVcw6c9WHYB != null)
                {
                    kVcw6c9WHYB.Dispose();
                    kVcw6c9WHYB = null;
                }
                if (kwlw6PhyouG != null)
                {
                    kwlw6PhyouG.Dispose();
                    kwlw6PhyouG = null;
                }
                NTEw67kAxBL = null;
                if (RMvw6b0PEMG != null)
                {
                    // Each column in the collection is disposed before the collection is cleared,
                    // because Clear only removes the items.
                    foreach (var item in RMvw6b0PEMG)
                    {
                        item.Dispose();
                    }
                    RMvw6b0PEMG.Clear();
                    RMvw6b0PEMG = null;
                }
            }
            // The base class is disposed after this class has released its own objects, and
            // _disposed is set only once that call returns.
            base.Dispose(disposing);
            _disposed = true;
        }
    }
}
