using System;
using System.Linq;
using System.Windows;

namespace Graphics.Objects
{
    public partial class GNetControl
    {
        #region Constructor

        static GNetControl()
        {
            NetControlSupportedSuperTypes = new Type[] {
                typeof(FrameworkElement)
            };
        }

        /// <summary>
        /// Clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls return here, so each resource below is released at most once.
            if (disposed) return;
            if (disposing)
            {
                if (vosDK4EEjP != null)
                {
                    vosDK4EEjP.Dispose();
                    vosDK4EEjP = null;
                }

                if (DtJDV0GFFM != null)
                {
                    // Handlers are detached before Dispose so DtJDV0GFFM holds no callbacks into
                    // this control.
                    DtJDV0GFFM.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    DtJDV0GFFM.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    DtJDV0GFFM.Dispose();
                    DtJDV0GFFM = null;
                }

                if (nQSmA0rAG9 != null)
                {
                    // Each entry leaves nQSmA0rAG9 before its value is disposed, so the map never
                    // holds a disposed value.
                    while (nQSmA0rAG9.Count > 0)
                    {
                        var kv = nQSmA0rAG9.ElementAt(0);
                        var config = kv.Value;
                        nQSmA0rAG9.Remove(kv.Key);
                        config.Dispose();
                    }

                    nQSmA0rAG9.Clear();
                    nQSmA0rAG9 = null;
                }

                if (i6mDukjYaq != null)
                {
                    // Stopped before disposal so no further tick runs.
                    i6mDukjYaq.Stop();
                    i6mDukjYaq.Dispose();
                    i6mDukjYaq = null;
                }

                // References are dropped only when disposing; the finalizer path skips straight to
                // the base call.
                dk7DgXt3Tm = null;
                aWMDT8m4OL = null;
                m_assembly = null;
                m_tControl = null;
                jKpm7XdvGV = null;
                U30mloKpaQ = null;
                RWCmRWWt31 = null;
                pTVmz20EI3 = null;
                KTDDoN032Q = null;
                DuvDrEVMrY = null;
                pZODyijE25 = null;
                i49DwDP7Wx = null;
            }
            base.Dispose(disposing);
            disposed = true;
        }
        #endregion
    }
}
