/*
 * Keeps history-access settings as positional fields inside the Item string inherited from
 * CommURI, read and written through StringLine helpers split on CHAR_PROPERTIES_SEPARATION. Each
 * property parses Item again on every access, so nothing is cached. Each setter except ItemType
 * writes only when the value differs from what the getter returns, then calls SetChanged with the
 * property name. Some getters supply defaults for empty fields, and ChangedTypeName compares two
 * URI strings field by field to name what kind of setting changed.
 */
using ConfigSuite;
using System;
namespace Kernel.Helpers
{
    public partial class HdaURI : CommURI, IHdaURI, IDisposable, ICloneable
    {
        #region Properties
        public string ItemHda
        {
            // Positions are fixed: 0 item, 1 start index, 2 start time, 3 end index, 4 end time, 5
            // value count, 6 bounds, 7 sync, 8 type, 9 initial tag, 11 enabled, 12 and 13 date tag
            // names; moving one changes which part of stored Item strings a property reads.
            get { return StringLine.GetElement(Item, 0, CHAR_PROPERTIES_SEPARATION); }
            set
            {
                // Comparing with the getter first keeps an assignment of the same value from
                // rewriting Item or raising a change notification.
                if (ItemHda != value)
                {
                    Item = StringLine.SetElement(Item, 0, value, CHAR_PROPERTIES_SEPARATION);
                    SetChanged("ItemHda");
                }
            }
        }
        public int IndexStartDate
        {
            get { return StringLine.GetElementInt(Item, 1, CHAR_PROPERTIES_SEPARATION); }
            set
            {
                if (IndexStartDate != value)
                {
                    Item = StringLine.SetElementInt(Item, 1, value, CHAR_PROPERTIES_SEPARATION);
                    SetChanged("IndexStartDate");
                }
            }
        }
        public DateTime StartTime
        {
            get { return StringLine.GetElementDateTime(Item, 2, CHAR_PROPERTIES_SEPARATION); }
            set
            {
                if (StartTime != value)
                {
                    Item = StringLine.SetElementDateTime(Item, 2, value, CHAR_PROPERTIES_SEPARATION);
                    SetChanged("StartTime");
                }
            }
        }
        public int IndexEndDate
        {
            get { return StringLine.GetElementInt(Item, 3, CHAR_PROPERTIES_SEPARATION); }
            set
            { 
                if (IndexEndDate != value)
                {
                    Item = StringLine.SetElementInt(Item, 3, value, CHAR_PROPERTIES_SEPARATION);
                    SetChanged("IndexEndDate");
                }
            }
        }
        public DateTime EndTime
        {
            get { return StringLine.GetElementDateTime(Item, 4, CHAR_PROPERTIES_SEPARATION); }
            set
            {
                if (EndTime != value)
                {
                    Item = StringLine.SetElementDateTime(Item, 4, value, CHAR_PROPERTIES_SEPARATION);
                    SetChanged("EndTime");
                }
            }
        }
        public int NumberOfValues
        {
            get
            {
                // A missing, zero or negative count reads as 1; for example a stored field of "0"
                // returns 1.
                int nums = StringLine.GetElementInt(Item, 5, CHAR_PROPERTIES_SEPARATION);
                // Define interface value for older version
                if (nums < 1) return 1;
                return nums;
            }
            set
            {
                // Because the getter turns empty or 0 into 1, assigning 1 to such a field counts
                // as no change, so the stored text stays as it was.
                if (NumberOfValues != value)
                {
                    Item = StringLine.SetElementInt(Item, 5, value, CHAR_PROPERTIES_SEPARATION);
                    SetChanged("NumberOfValues");
                }
            }
        }
        public bool Bounds
        {
            get { return StringLine.GetElementBool(Item, 6, CHAR_PROPERTIES_SEPARATION); }
            set
            {
                if (Bounds != value)
                {
                    Item = StringLine.SetElementBool(Item, 6, value, CHAR_PROPERTIES_SEPARATION);
                    SetChanged("Bounds");
                }
            }
        }
        public string Sync
        {
            get { return StringLine.GetElement(Item, 7, CHAR_PROPERTIES_SEPARATION); }
            set
            {
                if (Sync != value)
                {
                    Item = StringLine.SetElement(Item, 7, value, CHAR_PROPERTIES_SEPARATION);
                    SetChanged("Sync");
                }
            }
        }
        public int SyncIndex
        {
            get
            {
                // Only the exact text of eSync.Synchronous gives 0; any other text, including an
                // empty field, gives 1.
                if(Sync == eSync.Synchronous.ToString())
                    return 0;
                else
                    return 1;   // Asynchronous / Synchronous undefined
            }
        }
        public string ItemType
        {
            get
            {
                // An empty field reads as the name of eTypeValues.Raw, so callers never get an
                // empty type.
                string tp = StringLine.GetElement(Item, 8, CHAR_PROPERTIES_SEPARATION);
                if(string.IsNullOrEmpty(tp))
                    tp = eTypeValues.Raw.ToString();
                return tp;
            }
            set
            {
                // Because the first time it is readed, there is a default value when is void
                bool notChanged = ItemType != value;                
                Item = StringLine.SetElement(Item, 8, value, CHAR_PROPERTIES_SEPARATION);
                if (notChanged)
                    SetChanged("ItemType");                
            }
        }
        public string InitialTag
        {
            get { return StringLine.GetElement(Item, 9, CHAR_PROPERTIES_SEPARATION); }
            set
            {
                if (InitialTag != value)
                {
                    Item = StringLine.SetElement(Item, 9, value, CHAR_PROPERTIES_SEPARATION);
                    SetChanged("InitialTag");
                }
            }
        }
        // Whether record is included in runtime or not
        public bool IsEnabled
        {
            get
            {
                // An empty field counts as enabled; otherwise only "True", ignoring case, is true
                // and any other text is false.
                string val = StringLine.GetElement(Item, 11, CHAR_PROPERTIES_SEPARATION);
                if (!string.IsNullOrEmpty(val))
                {
                    if (val.Equals("True", StringComparison.CurrentCultureIgnoreCase)) return true;
                    else return false;
                }
                return true;
            }
            set
            {
                if (IsEnabled != value)
                {
                    // On an empty field, assigning true matches the getter's default, so nothing
                    // is written.
                    Item = StringLine.SetElementBool(Item, 11, value, CHAR_PROPERTIES_SEPARATION);
                    SetChanged("IsEnabled");
                }
            }
        }
        public string StartDateTagName
        {
          get { return StringLine.GetElement(Item, 12, CHAR_PROPERTIES_SEPARATION); }
          set
          {
            if (StartDateTagName != value)
            {
              Item = StringLine.SetElement(Item, 12, value, CHAR_PROPERTIES_SEPARATION);
              SetChanged("StartDateTagName");
            }
          }
        }
        public string EndDateTagName
        {
            get { return StringLine.GetElement(Item, 13, CHAR_PROPERTIES_SEPARATION); }
            set
            {
                if (EndDateTagName != value)
                {
                    Item = StringLine.SetElement(Item, 13, value, CHAR_PROPERTIES_SEPARATION);
                    SetChanged("EndDateTagName");
                }
            }
        }

