/*
 * Exposes a user-object document's window size and three flags (block in dashboards, include
 * background, can resize) as editable properties, and keeps them in step with the document. The
 * constructor builds each wrapped value from the document and hooks it to OnPropertyChanging and
 * OnPropertyChanged. OnPropertyChanging re-raises an edit under a "UserObject"-prefixed name.
 * OnPropertyChanged writes the edit back to the document and then raises this object's own
 * PropertyChanged. A size change also pulls oversized or far-out child objects back toward the
 * view, and Validate checks all four values together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Schema;
using System.Xml.Serialization;

using ConfigSuite;
using Editors;
using Kernel.Messages;
using Memento;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;


namespace Graphics.Objects.Properties
{
	[ConfigSuite.AttributeHelper.AttributeDisplayName("DisplayName_GUserObject")]
	public class UserObjectDocProperty : AvalonDock.GenericDocProperty
	{
		#region Fields
	
		protected GSize m_Size;
		protected GPropBool m_bBlockInDashboards;
		protected GPropBool m_bIncludeBackground;
		protected GPropBool m_bCanResize;
		
		#endregion
		#region Constructeur
		public UserObjectDocProperty(GDocument doc)
			: base(doc)
		{
			// When the document already has a WindowSize, that same instance is edited here, so
			// the document sees changes to it; otherwise a fresh GSize is used until the first
			// size change stores it.
			m_Size = (GDocument.WindowSize != null) ? GDocument.WindowSize : new GSize();
			m_Size.DisplayWidthTag.IsEnabled = true;
			m_Size.DisplayWidthTag.IsCommonPropertyEqual = true; 
			m_Size.DisplayHeightTag.IsEnabled = true;
			m_Size.DisplayHeightTag.IsCommonPropertyEqual = true; 
			
			// IsCommonPropertyEqual is set after these registrations, so its notification reaches
			// OnPropertyChanged, which ignores it by name.
			m_Size.RegisterOnPropertyChanged(OnPropertyChanged);
			m_Size.RegisterOnPropertyChanging(OnPropertyChanging);
			m_Size.IsCommonPropertyEqual = true;
			
			// Each flag copies the document's value once here; afterwards the flow is one way,
			// from the flag to the document in OnPropertyChanged.
			m_bIncludeBackground = new GPropBool {Value = GDocument.IncludeBackground};
			m_bIncludeBackground.RegisterOnPropertyChanged(OnPropertyChanged);
			m_bIncludeBackground.RegisterOnPropertyChanging(OnPropertyChanging);
			m_bIncludeBackground.IsCommonPropertyEqual = true;

			m_bBlockInDashboards = new GPropBool {Value = GDocument.BlockInDashboards};
			m_bBlockInDashboards.RegisterOnPropertyChanged(OnPropertyChanged);
			m_bBlockInDashboards.RegisterOnPropertyChanging(OnPropertyChanging);
			m_bBlockInDashboards.IsCommonPropertyEqual = true;

			m_bCanResize = new GPropBool {Value = GDocument.CanResize};
			m_bCanResize.RegisterOnPropertyChanged(OnPropertyChanged);
			m_bCanResize.RegisterOnPropertyChanging(OnPropertyChanging);
			m_bCanResize.IsCommonPropertyEqual = true;
		}
		#endregion
		#region Properties
		[ExpandableObject]
		[AttributeHelper.OrderCategory(3),
		AttributeHelper.IsChildCategorized(false),
		AttributeHelper.AttributeCategory("Category_Info"),
		AttributeHelper.AttributeTooltip("PropertyGrid_Info_Size"),
		AttributeHelper.AttributeDescription("Description_SizeValue"),
		AttributeHelper.AttributeDisplayName("DisplayName_Size"),
		TypeConverter (typeof(ExpandableObjectConverter))]
		public GSize Size
		{
			get { return m_Size; }
			// Replacing the object only raises "Size"; the handlers registered in the constructor
			// are not attached to the new value here.
			set { m_Size = value; SetChanged("Size");}
		}
		
		// Pour le DashBoard
		[AttributeHelper.AttributeTooltip("PropertyGrid_Config_BlockInDashBoards")]
		[AttributeHelper.AttributeDescription("Description_BlockInDashboards")]
		[AttributeHelper.AttributeCategory("Category_Configuration")]
		[AttributeHelper.OrderCategory(2)]
		[AttributeHelper.AttributeDisplayName("DisplayName_BlockInDashboards")]
		public GPropBool BlockInDashboards
		{
			get { return m_bBlockInDashboards; }
			set { m_bBlockInDashboards = value; SetChanged("BlockInDashboards");}
		}
		
		[AttributeHelper.AttributeCategory("Category_Configuration")]
		[AttributeHelper.AttributeDisplayName("DisplayName_IncludeBackground")]
		[AttributeHelper.AttributeDescription("Description_IncludeBackground")]
		[AttributeHelper.AttributeTooltip("PropertyGrid_Config_KeepBackgroundSize")]
		[AttributeHelper.OrderCategory(2)]
		public GPropBool IncludeBackground
		{
			get { return m_bIncludeBackground; }
			set { m_bIncludeBackground = value; SetChanged("IncludeBackground");}
		}
		
		[AttributeHelper.AttributeCategory("Category_Configuration")]
		[AttributeHelper.OrderCategory(3),
		AttributeHelper.AttributeDisplayName("DisplayName_CanResize"),
		AttributeHelper.AttributeDescription("Description_CanResize"),
		AttributeHelper.AttributeTooltip("PropertyGrid_Config_CanResize"),]
		public GPropBool CanResize
		{
			get { return m_bCanResize; }
			set { m_bCanResize = value; SetChanged("CanResize");}
		}

	    [AttributeHelper.AttributeDescription("Description_ObjectTags"),
	     AttributeHelper.AttributeTooltip("PropertyGrid_Config_ObjectTags"),
	     AttributeHelper.AttributeDisplayName("DisplayName_ObjectTags"),
	     AttributeHelper.OrderCategory(4),
	     AttributeHelper.AttributeCategory("Category_Configuration")]
	    public DictionaryOfScreenTags ScreenTags
	    {
	        // Has no backing field, so every read returns whatever dictionary the document
	        // currently holds.
	        get => GDocument.ScreenTags;
	    }

	    #endregion
		#region EventHandler
		/// <summary>
		/// Senders are matched with Equals, in a fixed order; a sender other than these four passes
		/// its own property name through unchanged.
		/// </summary>
		private void OnPropertyChanging(object sender, PropertyChangingEventArgs e)
		{
			if (sender.Equals(m_Size))
			{
				SetChanging("UserObjectSize");
				return;
			}
			if (sender.Equals(m_bCanResize))
			{
				SetChanging("UserObjectCanResize");
				return;
			}
			if (sender.Equals(m_bIncludeBackground))
			{
				SetChanging("UserObjectIncludeBackground");
				return;
			}
			if (sender.Equals(m_bBlockInDashboards))
			{
				SetChanging("UserObjectBlockInDashboards");
				return;
			}
			SetChanging(e.PropertyName);
		}
		
		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Skips the notification raised when the constructor sets IsCommonPropertyEqual on
			// each wrapped value after registering.
			if (e.PropertyName == "IsCommonPropertyEqual")
				return;
			
			if (sender == (object)m_Size)
			{
				if (e.PropertyName == "Height")
				{
					// If the height is driven by a tag expression, the value is written back and
					// the expression is left alone.
					if (m_Size._HeightTag.LogicalExpr != null && m_Size._HeightTag.LogicalExpr.HasTagExpression)
					{									// Pour le undo/redo
						m_Size.Height.Value = ((GSize)sender).Height.Value;
					}
					else if (!m_Size.InUndoRedo)
					{
						// Otherwise, outside undo/redo, the expression text is replaced by the
						// height formatted with no decimal places, so the expression and the value
						// stay the same.
						m_Size._HeightTag.Expression = m_Size._Height.ToString("F0");
					}
					SetChanged("Height");
				}
				else if (e.PropertyName == "Width")
				{
					if (m_Size._WidthTag.LogicalExpr != null && m_Size._WidthTag.LogicalExpr.HasTagExpression)
					{									// Pour le undo/redo
						m_Size.Width.Value = ((GSize)sender).Width.Value;
					}
					else if (!m_Size.InUndoRedo)
					{
						m_Size._WidthTag.Expression = m_Size._Width.ToString("F0");
					}
					SetChanged("Width");
				}

				// on ramène les enfants pour que les objets ne sortent pas de la vue si on réduit
				foreach (var g in GDocument.Items)
				{
					if (g is GViewElement || !(g is AbstractGObject))
						continue;

					// InUndoRedo is held true only while the coordinates are set directly, and is
					// cleared again after both checks.
					g.Location.InUndoRedo=true;
					// A child whose right edge passes twice the window width is re-centred
					// horizontally. For example, with a width of 400, a child at left 700 with
					// width 200 gives 900 > 800, so left becomes -((200-400)/2) = 100.
					if (g.Location._Left+ g.Size._Width > 2* Size._Width)
					{
						g.Location._Left = -((g.Size._Width-Size._Width)/2);
					}
					if (g.Location._Top+ g.Size._Height > 2* Size._Height)
					{
						g.Location._Top = -((g.Size._Height-Size._Height)/2);
					}
					g.Location.InUndoRedo = false;
				}

				// Marks the size as changed and stores it back on the document, then raises "Size"
				// after the Height or Width event.
				m_Size.Changed = true;
				GDocument.WindowSize = m_Size;
				SetChanged("Size");
			}
			else if (sender == (object)m_bIncludeBackground)
			{
				// The document is updated before the event is raised, so listeners reading the
				// document already see the new flag.
				GDocument.IncludeBackground = m_bIncludeBackground.Value;
				SetChanged("IncludeBackground");
			}
			else if (sender == (object)m_bBlockInDashboards)
			{
				GDocument.BlockInDashboards = m_bBlockInDashboards.Value;
				SetChanged("BlockInDashboards");
			}
			else if (sender == (object)m_bCanResize)
			{
				GDocument.CanResize = m_bCanResize.Value;
				SetChanged("CanResize");
			}
			else
			{
				SetChanged(e.PropertyName);
			}
		}
		
		#endregion
		#region Override Methods
		public override bool Validate(ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "")
		{
			// The non-short-circuit & runs all four validations, so every failing value adds its
			// messages to errors, not just the first one.
			return m_Size.Validate("", ref errors, propertyName, objectName, fileName, "")
			& m_bCanResize.Validate("", ref errors, propertyName, objectName, fileName, "")
			& m_bIncludeBackground.Validate("", ref errors, propertyName, objectName, fileName, "")
			& m_bBlockInDashboards.Validate("", ref errors, propertyName, objectName, fileName, "");
		}
		
		public override string getIndex()
		{
			// Fixed help page name for this property set.
			return "UserObjectDocument.html";
		}

		#endregion

		[Browsable(false)]
		[HideProperty]
		public virtual GDocument GDocument
		{
			// Returns null when the held document is not a GDocument; the setter goes through the
			// base Document property instead.
			get { return m_doc as GDocument; }
			set { Document = value; }
		}

#region Interface Modylator
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Only this class's own event is raised, and only when it has subscribers.
		/// </summary>
		protected void SetChanged(string prop)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(prop));
		}

		/// <summary>
		/// Any subscribed delegate with the same method is removed before adding, so registering
		/// one handler twice leaves a single subscription.
		/// </summary>
		public override void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			if (PropertyChanged == null)
			{
				PropertyChanged += handler;
			}
			else
			{
				UnregisterOnPropertyChanged(handler);
				PropertyChanged += handler;
			}
		}
		public override void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			if (PropertyChanged != null)
			{
				{
					// Loops over a snapshot of the invocation list, because -= replaces the
					// event's delegate while the loop runs.
					Delegate[] invList = PropertyChanged.GetInvocationList();

					for (var c = 0; c < invList.Length; c++)
					{
						var d = invList[c];
						// Matches on Method only, so delegates of that method bound to other
						// target instances are removed too.
						if (d.Method == handler.Method)
						{
							PropertyChanged -= (PropertyChangedEventHandler) d;
						}
					}
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;
		
		/// <summary>
		/// Raises PropertyChanging, which OnPropertyChanging uses with the mapped names.
		/// </summary>
		protected void SetChanging(string prop)
		{
			if (this.PropertyChanging != null)
				this.PropertyChanging(this, new PropertyChangingEventArgs(prop));
		}
		
		/// <summary>
		/// Same replace-then-add rule as RegisterOnPropertyChanged, applied to the changing event.
		/// </summary>
		public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			if (PropertyChanging == null)
			{
				PropertyChanging += handler;
			}
			else
			{
				UnregisterOnPropertyChanging(handler);
				PropertyChanging += handler;
			}
		}

		public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			if (PropertyChanging != null)
			{

				// Snapshot of the subscribers, so removing matches inside the loop does not
				// disturb the iteration.
				Delegate[] invList = PropertyChanging.GetInvocationList();

				for (var c = 0; c < invList.Length; c++)
				{
					var d = invList[c];
					if (d.Method == handler.Method)
					{
						PropertyChanging -= (PropertyChangingEventHandler)d;
					}
				}
			}
		}
		#endregion

	}
}
