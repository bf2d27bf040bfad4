/*
 * Keeps a list of GItem children on a text graphic. It keeps the inherited Text.Expression equal
 * to the children's header expressions joined with semicolons, and rebuilds it on every collection
 * change and every child Text change. Collection and child events are forwarded to the owner as
 * "Items" changing/changed notifications, and each child gets a screen-tag callback that routes
 * through this object's getScreenTag event. It also supplies undo-aware property copying
 * (SetValue), clone and compare logic, localized text-alignment option lists, a
 * post-deserialization step that turns a legacy single expression into an item, and teardown of
 * all hooks in Dispose.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Editors.PropertyObjects;
using Kernel;
using Kernel.Collections;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using WPFHelpers.Collections;

namespace Graphics.Objects.Properties
{

    /// <summary>
    /// List-valued graphic property; Items is the source of truth and Text.Expression is derived
    /// from it by UpdateTextExpression.
    /// </summary>
    public class GItemList : GText, IDragDropProperty, ITooltip
    {
      /// <summary>
      /// Callback that supplies tag name/value pairs; items reach it through item_getScreenTag.
      /// </summary>
      public delegate Dictionary<String, String> ScreenTags();
      public delegate void UpdateItems();

      /// <summary>
      /// Owned item collection; SetItems fills it with clones, and Dispose disposes every element
      /// and sets the field to null, so Items returns null afterwards.
      /// </summary>
      private PHIObservableCollectionWpf<GItem> m_lsItems = new PHIObservableCollectionWpf<GItem>();
      /// <summary>
      /// Read only by the deserialization step and released in Dispose; together with
      /// m_pExpressionItems it drives the legacy-expression conversion in OnSerialized.
      /// </summary>
      private GPropBool m_bPropagateFont = new GPropBool();
      private PropEdit m_pExpressionItems = new PropEdit();
      private String m_sParentType;
      private Boolean m_bDisposed;

      [Browsable(false)]
      public String TooltipItemsList
      {
         get
         {
            // Returning null when tooltips are disabled in project settings hides the tooltip
            // instead of showing an empty one.
            if (!ProjectSettingsHandler.ShowTooltip)
            {
               return null;
            }

            return StringTable.PropertyGrid_Config_Items;
         }
      }

      public PHIObservableCollectionWpf<GItem> Items
      {
         get { return m_lsItems; }
         set { m_lsItems = value; }
      }

      public String ParentType
      {
         get { return m_sParentType; }
         set { m_sParentType = value; }
      }

      protected List<String> m_lsOptionsVertical;
      public virtual List<String> OptionsVertical
      {
         get { return m_lsOptionsVertical; }
         set
         {
            m_lsOptionsVertical = value;

            SetChanged("OptionsVertical");
         }
      }

      protected Int32 m_nSelectedIndexVertical;
      public virtual Int32 SelectedIndexVertical
      {
         get { return m_nSelectedIndexVertical; }
         set
         {
            // A stored value of -1 always passes this test, so assigning -1 again (or any value
            // while at -1) still raises notifications.
            if (m_nSelectedIndexVertical != value || m_nSelectedIndexVertical == -1)
            {
               // During undo/redo the changing notification is skipped so the replay does not
               // record itself as a new undoable step; SetChanged still fires.
               if (!InUndoRedo)
               {
                  SetChanging("SelectedIndexVertical");
               }
               m_nSelectedIndexVertical = value;
               SetChanged("SelectedIndexVertical");
            }
         }
      }

      protected List<String> m_lsOptionsHorizontal;
      public virtual List<String> OptionsHorizontal
      {
         get { return m_lsOptionsHorizontal; }
         set
         {
            m_lsOptionsHorizontal = value;

            SetChanged("OptionsHorizontal");
         }
      }

      protected Int32 m_nSelectedIndexHorizontal;
      public virtual Int32 SelectedIndexHorizontal
      {
         get { return m_nSelectedIndexHorizontal; }
         set
         {
            if ((m_nSelectedIndexHorizontal != value) || (m_nSelectedIndexHorizontal == -1))
            {
               if (!InUndoRedo)
               {
                  SetChanging("SelectedIndexHorizontal");
               }
               m_nSelectedIndexHorizontal = value;
               SetChanged("SelectedIndexHorizontal");
            }
         }
      }


      /// <summary>
      /// Hooks collection events before building the option lists; the list is empty here, so no
      /// per-item handlers are attached yet.
      /// </summary>
      public GItemList()
      {
         SetNotificationChanges(IsSubscribed);

         OptionTextAlignVertical();

         OptionTextAlignHorizontal();
      }

      public override void LoadContainer(IPropertyContainer container)
      {
         // On a thread named "SaveHTMLThread" the container is not loaded at all, and the base
         // implementation is bypassed.
         if (Thread.CurrentThread.Name == "SaveHTMLThread")
         {
            return;
         }

         base.LoadContainer(container);
      }

      public override void CleanContainer()
      {
         base.CleanContainer();
      }

      /// <summary>
      /// Children_PropertyChanging and per-item changing handlers are attached only when not
      /// subscribed and not at runtime, while CollectionChanged and per-item PropertyChanged
      /// handlers are attached in every case.
      /// </summary>
      public void SetNotificationChanges(Boolean subscribed)
      {
         IsSubscribed = subscribed;

         if (!IsSubscribed && !Program.IsRuntime)
         {
            m_lsItems.RegisterOnPropertyChanging(Children_PropertyChanging);
         }

         // Para todos os casos de itens.
         m_lsItems.RegisterOnCollectionChanged(OnChildUpdated);

         foreach (GItem item in Items)
         {
            item.RegisterOnPropertyChanged(Item_PropertyChanged);
            if (!IsSubscribed && !Program.IsRuntime)
            {
               item.RegisterOnPropertyChanging(Item_PropertyChanging);
            }
         }
      }

      private void Children_PropertyChanging(object sender, PropertyChangingEventArgs e)
      {
         SetChanging("Items");
      }

      /// <summary>
      /// The expression is rebuilt for every action. Only Add and Remove reach SetChanged("Items");
      /// any other action returns early, after the rebuild.
      /// </summary>
      private void OnChildUpdated(object sender, NotifyCollectionChangedEventArgs e)
      {
         UpdateTextExpression();
         if (e.Action == NotifyCollectionChangedAction.Add)
         {
            // Newly added children get both change handlers and the screen-tag callback, so items
            // added directly to Items behave like those added through SetItems.
            foreach (GItem child in e.NewItems)
            {
               child.RegisterOnPropertyChanged(Item_PropertyChanged);
               child.RegisterOnPropertyChanging(Item_PropertyChanging);
               child.RegisterGetScreenTag(new GItem.ScreenTags(item_getScreenTag));
            }
         }
         else if (e.Action != NotifyCollectionChangedAction.Remove)
         {
            return;
         }

         SetChanged("Items");
      }

      private void Item_PropertyChanging(object sender, PropertyChangingEventArgs e)
      {
         SetChanging("Items");
      }

      private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Only a change to an item's Text rebuilds the joined expression; other item properties
         // do not raise "Items" changed here.
         if (e.PropertyName == "Text")
         {
            UpdateTextExpression();
            SetChanged("Items");
         }
      }

      /// <summary>
      /// Example: three items with header expressions "A", "B" and "C" give Text.Expression
      /// "A;B;C"; an empty list leaves it as "".
      /// </summary>
      public void UpdateTextExpression()
      {
         string strTagExpression = "";

         // Validation and changing processing are switched off while the expression is cleared and
         // rewritten, so the intermediate empty value is neither validated nor reported. Both
         // flags are restored before subscribers are told.
         m_bCanProcessPropertyChanging = false;
         Text.CanValidate = false;
         this.Text.Expression = "";

         // Atualizo a expressao do GItemList para encadear com o primeiro indice do Goption.
         if (m_lsItems.Count > 0)
         {
            strTagExpression = m_lsItems[0].Header.Expression;

            for (int i = 1; i < m_lsItems.Count; i++)
            {
               strTagExpression += ";" + m_lsItems[i].Header.Expression;
            }

            this.Text.Expression = strTagExpression;
         }

         Text.CanValidate = true;
         m_bCanProcessPropertyChanging = true;
         // UpdateItemsEvent fires after every rebuild, including the one caused by a rebuild with
         // zero items.
         if (this.UpdateItemsEvent != null)
         {
            this.UpdateItemsEvent();
         }
      }

      /// <summary>
      /// Nothing happens when the incoming list equals the current one by IsItemsEqual, so no
      /// changing notification is raised. Otherwise the list is cleared and refilled with clones,
      /// so the caller's items are never shared with this object.
      /// </summary>
      public void SetItems(PHIObservableCollectionWpf<GItem> items)
      {
         // Caso sejam itens diferentes, atualiza
         if (IsItemsEqual(items) == false)
         {
            SetChanging("Items");

            m_lsItems.Clear();

            foreach (GItem item in items)
            {
               GItem itemClone = item.Clone() as GItem;
               itemClone.RegisterOnPropertyChanged(Item_PropertyChanged);
               itemClone.RegisterOnPropertyChanging(Item_PropertyChanging);
               itemClone.RegisterGetScreenTag(new GItem.ScreenTags(item_getScreenTag));

               m_lsItems.Add(itemClone);
            }
         }
      }

      /// <summary>
      /// Equality is positional: same count and CompareTo of 0 for each index. The same items in a
      /// different order compare unequal, for example [A,B] against [B,A].
      /// </summary>
      public Boolean IsItemsEqual(PHIObservableCollectionWpf<GItem> oItems)
      {
         // Quantidades diferentes, retornar false
         if (oItems.Count != m_lsItems.Count)
         {
            return false;
         }

         for (int i = 0; i < oItems.Count; i++)
         {
            if (oItems[i].CompareTo(Items[i]) != 0)
            {
               return false;
            }
         }
         return true;
      }

      /// <summary>
      /// Runs after deserialization. If the propagate flag is set, a legacy expression text exists
      /// and this is not runtime, the text with "@" removed is parsed. When the first tag parses
      /// with NoError, one GItem is appended whose header keeps the original text, "@" included.
      /// </summary>
      [OnDeserialized]
      private void OnSerialized(StreamingContext context)
      {
         if (m_bPropagateFont != null && m_pExpressionItems != null &&
            m_bPropagateFont.Value && !String.IsNullOrEmpty(m_pExpressionItems.Text) &&
            !Program.IsRuntime)
         {
            GeneralTagEnumerator iEnumerator = new GeneralTagEnumerator(m_pExpressionItems.Text.Replace("@", ""), null);

            // Only the first enumerated tag is checked; later tags in the text do not affect
            // whether the item is added.
            if (iEnumerator.MoveNext())
            {
               KeyValuePair<EnumTagStringErrors, String> vErrors = iEnumerator.Current.ErrorCode;
               if (vErrors.Key == EnumTagStringErrors.NoError)
               {
                  Items.Add(new GItem());
                  Items[Items.Count - 1].Header.Expression = m_pExpressionItems.Text;
               }
            }

            iEnumerator.Dispose();
         }

         // Cria as opcoes do vertical caso nao exista.
         if (this.OptionsVertical == null)
         {
            this.OptionsVertical = new List<string>();
         }
         // Cria as opcoes do horizontal caso nao exista.
         if (this.OptionsHorizontal == null)
         {
            this.OptionsHorizontal = new List<string>();
         }

         // The option lists are rebuilt from StringTable whether or not they were just created, so
         // their contents come from StringTable rather than from the serialized data.
         OptionTextAlignVertical();
         OptionTextAlignHorizontal();
      }

      public override object Clone()
      {
         // The base clone copies the inherited state, and the item collection is then replaced
         // with a cloned collection. Assigning the indices goes through the setters, so the clone
         // raises its own change notifications.
         GItemList item = base.Clone() as GItemList;

         item.Items.SetCollection(Items.Clone() as PHIObservableCollectionWpf<GItem>);
         item.SelectedIndexVertical = this.SelectedIndexVertical;
         item.SelectedIndexHorizontal = this.SelectedIndexHorizontal;

         return item;
      }

      public void UpdateTooltip()
      {
         SetChanged("TooltipName");
      }

      /// <summary>
      /// Returns only 0 (equal base properties and equal item lists by position) or 1, never -1, so
      /// it is an equality test and not an ordering.
      /// </summary>
      public override int CompareTo(object obj)
      {
         GItemList item = obj as GItemList;
         if (item == null)
         {
            return 1;
         }

         if (base.CompareTo(item) == 0 && item.IsItemsEqual(Items))
         {
            return 0;
         }

         return 1;
      }

      /// <summary>
      /// Copies one named property from another GItemList; a value of any other type is ignored.
      /// "Items" and "ItemsList" both map to SetItems, and the font sub-properties are copied one
      /// by one with a changing notification first. Names not handled here fall through to the base
      /// class.
      /// </summary>
      public override void SetValue(object newValue, string propertyName)
      {
         GItemList c = newValue as GItemList;
         if (c == null)
         {
            return;
         }

         if (propertyName == "Items" || propertyName == "ItemsList")
         {
            SetItems(c.Items);
            return;
         }

         if (propertyName == "SelectedIndexVertical")
         {
            SetChanging("SelectedIndexVertical");
            SelectedIndexVertical = c.SelectedIndexVertical;
            return;
         }

         if (propertyName == "SelectedIndexHorizontal")
         {
            SetChanging("SelectedIndexHorizontal");
            SelectedIndexHorizontal = c.SelectedIndexHorizontal;
            return;
         }

         if (propertyName == "Font.Size")
         {
            SetChanging("Font.Size");
            Font.Size = c.Font.Size;
            return;
         }
         if (propertyName == "Font.Family")
         {
            SetChanging("Font.Family");
            Font.Family = c.Font.Family;
            return;
         }
         if (propertyName == "Font.Italic")
         {
            SetChanging("Font.Italic");
            Font.Italic = c.Font.Italic;
            return;
         }
         if (propertyName == "Font.Bold")
         {
            SetChanging("Font.Bold");
            Font.Bold = c.Font.Bold;
            return;
         }

         base.SetValue(newValue, propertyName);
      }

      [Browsable(false)]
      public override bool IsCommonPropertyEqual
      {
         get
         {
            return base.IsCommonPropertyEqual;
         }
         set
         {
            base.IsCommonPropertyEqual = value;
         }
      }

      /// <summary>
      /// Plain flag with no side effects; nothing in this class reads it.
      /// </summary>
      private Boolean m_bIsMoving;

      public Boolean IsMoving
      {
         get
         {
            return m_bIsMoving;
         }
         set
         {
            m_bIsMoving = value;
         }
      }

      #region Delegatate List
      public event ItemMovingHandler ItemMoving;

      /// <summary>
      /// Detaches the collection's changing handler while an item is being moved, so the move is
      /// not reported as an "Items" change. OnItemMoved must follow to reattach it.
      /// </summary>
      public void OnItemMoving()
      {
         Items.UnregisterOnPropertyChanging(this.Children_PropertyChanging);

         if (ItemMoving == null)
         {
            return;
         }

         ItemMoving(this);
      }

      public event ItemMovingHandler ItemMoved;

      public void OnItemMoved()
      {
         // The handler is reattached here whatever the IsSubscribed and runtime state was when
         // SetNotificationChanges ran.
         Items.RegisterOnPropertyChanging(this.Children_PropertyChanging);

         if (ItemMoved == null)
         {
            return;
         }

         ItemMoved(this);
      }

      public event ScreenTags getScreenTag;

      /// <summary>
      /// Children call this to resolve screen tags. Without a subscriber it returns a new empty
      /// dictionary. With several subscribers a delegate call returns the last handler's result.
      /// </summary>
      public Dictionary<String, String> item_getScreenTag()
      {
         if (this.getScreenTag != null)
         {
            return this.getScreenTag();
         }

         return new Dictionary<string, string>();
      }

      /// <summary>
      /// Any existing handler with the same method is removed before adding, so each method is
      /// registered once. Only Method is compared, not the target instance, so a handler bound to
      /// another instance of the same method is replaced.
      /// </summary>
      public void RegisterGetScreenTag(ScreenTags handler)
      {
         if (this.getScreenTag == null)
         {
            getScreenTag += handler;
            return;
         }

         UnregisterGetScreenTag(handler);
         getScreenTag += handler;
      }

      public void UnregisterGetScreenTag(ScreenTags handler)
      {
         if (this.getScreenTag == null)
         {
            return;
         }

         Delegate[] list;
         list = this.getScreenTag.GetInvocationList();

         // The invocation list is copied first, so removing entries inside the loop does not
         // disturb the iteration.
         for (int i = 0; i < list.Length; i++)
         {
            if (list[i].Method == handler.Method)
            {
               getScreenTag -= (ScreenTags)list[i];
            }
         }
      }

      public event UpdateItems UpdateItemsEvent;
      /// <summary>
      /// Same replace-by-method registration as RegisterGetScreenTag, for the event raised after
      /// each expression rebuild.
      /// </summary>
      public void RegisterUpdateItems(UpdateItems handler)
      {
         if (this.UpdateItemsEvent == null)
         {
            this.UpdateItemsEvent += handler;
            return;
         }

         UnregisterUpdateItems(handler);
         this.UpdateItemsEvent += handler;
      }


      public void UnregisterUpdateItems(UpdateItems handler)
      {
         if (this.UpdateItemsEvent == null)
         {
            return;
         }

         Delegate[] list;
         list = this.UpdateItemsEvent.GetInvocationList();

         for (int i = 0; i < list.Length; i++)
         {
            if (list[i].Method == handler.Method)
            {
               this.UpdateItemsEvent -= (UpdateItems)list[i];
            }
         }
      }


      #endregion

      #region Text Alignment

      /// <summary>
      /// Vertical choices in fixed order: Center, Bottom, Top. Assigning through the property
      /// raises "OptionsVertical" changed.
      /// </summary>
      private void OptionTextAlignVertical()
      {
         List<string> ls = new List<string>();

         ls.Add(StringTable.TextAlignCenter);
         ls.Add(StringTable.TextAlignBottom);
         ls.Add(StringTable.TextAlignTop);

         OptionsVertical = ls;
      }

      /// <summary>
      /// Horizontal choices in fixed order: Left, Center, Right.
      /// </summary>
      private void OptionTextAlignHorizontal()
      {
         List<string> ls = new List<string>();

         ls.Add(StringTable.TextAlignLeft);
         ls.Add(StringTable.TextAlignCenter);
         ls.Add(StringTable.TextAlignRight);

         OptionsHorizontal = ls;

      }

      #endregion

      #region IDisposable Members

      /// <summary>
      /// Runs once; later calls return at the m_bDisposed check. Handlers are unhooked before each
      /// child is disposed, and each slot is set to null before the list is cleared. The base class
      /// is disposed last, after all owned objects are released.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (m_bDisposed == true)
         {
            return;
         }

         if (disposing == true)
         {
            if (m_pExpressionItems != null)
            {
               m_pExpressionItems.UnregisterOnPropertyChanged(ProcessPropertyChanged);
               m_pExpressionItems.UnregisterOnPropertyChanging(ProcessPropertyChanging);
               m_pExpressionItems.Dispose();
               m_pExpressionItems = null;
            }

            if (m_bPropagateFont != null)
            {
               m_bPropagateFont.UnregisterOnPropertyChanged(ProcessPropertyChanged);
               m_bPropagateFont.UnregisterOnPropertyChanging(ProcessPropertyChanging);
               m_bPropagateFont.Dispose();
               m_bPropagateFont = null;
            }

            if (m_lsItems != null)
            {
               m_lsItems.UnregisterOnCollectionChanged(OnChildUpdated);
               m_lsItems.UnregisterOnPropertyChanging(Children_PropertyChanging);

               for (int i = 0; i < m_lsItems.Count; i++)
               {
                  m_lsItems[i].UnregisterOnPropertyChanged(Item_PropertyChanged);
                  m_lsItems[i].UnregisterOnPropertyChanging(Item_PropertyChanging);
                  m_lsItems[i].Dispose();
                  m_lsItems[i] = null;
               }

               m_lsItems.Clear();
               m_lsItems = null;
            }
         }

         base.Dispose(disposing);
         m_bDisposed = true;
      }


      #endregion

   }
}