        #endregion Properties

        #region Constructor        
        /// <summary>
        /// The string goes straight to CommURI; the properties above parse it from Item afterwards.
        /// </summary>
        public HdaURI(string uri)
            : base(uri)
        {
        }
        #endregion Constructor
        #region Methods

        /// <summary>
        /// Returns "" when the old URI has no server or its server is None, even if the new one has
        /// a server. Otherwise it returns the first difference in a fixed order: Server, then
        /// Group, then the item fields, which all yield "Item" except IsEnabled, which yields
        /// "IsEnabled". For example, if only IsEnabled and Bounds differ, the result is "IsEnabled"
        /// because that check comes first.
        /// </summary>
        public static string ChangedTypeName(string oldValue, string newValue)
        {
            HdaURI curr = new HdaURI(oldValue);
            HdaURI newUri = new HdaURI(newValue);
            if (string.IsNullOrEmpty(curr.Server) || curr.Server == ServerType.None.ToString())
                return "";

            if (curr.Server != newUri.Server)
                return eItemConfig.Server.ToString();
            else if (!string.IsNullOrEmpty(curr.Group) && curr.Group != newUri.Group)
                return eItemConfig.Group.ToString();
            else if (curr.ItemHda != newUri.ItemHda)
                return eItemConfig.Item.ToString();
            else if (curr.IsEnabled != newUri.IsEnabled)
                return "IsEnabled";
            else if (curr.ItemType != newUri.ItemType)
                return eItemConfig.Item.ToString();
            else if (curr.NumberOfValues != newUri.NumberOfValues)
                return eItemConfig.Item.ToString();
            else if (curr.StartDateTagName != newUri.StartDateTagName) 
                return "Item";
            else if (curr.EndDateTagName != newUri.EndDateTagName)
            return "Item";
            else if (curr.IndexStartDate != newUri.IndexStartDate)
                return eItemConfig.Item.ToString();
            else if (curr.IndexEndDate != newUri.IndexEndDate)
                return eItemConfig.Item.ToString();
            else if (curr.StartTime != newUri.StartTime)
                return eItemConfig.Item.ToString();
            else if (curr.EndTime != newUri.EndTime)
                return eItemConfig.Item.ToString();
            else if (curr.Bounds != newUri.Bounds)
                return eItemConfig.Item.ToString();
            else if(curr.Sync != newUri.Sync)
                return eItemConfig.Item.ToString();
            // None of the compared fields differ; InitialTag is not compared, so a change only
            // there also returns "".
            return "";
        }      

    }
    #endregion Methods

}
