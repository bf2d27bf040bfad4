/*
 * Gives scripts access to a browser control's address and reload action. Reading Url runs on the
 * control's UI dispatcher, and setting it depends on whether the control is already subscribed.
 * Reload is passed straight to the control.
 */
using System;
using System.Windows;
using Graphics.Objects.Properties;


namespace Graphics.Objects.ScriptObjects
{
    /// <summary>
    /// Класс для скриптового доступа к свойствам браузера
    /// </summary>
    public class ScriptBrowser : ScriptAbstracGObject, IBrowser
    {
        private GBrowserCtrl browserCtrl;

        public ScriptBrowser(GBrowserCtrl gObject) : base(gObject)
        {
            browserCtrl = gObject;
        }

        /// <summary>
        /// Адрес, на который нужно перейти
        /// </summary>
        public string Url
        {
            get
            {
                string Url = "";

                // The read runs synchronously on the component's dispatcher thread. Any exception
                // leaves the result as the empty string, while a null Url property gives null.
                browserCtrl.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        Url = browserCtrl.Url?.Expression;
                    }
                    catch (Exception)
                    {
                    }
                });

                return Url;
            }

            set
            {
                if (browserCtrl == null)
                    return;

                // Until the control is subscribed, the value is only stored as OnOpenValue and the
                // live expression is left unchanged.
                if (!browserCtrl.IsSubscribed)
                {
                    browserCtrl.Url.OnOpenValue = value;
                    return;
                }

                // The progress bar is shown only when going from an empty address to a non-empty
                // one, as on the first navigation.
                if (string.IsNullOrEmpty(browserCtrl.Url.Expression) && !string.IsNullOrEmpty(value))
                    browserCtrl.ShowProgressBar();

                browserCtrl.Url.Expression = value;
            }
        }

        /// <summary>
        /// Перезагрузить содержимое страницы
        /// </summary>
        public void Reload()
        {
            browserCtrl.Reload();             
        }

    }
}
