/*
 * Holds an image property that is either a plain file reference or a dynamic table that maps
 * expression values to image file names, and turns the table into a BitmapImage at run time.
 * GetImage checks the rows against the expression's current text, falls back to the "_default_"
 * row, and loads the chosen file from the images path. SetNotificationChanges hooks child events
 * into Container_PropertyChanged and Container_PropertyChanging, which pass them on under the
 * names "SrcFile", "DynamicImage" or "DynamicSource". The InUndoRedo flag is pushed down to the
 * expression and to every row, and it mutes changing notifications while SetValue rebuilds the
 * rows. Deserialized rebuilds missing members after data contract loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Media.Imaging;
using Graphics.Objects.ItemObjects;
using Editors;
using Kernel.Messages;
using Kernel.Helpers;
using ConfigSuite;
using System.IO;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using System.Windows;
using System.Collections.Specialized;

namespace Graphics.Objects.Properties
{
	/// <summary>
	/// The contract name and namespace give the serialized identity, and KnownType lets
	/// GDynamicItemImage instances load where this type is declared.
	/// </summary>
	[DataContract(Name = "GGenericDynamicImage", Namespace = "Graphics.Objects.Properties"), KnownType(typeof(GDynamicItemImage))]
	public class GGenericDynamicImage : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
	{
		[DataMember(Name = "SrcFile")]
		private GBrowser _SrcFile;

		/// <summary>
		/// Optional in serialized data; when it is absent, Deserialized puts an empty collection in
		/// its place.
		/// </summary>
		[DataMember(Name = "DynamicImage", IsRequired = false)]
		private PHIObservableCollectionWpf<DynamicImagesColumns> _DynamicImage;

		[DataMember(Name = "DynamicSource")]
		private GExpr _DynamicExpr;

        /// <summary>
        /// Not serialized; _dynColumns_PropertyChanging and Container_PropertyChanging read it to
        /// skip changing notifications.
        /// </summary>
        private bool _inUndoRedo = false;

		public GBrowser SrcFile
		{
			get
			{
				return _SrcFile;
			}

			set
			{
				_SrcFile = value;
			}
		}

		public override bool InUndoRedo
		{
			get
			{
				return _inUndoRedo;
			}
			set
			{
				// The flag is copied to the expression and to each existing row, so nested objects
				// follow the same undo/redo state.
				_inUndoRedo = value;

				DynamicExpression.InUndoRedo = value;

				foreach (DynamicImagesColumns dic in DynamicImage)
				{
					dic.InUndoRedo = _inUndoRedo;
				}
			}
		}

		#region DYNAMIC SOURCE
		/// <summary>
		/// Établit si la source est dynamique (tableau des images dynamiques non vide)
		/// </summary>
		public bool IsDynamic
		{
			get
			{
				// Null only after Dispose or before Deserialized has run; in that case the
				// property reads as not dynamic.
				if (_DynamicImage == null)
					return false;

				return (DynamicImage.Count > 0);
			}
			set
			{
				// Setting false empties the table. Setting true on an empty table seeds one
				// "_default_" row with index 0 and no image. Setting true on a non-empty table
				// keeps its rows.
				if (!value)
					DynamicImage.Clear();

				if (DynamicImage.Count == 0 && value)
				{
					DynamicImage.Add(new DynamicImagesColumns() { Value = "_default_", Image="", Index=0});
					DynamicImage[0].RegisterOnPropertyChanged(new PropertyChangedEventHandler(Container_PropertyChanged));

					// Changing handlers are attached only in editing mode and when not subscribed,
					// the same condition SetNotificationChanges uses.
					if (!IsSubscribed && !RuntimeConfiguration.Program.IsRuntime)
						DynamicImage[0].RegisterOnPropertyChanging(new PropertyChangingEventHandler(Container_PropertyChanging));
				}

				SetChanged("IsDynamic");

				// Visibility depends only on IsDynamic, so its change is raised here.
				SetChanged("Visibility");
			}
		}

		public Visibility Visibility
		{
			get
			{
				if (!IsDynamic)
					return Visibility.Collapsed;

				return Visibility.Visible;
			}
		}

		/// <summary>
		/// Expression dynamique
		/// </summary>
		public virtual GExpr DynamicExpression
		{
			get
			{
				return _DynamicExpr;
			}

			set
			{
				_DynamicExpr = value;
			}
		}
		/// <summary>
		/// Tableau des expressions dynamiques
		/// </summary>
		public PHIObservableCollectionWpf<DynamicImagesColumns> DynamicImage
		{
			get
			{
				return _DynamicImage;
			}
		}
		#endregion DYNAMIC SOURCE

		public GGenericDynamicImage()
			:
			base()
		{
			_SrcFile = new GBrowser();
			_DynamicImage = new PHIObservableCollectionWpf<DynamicImagesColumns>();

			_DynamicExpr = new GExpr();
			// The display name is set here and again in Deserialized, so it exists whichever path
			// created the object.
			_DynamicExpr.PropertyName = "Dynamic Source";
		}

		public bool IsEqualDynamicImage(GGenericDynamicImage comparable)
		{
			// Rows are compared by position, so two tables holding the same rows in a different
			// order count as unequal.
			if (DynamicExpression.CompareTo(comparable.DynamicExpression) != 0)
				return false;

			if (_DynamicImage.Count != comparable.DynamicImage.Count)
				return false;

			for (int i = 0; i < comparable.DynamicImage.Count; i++)
			{
				if (comparable.DynamicImage[i].CompareTo(_DynamicImage[i]) != 0)
					return false;
			}

			return true;
		}

        /// <summary>
        /// Holds the image name picked by the last GetImage call. It is empty when nothing matched.
        /// </summary>
        private string _SelectedRuntimeImageSource = "";

        /// <summary>
        /// Méthode permettant de récupérer la source de l'image à partir de la source dynamique
        /// </summary>
        public BitmapImage GetImage(ref bool isGif)
		{
			string str = "";
			bool found = false;

			foreach (DynamicImagesColumns col in DynamicImage)
			{
				double result;

				// For the expression text "True", a row matches if its value is "true" in any case
				// with spaces trimmed, or "1". "False" pairs with "false" or "0" in the same way.
				// A boolean match stays set through the checks below.
				if (DynamicExpression.Expression.ToString() == "True")
				{
					if (col.Value.Trim().ToUpper() == "TRUE" || col.Value == "1")
					{
						str = col.Image;
						found = true;
					}
				}
				else if (DynamicExpression.Expression.ToString() == "False")
				{
					if (col.Value.Trim().ToUpper() == "FALSE" || col.Value == "0")
					{
						str = col.Image;
						found = true;
					}
				}

				// A decimal expression is compared numerically, so the expression "2.0" matches a
				// row valued "2". Other expressions need an exact string match.
				if (DynamicExpression.IsDecimal)
				{
					if (double.TryParse(col.Value, out result) && result == double.Parse(DynamicExpression.Expression))
					{
						str = col.Image;
						found = true;
					}
				}
				else if (col.Value == DynamicExpression.Expression)
				{
					str = col.Image;
					found = true;
				}

				// Rows are checked in collection order and the first match wins.
				if (found)
					break;
			}

			if (!found)
			{
				// When no row matches, the "_default_" row's image is used. If there is no such
				// row, str stays empty and null is returned.
				DynamicImagesColumns defaultColumn = DynamicImage.FirstOrDefault(col => col.Value == "_default_");

				if (defaultColumn != null)
					str = defaultColumn.Image;
			}

            _SelectedRuntimeImageSource = str;

            if (string.IsNullOrEmpty(str))
                return null;

			// isGif is only written once a name exists, so on a null return the caller's value is
			// left as it was. The check is case-sensitive, so ".GIF" is not flagged.
			isGif = (str != null) && str.EndsWith(".gif");

			BitmapImage returned = new BitmapImage();
			returned.BeginInit();

			try
			{
				// Remote non-GIF images load from a URI. All others load from a stream, and any
				// failure during setup returns null.
				if (RuntimeConfiguration.Program.IsRemote && !isGif)
				{
					returned.UriSource = new Uri(Paths.ImagesPath + str);
				}
				else
				{
					returned.StreamSource = Paths.GetStream(Paths.ImagesPath + str, FileMode.Open, FileAccess.Read, true, !isGif);

				}
				returned.EndInit();
			}
			catch (Exception)
			{
				returned = null;
			}

			return returned;
		}

		/// <summary>
		/// Selected image source for runtime only
		/// </summary>
		public string SelectedRuntimeImageSource
		{
			get
			{
				return _SelectedRuntimeImageSource;
			}
		}


        /// <summary>
        /// Changed handlers are always attached. Changing handlers, which feed undo tracking, are
        /// attached only when not subscribed and not in runtime mode.
        /// </summary>
        public void SetNotificationChanges(bool subscribed)
		{
			base.IsSubscribed = subscribed;

			if (!base.IsSubscribed && !RuntimeConfiguration.Program.IsRuntime)
			{
				_SrcFile.RegisterOnPropertyChanging(new PropertyChangingEventHandler(Container_PropertyChanging));
				_DynamicExpr.RegisterOnPropertyChanging(new PropertyChangingEventHandler(Container_PropertyChanging));
				_DynamicImage.RegisterOnPropertyChanging(new PropertyChangingEventHandler(_dynColumns_PropertyChanging));
			}

			_SrcFile.RegisterOnPropertyChanged(new PropertyChangedEventHandler(Container_PropertyChanged));
			_DynamicExpr.RegisterOnPropertyChanged(new PropertyChangedEventHandler(Container_PropertyChanged));

			_DynamicImage.RegisterOnCollectionChanged(new NotifyCollectionChangedEventHandler(_dynColumns_CollectionChanged));

			foreach (DynamicImagesColumns col in _DynamicImage)
			{
				col.RegisterOnPropertyChanged(new PropertyChangedEventHandler(Container_PropertyChanged));

				if (!base.IsSubscribed && !RuntimeConfiguration.Program.IsRuntime)
					col.RegisterOnPropertyChanging(new PropertyChangingEventHandler(Container_PropertyChanging));
			}
		}

        public virtual void SetItemsExprNotificationChanges(AcceptExpressionValueHandler handler)
		{
			DynamicExpression.RegisterOnAcceptExpressionValueEvent(handler);
		}

		/// <summary>
		/// Muted during undo/redo so that SetValue's rebuild records no changing step.
		/// </summary>
		void _dynColumns_PropertyChanging(object sender, PropertyChangingEventArgs e)
		{
			if (InUndoRedo)
				return;

			SetChanging("DynamicImage");
		}

		/// <summary>
		/// Every collection change is reported. On Add, only the first of NewItems gets handlers
		/// attached.
		/// </summary>
		void _dynColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			SetChanged("DynamicImage");

			if (e.Action != NotifyCollectionChangedAction.Add ||
				e.NewItems.Count == 0)
				return;

			DynamicImagesColumns newdic = e.NewItems[0] as DynamicImagesColumns;

			if (newdic == null)
				return;

			newdic.RegisterOnPropertyChanged(new PropertyChangedEventHandler(Container_PropertyChanged));

			if (IsSubscribed)
				return;

			if (!RuntimeConfiguration.Program.IsRuntime)
				newdic.RegisterOnPropertyChanging(new PropertyChangingEventHandler(Container_PropertyChanging));
		}

		void Container_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// An "Image" change from any sender, rows included, is reported as "SrcFile" before
			// the sender is even checked.
			if (e.PropertyName == "Image")
			{
				SetChanged("SrcFile");
				return;
			}

			if (sender == _DynamicImage)
			{
				SetChanged("DynamicImage");
				return;
			}

			if (sender == _DynamicExpr)
			{
				SetChanged("DynamicSource");
				return;
			}

			// Any other row property change is reported as "DynamicImage", except
			// "AcceptReservedWords".
			if (e.PropertyName != "AcceptReservedWords")
				SetChanged("DynamicImage");
		}

		void Container_PropertyChanging(object sender, PropertyChangingEventArgs e)
		{
			if (e.PropertyName == "Image")
			{
				SetChanging("SrcFile");
				return;
			}

			if (sender == _DynamicImage)
			{
				SetChanging("DynamicImage");
				return;
			}

			if (sender == _DynamicExpr)
			{
				SetChanging("DynamicSource");
				return;
			}

			// Only this fallback branch is muted by InUndoRedo. The earlier branches always raise
			// SetChanging.
			if (!InUndoRedo)
				SetChanging("DynamicImage");
		}


		public void SetValue(object newValue, string propertyName)
		{
			GGenericDynamicImage img = newValue as GGenericDynamicImage;

			if (img == null)
				return;

			// Nothing happens when the two objects are already equal under CompareTo.
			if (CompareTo(img) == 0)
				return;

			// IsDynamic is copied first, so the table is either cleared or seeded before the rows
			// are replaced.
			IsDynamic = img.IsDynamic;

			SrcFile = img.SrcFile.Clone() as GBrowser;
			SetChanged("SrcFile");

			DynamicImage.UnregisterOnCollectionChanged(new NotifyCollectionChangedEventHandler(_dynColumns_CollectionChanged));
			DynamicImage.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(Container_PropertyChanging));

			// Handlers are attached again with IsSubscribed false, so in editing mode the changing
			// handlers are attached too.
			SetNotificationChanges(false);

			if (!IsDynamic)
				return;

			// The flag stays on while the expression text and the rows are rebuilt from clones.
			// Collection adds still reach _dynColumns_CollectionChanged and raise "DynamicImage".
			InUndoRedo = true;
			DynamicExpression.InUndoRedo = true;
			DynamicExpression.Expression = img.DynamicExpression.Expression;

            DynamicImage.Clear();

            foreach (DynamicImagesColumns col in img.DynamicImage)
            {
				DynamicImagesColumns newdic = col.Clone() as DynamicImagesColumns;

                newdic.RegisterOnPropertyChanged(new PropertyChangedEventHandler(Container_PropertyChanged));
				newdic.RegisterOnPropertyChanging(new PropertyChangingEventHandler(Container_PropertyChanging));

				DynamicImage.Add(newdic);
            }

			InUndoRedo = false;
            DynamicExpression.InUndoRedo = false;
		}

		#region IEditorProperty Members

		private bool _isCommonPropertyEqual = true;

		[Browsable(false)]
		public bool IsCommonPropertyEqual
		{
			get
			{
				return _isCommonPropertyEqual;
			}
			set
			{
				// Notifies only when the value really changes.
				if (_isCommonPropertyEqual == value)
					return;

				_isCommonPropertyEqual = value;
				SetChanged("IsCommonPropertyEqual");
			}
		}

		#endregion

		#region Validation

		public virtual void CloneValidationEvents(object oTargetObject)
		{
		}

		[Browsable(false)]
		public bool HasError
		{
			get
			{
				return DynamicExpression.HasError;
			}
		}

		public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
		{
			// The text and filePath arguments are ignored, and the expression's own text is
			// checked instead.
			return _DynamicExpr.Validate(_DynamicExpr.Expression, ref errors, propertyName, objectName, fileName, "");
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Returns only 0 or 1, never a negative value, so it serves only as an equality test. It
		/// compares the file, then the dynamic flag, then the table.
		/// </summary>
		public int CompareTo(object obj)
		{
			GGenericDynamicImage comparable = obj as GGenericDynamicImage;

			if (comparable == null)
				return 1;

			if (comparable.SrcFile.CompareTo(SrcFile) != 0)
				return 1;

			if (comparable.IsDynamic.CompareTo(IsDynamic) != 0)
				return 1;

			if (comparable.IsEqualDynamicImage(this))
				return 0;

			return 1;
		}

		public virtual object Clone()
		{
			// Activator keeps the derived type, so every subclass needs a public parameterless
			// constructor. The expression and rows are copied only when dynamic; otherwise the
			// clone keeps the expression made by its constructor.
			object returned = Activator.CreateInstance(GetType());
			
			((GGenericDynamicImage)returned).SrcFile = SrcFile.Clone() as GBrowser;
			((GGenericDynamicImage)returned).IsDynamic = IsDynamic;
			
			// Dynamic Image
			if (IsDynamic)
			{
				((GGenericDynamicImage)returned).DynamicExpression = DynamicExpression.Clone() as GExpr;

                ((GGenericDynamicImage)returned).DynamicImage.SetCollection(DynamicImage);
			}

			return returned;
		}

		#endregion

		#region Dispose

		/// <summary>
		/// After disposal the members are null and IsDynamic reads false.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_SrcFile != null)
				{
					_SrcFile.Dispose();
					_SrcFile = null;
				}

				if (DynamicImage != null)
				{
					foreach (DynamicImagesColumns gid in DynamicImage)
						gid.Dispose();

					_DynamicImage.Clear();
					_DynamicImage = null;
				}

				if (_DynamicExpr != null)
					_DynamicExpr.Dispose();

				_DynamicExpr = null;
			}
		}

		#endregion

		#region Deserialization

		
		/// <summary>
		/// Data contract deserialization does not run the constructor or field initializers, so
		/// members missing from the data are null here. _SelectedRuntimeImageSource also stays null
		/// until GetImage runs.
		/// </summary>
		[OnDeserialized]
		public void Deserialized(StreamingContext context)
		{
			if (_SrcFile == null)
				_SrcFile = new GBrowser();

			if (_DynamicImage == null)
				_DynamicImage = new PHIObservableCollectionWpf<DynamicImagesColumns>();

			if (_DynamicExpr == null)
				_DynamicExpr = new GExpr();

			_DynamicExpr.PropertyName = "Dynamic Source";
		}
		#endregion
	}
}
