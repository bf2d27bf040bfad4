using System;

namespace Graphics.Objects.ScriptObjects
{
    public class ScriptBrowser : ScriptAbstracGObject, IBrowser
    {
        GBrowserCtrl gObject;
#if false // repeat of ScriptBrowser.cs
        ///<summary>Url, shown in browser.</summary>
        public string Url
        {
            get
            {
                string s = "";

                ((System.Windows.Threading.DispatcherObject)gObject.Component).Dispatcher.Invoke(() =>
                {
                    try
                    {
                        s = gObject.Url?.Expression;
                    }
                    catch (Exception)
                    {
                    }
                });
                return s;
            }
            set
            {
                if (gObject == null)
                    return;
                // Before subscription the value is only kept as the opening address, and no
                // progress bar is shown.
                if (!gObject.IsSubscribed)
                {
                    gObject.Url.OnOpenValue = value;
                    return;
                }
                // The progress bar shows only when going from no address to a non-empty one.
                if (string.IsNullOrEmpty(gObject.Url.Expression) && !string.IsNullOrEmpty(value))
                {
                    gObject.ShowProgressBar();
                }
                gObject.Url.Expression = value;
            }
        }

        ///<summary>Reloads the page.</summary>
        public void Reload()
        {
            gObject.Reload();
        }

        public ScriptBrowser(GBrowserCtrl gObject) : base(gObject)
        {
            this.gObject = gObject;
        } 
#endif
    }
    
}
