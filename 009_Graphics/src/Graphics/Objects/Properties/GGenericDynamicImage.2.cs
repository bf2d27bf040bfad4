/*
 * Holds an image property whose displayed picture can be picked from a list of value-to-image rows
 * by matching the current text of a dynamic expression. The source-file browser, the rows and the
 * expression are the serialized members. SetNotificationChanges routes their change and changing
 * notifications into SetChanged and SetChanging. GetImage takes the first row whose value matches
 * the expression, falls back to the "_default_" row, and loads that file from the images path.
 * SetValue copies another instance into this one, with InUndoRedo raised while the rows are
 * rebuilt.
 */
using System.Runtime.Serialization;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Attributes;
using ConfigSuite;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using System.ComponentModel;
using System.Collections.Specialized;
using Editors;

namespace Graphics.Objects.Properties
{
    [DataContract(Name = "GGenericDynamicImage", Namespace = "Graphics.Objects.Properties")]
    [KnownType(typeof(Graphics.Objects.ItemObjects.GDynamicItemImage))]
    public class GGenericDynamicImage : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        /// <summary>
        /// Stores the item image source file
        /// </summary>
        [DataMember(Name = "SrcFile")]
        private GBrowser SrcFile_Private;
        /// <summary>
        /// Stores the dynamic objects that are attached to the item
        /// </summary>
        [DataMember(Name = "DynamicImage", IsRequired = false)]
        private PHIObservableCollectionWpf<DynamicImagesColumns> DynamicImage_Private;
        /// <summary>
        /// Stores the dynamic expression used to calculate the dynamic objects
        /// </summary>
        [DataMember(Name = "DynamicSource")]
        private GExpr DynamicSource_Private;
        /// <summary>
        /// Stores the undo/redo state
        /// </summary>
        private bool InUndoRedo_Private = false;
        /// <summary>
        /// File name chosen by the last GetImage call and read through SelectedRuntimeImageSource.
        /// It stays empty until GetImage runs, and becomes empty when no row and no default row
        /// supplies an image.
        /// </summary>
        private string SelectedImage = "";
        private bool IsCommonPropertyEqual_Private = true;
        public GBrowser SrcFile
        {
            get { return SrcFile_Private; }
            set { SrcFile_Private = value; }
        }
        /// <summary>
        /// Gets or sets the binary flag
        /// This flag is used on Undo/Redo operations
        /// </summary>
        public override bool InUndoRedo
        {
            get { return InUndoRedo_Private; }
            set
            {
                // The flag is pushed down to every row and to the expression, so all parts of the
                // property share one undo/redo state.
                InUndoRedo_Private = value;
                foreach (DynamicImagesColumns idx in DynamicImage)
                    idx.InUndoRedo = InUndoRedo_Private;
                DynamicExpression.InUndoRedo = InUndoRedo_Private;
            }
        }
        /// <summary>
        /// Takes or sets a value that indicates if the item is a dynamic item
        /// </summary>
        public bool IsDynamic
        {
            get
            {
                // The property is dynamic only while at least one row exists. A null collection,
                // as after Dispose, reads as not dynamic.
                if (DynamicImage == null)
                    return false;
                else
                    return DynamicImage.Count > 0;
            }
            set
            {
                if (value == true)
                {
                    // Turning the property on seeds a single "_default_" row with an empty image
                    // at index 0, which GetImage uses as its fallback. If rows already exist,
                    // nothing is added, but the notifications below still fire.
                    if (DynamicImage_Private.Count == 0)
                    {
                        DynamicImage_Private.Add(new DynamicImagesColumns() { Value = "_default_", Image = "", Index = 0 });
                        DynamicImage_Private[0].RegisterOnPropertyChanged(OnItemPropertyChanged);
                        // Changing notifications are hooked only when not subscribed and not at
                        // runtime, the same rule SetNotificationChanges uses.
                        if (!IsSubscribed && !RuntimeConfiguration.Program.IsRuntime)
                            DynamicImage_Private[0].RegisterOnPropertyChanging(OnItemPropertyChanging);
                    }
                }
                else
                {
                    // Turning the property off removes all rows, so IsDynamic reads false
                    // afterwards.
                    DynamicImage.Clear();   //Clears the dinamic Objects collection
                }  
                SetChanged("IsDynamic");
                // Visibility is derived from IsDynamic, so it is announced along with it.
                SetChanged("Visibility");
            }
        }
        /// <summary>
        /// Takes the visibility status of the dynamic objects
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                if (IsDynamic)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Gets or sets the global dynamic expression
        /// </summary>
        public virtual GExpr DynamicExpression
        {
            get { return DynamicSource_Private; }
            set { DynamicSource_Private = value; }
        }
        /// <summary>
        /// Gets the dynamic image collection
        /// </summary>
        public PHIObservableCollectionWpf<DynamicImagesColumns> DynamicImage
        {
            get { return DynamicImage_Private; }
        }
        /// <summary>
        /// Initialize a new instance of the GGenericDynamicImage
        /// </summary>
        public GGenericDynamicImage()
        {
            // Every member is created here so the getters never return null before deserialization
            // or Dispose.
            SrcFile_Private = new GBrowser();
            DynamicImage_Private = new PHIObservableCollectionWpf<DynamicImagesColumns>();
            DynamicSource_Private = new GExpr();
            DynamicSource_Private.PropertyName = "Dynamic Source";
        }
        /// <summary>
        /// Compares a GGenericDynamicImage
        /// </summary>
        /// <param name="comparable">Comparable object to compare</param>
        /// <returns>Returns true if both items are equal</returns>
        public bool IsEqualDynamicImage(GGenericDynamicImage comparable)
        {
            // Row count is checked first, then the expression, then the rows pair by pair at the
            // same position. The same rows in a different order therefore count as different.
            if (DynamicImage.Count != comparable.DynamicImage.Count)
                return false;
            if (DynamicExpression.CompareTo(comparable.DynamicExpression) != 0)
                return false;
            for (int i = 0; i < comparable.DynamicImage.Count; i++)
            {
                if (comparable.DynamicImage[i].CompareTo(DynamicImage[i]) != 0)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Gets the BitmapImage
        /// </summary>
        /// <returns>Returns the item image</returns>
        public BitmapImage GetImage(ref bool isGif)
        {
            // Example: with expression "True" and rows {"_default_", a.png} and {"1", b.png}, the
            // first row matches none of the tests. The second row matches through "1", so b.png is
            // chosen. With no match at all, the "_default_" row's image is used.
            string selectedImg = "";
            bool found = false;
            foreach (DynamicImagesColumns idx in DynamicImage)
            {
                // Boolean expression text is matched loosely. "True" matches a row value of TRUE
                // in any case (trimmed) or "1", and "False" matches FALSE or "0". The checks below
                // still run on the same row.
                switch (DynamicExpression.Expression.ToString())
                {
                    case "True":
                        if (idx.Value.Trim().ToUpper() == "TRUE")
                        {
                            selectedImg = idx.Image;
                            found = true;
                        }
                        else if (idx.Value == "1")
                        {
                            selectedImg = idx.Image;
                            found = true;
                        }
                        break;
                    case "False":
                        if (idx.Value.Trim().ToUpper() == "FALSE")
                        {
                            selectedImg = idx.Image;
                            found = true;
                        }
                        else if (idx.Value == "0")
                        {
                            selectedImg = idx.Image;
                            found = true;
                        }
                        break;
                }
                // For a decimal expression, values are compared as numbers, so a row "5.0" matches
                // an expression "5". Row values that do not parse as numbers are skipped.
                // Otherwise the row value must equal the expression text exactly, case included.
                if (DynamicExpression.IsDecimal)
                {
                    double expVal = 0;
                    if (double.TryParse(idx.Value, out expVal) && expVal == double.Parse(DynamicExpression.Expression))
                    {
                        selectedImg = idx.Image;
                        found = true;
                    }
                }
                else if (idx.Value == DynamicExpression.Expression)
                {
                    selectedImg = idx.Image;
                    found = true;
                }
                //Cuando llega al primer value igual gana y ahi para, el resto no lo mira
                if (found)
                    break;
            }
            // The default row is only consulted when no row matched, so a matching row always wins
            // over "_default_".
            if (!found)
            {
                DynamicImagesColumns defaultCol = DynamicImage.FirstOrDefault(col => col.Value == "_default_");
                if (defaultCol != null)
                    selectedImg = defaultCol.Image;
            }
            // The choice is recorded even when it is empty, so SelectedRuntimeImageSource reflects
            // the latest lookup.
            SelectedImage = selectedImg;
            if (!String.IsNullOrEmpty(selectedImg))
            {
                BitmapImage rst = new BitmapImage();
                try
                {
                    // GIF detection is a case-sensitive ".gif" suffix test. Its negation is passed
                    // as the last argument of Paths.GetStream.
                    isGif = selectedImg.EndsWith(".gif");
                    rst.BeginInit();
                    rst.StreamSource = Paths.GetStream(Paths.ImagesPath + selectedImg, System.IO.FileMode.Open, System.IO.FileAccess.Read, true, !isGif);
                    // The UriSource is added only outside remote mode. In remote mode the bitmap
                    // comes from the stream alone.
                    if (!RuntimeConfiguration.Program.IsRemote)
                    {
                        rst.UriSource = new Uri(Paths.ImagesPath + selectedImg);
                    }
                    rst.EndInit();
                    return rst;
                }
                catch (Exception)
                {
                    // Any failure while loading returns null, the same result as having no image.
                    // isGif may already have been set by then.
                    return null;
                }
            }
            // Null when neither a matching row nor the default row gives a non-empty image name.
            return null;
        }
        public string SelectedRuntimeImageSource => SelectedImage;
        public void SetNotificationChanges(bool subscribed)
        {
            // Changed handlers are always attached. Changing handlers are attached only when not
            // subscribed and not at runtime. Rows added later are hooked by
            // OnDynamicImageCollectionChanged.
            IsSubscribed = subscribed;
            if (!IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                SrcFile_Private.RegisterOnPropertyChanging(OnItemPropertyChanging);
                DynamicSource_Private.RegisterOnPropertyChanging(OnItemPropertyChanging);
                DynamicImage_Private.RegisterOnPropertyChanging(OnDynamicImagePropertyChanging);
            }
            SrcFile_Private.RegisterOnPropertyChanged(OnItemPropertyChanged);
            DynamicSource_Private.RegisterOnPropertyChanged(OnItemPropertyChanged);
            DynamicImage_Private.RegisterOnCollectionChanged(OnDynamicImageCollectionChanged);
            foreach (DynamicImagesColumns idx in DynamicImage_Private)
            {
                idx.RegisterOnPropertyChanged(OnItemPropertyChanged);
                if (!IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    idx.RegisterOnPropertyChanging(OnItemPropertyChanging);
                }
            }

        }
        /// <summary>
        /// Sets the notification on the DynamicExpression
        /// </summary>
        /// <param name="handler">Handler</param>
        public virtual void SetItemsExprNotificationChanges(AcceptExpressionValueHandler handler)
        {
            // Only the expression receives the accept-value handler. The rows and the browser are
            // not involved.
            DynamicSource_Private.RegisterOnAcceptExpressionValueEvent(handler);
        }
        private void OnDynamicImagePropertyChanging(object nObj, PropertyChangingEventArgs ev)
        {
            // Changing notifications from the collection itself are suppressed during undo/redo.
            if (!InUndoRedo)
                SetChanging("DynamicImage");
        }
        private void OnDynamicImageCollectionChanged(object nObj, NotifyCollectionChangedEventArgs ev)
        {
            DynamicImagesColumns dImgC = null;
            // The change is reported for every collection action (add, remove or reset). Only
            // additions also hook the new row.
            SetChanged("DynamicImage");
            if (ev.Action == NotifyCollectionChangedAction.Add)
            {
                if (ev.NewItems.Count <= 0)
                    return;
                // Only the first of the new items is hooked.
                dImgC = ev.NewItems[0] as DynamicImagesColumns;
                if (dImgC == null)
                    return;
                dImgC.RegisterOnPropertyChanged(OnItemPropertyChanged);
                if (!IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    dImgC.RegisterOnPropertyChanging(OnItemPropertyChanging);
            }

        }
        private void OnItemPropertyChanged(object nObj, PropertyChangedEventArgs ev)
        {
            // Notifications are mapped by sender and property. Any "Image" change is reported as
            // SrcFile, the collection as DynamicImage, and the expression as DynamicSource. Any
            // other sender, except for AcceptReservedWords changes, is reported as DynamicImage.
            if (ev.PropertyName == "Image")
                SetChanged("SrcFile");
            else if (nObj == (DynamicImage_Private))
                SetChanged("DynamicImage");
            else if (nObj == (DynamicSource_Private))
                SetChanged("DynamicSource");
            else if (ev.PropertyName != "AcceptReservedWords")
                SetChanged("DynamicImage");
        }
        private void OnItemPropertyChanging(object nObj, PropertyChangingEventArgs ev)
        {
            // This mirrors OnItemPropertyChanged, except that the last fallback is skipped during
            // undo/redo and AcceptReservedWords is not filtered.
            if (ev.PropertyName == "Image")
                SetChanging("SrcFile");
            else if (nObj == (DynamicImage_Private))
                SetChanging("DynamicImage");
            else if (nObj == (DynamicSource_Private))
                SetChanging("DynamicSource");
            else if (!InUndoRedo)
                SetChanging("DynamicImage");
        }
        /// <summary>
        /// Sets the new value from the given object (GenericDynamicImage)
        /// </summary>
        /// <param name="newValue">Newvalue</param>
        /// <param name="propertyName">PropertyName to watch</param>
        public void SetValue(object newValue, string propertyName)
        {
            GGenericDynamicImage genDImg = newValue as GGenericDynamicImage;
            // Values that are not GGenericDynamicImage, or that CompareTo reports as equal, leave
            // this instance untouched.
            if (genDImg == null)
                return;

            if (CompareTo(genDImg) != 0)
            {
                // Copying IsDynamic first either clears the rows or seeds a "_default_" row. Any
                // seeded row is cleared again below before the copy.
                IsDynamic = genDImg.IsDynamic;
                SrcFile_Private = genDImg.SrcFile.Clone() as GBrowser;
                SetChanged("SrcFile");
                // The collection handlers are removed and then re-registered through
                // SetNotificationChanges(false), which also hooks changing handlers when not at
                // runtime.
                DynamicImage.UnregisterOnCollectionChanged(OnDynamicImageCollectionChanged);
                DynamicImage.UnregisterOnPropertyChanging(OnItemPropertyChanging);
                SetNotificationChanges(false);
                // The expression and rows are copied only for a dynamic source. A non-dynamic
                // source has already cleared the rows, and the expression is left as it was.
                if (IsDynamic)
                {
                    // InUndoRedo stays raised for the copy, so fallback changing notifications
                    // from the rows are suppressed while the list is rebuilt.
                    InUndoRedo = true;
                    DynamicExpression.InUndoRedo = true;
                    DynamicExpression.Expression = genDImg.DynamicExpression.Expression;
                    DynamicImage.Clear();

                    using (IEnumerator<DynamicImagesColumns> enumerator = genDImg.DynamicImage.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            // Rows are cloned so the two instances do not share row objects. Each
                            // clone gets both handlers, whatever the runtime flag.
                            DynamicImagesColumns idx = enumerator.Current.Clone() as DynamicImagesColumns;
                            idx.RegisterOnPropertyChanged(OnItemPropertyChanged);
                            idx.RegisterOnPropertyChanging(OnItemPropertyChanging);
                            // Each Add also reaches OnDynamicImageCollectionChanged, which reports
                            // DynamicImage as changed.
                            DynamicImage.Add(idx);
                        }
                    }
                    InUndoRedo = false;
                    DynamicExpression.InUndoRedo = false;
                }
            }
        }
        /// <summary>
        /// Takes or sets the IsCommonPropertyEqual status on common edit
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get
            {
                return IsCommonPropertyEqual_Private;
            }
            set
            {
                // The change is only reported when the value actually differs.
                if (IsCommonPropertyEqual_Private != value)
                {
                    IsCommonPropertyEqual_Private = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }
        /// <summary>
        /// Clones event when an object is cloned
        /// </summary>
        /// <param name="oTargetObject">Target Object</param>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }
        /// <summary>
        /// Takes a value that indicates if the property has an error
        /// </summary>
        [Browsable(false)]
        public bool HasError
        {
            // Only the expression can put the property in error.
            get { return DynamicSource_Private.HasError; }
        }
        /// <summary>
        /// Validates a string expression
        /// </summary>
        /// <param name="text">Expresion</param>
        /// <param name="errors">Errors List</param>
        /// <param name="propertyName">PropertyName</param>
        /// <param name="objectName">ObjectName</param>
        /// <param name="fileName">FileName</param>
        /// <param name="filePath">FilePath</param>
        /// <returns>Returns true if the expression is valid</returns>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // The stored expression is validated rather than the text argument, and the file path
            // is passed as empty.
            return DynamicSource_Private.Validate(DynamicSource_Private.Expression,
                                                  ref errors, 
                                                  propertyName, 
                                                  objectName, 
                                                  fileName, 
                                                  String.Empty);
        }
        /// <summary>
        /// CompareTo method
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>Returns 0 if both are equal</returns>
        public int CompareTo(object obj)
        {
            // The result is only ever 0 or 1, so it serves equality and not ordering. The rows and
            // expression are compared first, then SrcFile, then IsDynamic.
            GGenericDynamicImage comp = obj as GGenericDynamicImage;
            if (comp == null)
                return 1;
            if (!comp.IsEqualDynamicImage(this))
                return 1;
            if (comp.SrcFile.CompareTo(SrcFile) != 0)
                return 1;
            Boolean state = comp.IsDynamic;
            if (state.CompareTo(IsDynamic) != 0)
                return 1;
            return 0;
        }
        /// <summary>
        /// Clones the IGraphicProperty value
        /// </summary>
        /// <returns>Returns a Cloned object</returns>
        public virtual object Clone()
        {
            // Creating the runtime type keeps subclasses as their own type. Setting IsDynamic on
            // the new object seeds its default row before SetCollection fills the rows from this
            // one. The expression is cloned only when dynamic; otherwise the copy keeps its fresh
            // expression.
            object result = Activator.CreateInstance(GetType());
            ((GGenericDynamicImage)result).SrcFile = SrcFile.Clone() as GBrowser;
            ((GGenericDynamicImage)result).IsDynamic = IsDynamic;
            if (IsDynamic)
                ((GGenericDynamicImage)result).DynamicExpression = DynamicExpression.Clone() as GExpr;
            ((GGenericDynamicImage)result).DynamicImage.SetCollection(DynamicImage);
            return result;
        }
        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">Disposing state</param>
        protected override void Dispose(bool disposing)
        {
            // Members are disposed and their fields nulled, so the property reads as not dynamic
            // afterwards.
            if (disposing)
            {
                if (SrcFile_Private != null)
                    SrcFile_Private.Dispose();
                SrcFile_Private = null;
                if (DynamicSource_Private != null)
                    DynamicSource_Private.Dispose();
                DynamicSource_Private = null;
                if (DynamicImage_Private != null)
                {
                    foreach (DynamicImagesColumns idx in DynamicImage_Private)
                        idx.Dispose();
                    DynamicImage_Private.Clear();
                }
                DynamicImage_Private = null;
            }
        }
        /// <summary>
        /// Members missing from the serialized data, such as an absent "DynamicImage", are
        /// recreated here. The expression's label is reset on every load.
        /// </summary>
        [OnDeserialized]
        public void Deserialized(StreamingContext context)
        {
            if (SrcFile_Private == null)
                SrcFile_Private = new GBrowser();
            if (DynamicImage_Private == null)
                DynamicImage_Private = new PHIObservableCollectionWpf<DynamicImagesColumns>();
            if (DynamicSource_Private == null)
                DynamicSource_Private = new GExpr();
            DynamicSource_Private.PropertyName = "Dynamic Source";
        }

    }
}
