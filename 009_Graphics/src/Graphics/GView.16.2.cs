using Editors;
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace Graphics
{
#nullable disable
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        #region Events, Delegates

        public delegate void SelectDocPropertiesHandler();
        public delegate bool UnCheckRibbon();
        /// <summary>
        /// Protected, so only this class and derived classes can declare or invoke handlers of this
        /// type.
        /// </summary>
        protected delegate void OnMouseWhile();
        /// <summary>
        /// Raised once before a batch save starts, with the count of documents in the list, so
        /// progress can be sized before the per-document updates arrive.
        /// </summary>
        public delegate void StartSaveHTMLDocsHandler(int numberOfDocuments);

        /// <summary>
        /// Evento che elimina il riferimento all'oggetto grafico che viene eliminato
        /// </summary>
        /// <param name="GraphicName">Nome dell'oggetto grafico eliminato</param>
        public delegate void ClearReferenceEventHandler(string GraphicName);

        /// <summary>
        /// Update Importations Folder 
        /// </summary>
        public delegate void UpdateImagesFolderHandler(string path);

        /// <summary>
        /// Aggiorna alla barra di stato lo stato del salvataggio della lista di documenti 
        /// </summary>
        /// <param name="documentName">Nome del documento in salvataggio </param>
        /// <param name="obejctName">Nome dell'oggetto che lo sta richiamando l'evento  </param>
        public delegate void UpdateSaveHTMLDocsHandler(string documentName, string obejctName, bool finalize = false);
        
        /// <summary>
        /// Chiede se ci sono problemi con gli oggetti logici
        /// </summary>
        /// <returns>True se ci sono problemi, in tutti gli altri casi False</returns>
        public delegate bool LogicObjectsHasErrorHandler();

        /// <summary>
        /// Evento di avvio di un messaggio
        /// </summary>
        /// <param name="oSelectedObject">Riferimento all'oggetto che lancia l'evento</param>
        public delegate void MsgHandler(object oSelectedObject);
        #endregion
        #region //GRAPHICS OBJECTS

        /// <summary>
        /// Members take values by position from 0, so None is the default value of an unset field,
        /// and inserting a member anywhere but the end shifts the number of every member after it.
        /// </summary>
        public enum GraphicsObjects
        {
            None, Button, TextBox, CheckBox, ComboBox, Bitmap, MultitagViewer,
            MatrixGrid, RadioButton, Alarm, Line, Rectangle, Ellipse, PolyLine, Polygon, Label,
            Grouping, NetControl, GroupBox, Tab, Menu, GroupScreen, Trend, TrendScottPlot, BarGraph, ScatterGraph, PieGraph, Symbol, UserObject, DataGrid, Dashboard, Slider, VideoPlayer, Browser, ListBox, DateTimePicker, SmartMessage
        };
        #endregion
    }
}
