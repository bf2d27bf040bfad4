/*
 * Plain data holders that carry grouped values in and out without any logic of their own. Each
 * class pairs private fields with public properties whose getters return the field and whose
 * setters overwrite it, so nothing is validated, normalized, copied or computed. Unset members
 * keep their language defaults: null for strings, lists and dictionaries, zero for numbers and
 * false for booleans. None of the classes refer to each other, so callers can fill and read their
 * properties in any order.
 */
using System.ComponentModel.DataAnnotations;

namespace WebAppServerApi.Models
{
    /// <summary>
    /// Groups a tag name, a type string and free commentary text; the three strings are independent
    /// and may each be null or empty.
    /// </summary>
    public class CommentaryModel
    {
        
        private string tagNameField;
        
        private string typeField;
        
        private string commentaryField;

        public string TagName
        {
            get
            {
                return tagNameField;
            }
            set
            {
                tagNameField = value;
            }
        }

        public string Type
        {
            get
            {
                return typeField;
            }
            set
            {
                typeField = value;
            }
        }
       
        public string Commentary
        {
            get
            {
                return commentaryField;
            }
            set
            {
                commentaryField = value;
            }
        }
    }
    
    /// <summary>
    /// Describes a document entry by name, an integer save type and a connection item string.
    /// SaveType is stored as given, so zero, negative or unknown codes pass through unchanged.
    /// </summary>
    public class AlarmDocModel
    {
        
        private string docNameField;
        
        private int saveTypeField;
        
        private string connItemField;

        public string DocName
        {
            get
            {
                return docNameField;
            }
            set
            {
                docNameField = value;
            }
        }
        
        public int SaveType
        {
            get
            {
                return saveTypeField;
            }
            set
            {
                saveTypeField = value;
            }
        }

        public string ConnItem
        {
            get
            {
                return connItemField;
            }
            set
            {
                connItemField = value;
            }
        }
    }
    
    /// <summary>
    /// Combines a tag name with a flag and a retention count. Nothing here links the two:
    /// DaysToKeep keeps its value even when SaveAlarmHist is false, and zero or negative counts are
    /// accepted.
    /// </summary>
    public class SaveHistModel
    {
        
        private string tagNameField;
        
        private bool saveAlarmHistField;
        
        private int daysToKeepField;

        public string TagName
        {
            get
            {
                return tagNameField;
            }
            set
            {
                tagNameField = value;
            }
        }
        
        public bool SaveAlarmHist
        {
            get
            {
                return saveAlarmHistField;
            }
            set
            {
                saveAlarmHistField = value;
            }
        }
        
        public int DaysToKeep
        {
            get
            {
                return daysToKeepField;
            }
            set
            {
                daysToKeepField = value;
            }
        }
    }
    
    /// <summary>
    /// Associates a tag group with a notification alias, both held as plain strings with no check
    /// that either is present.
    /// </summary>
    public class TagGroupNotificationModel
    {
        
        private string tagGroupField;
        
        private string notificationAliasField;

        public string TagGroup
        {
            get
            {
                return tagGroupField;
            }
            set
            {
                tagGroupField = value;
            }
        }
        
        public string NotificationAlias
        {
            get
            {
                return notificationAliasField;
            }
            set
            {
                notificationAliasField = value;
            }
        }
    }
    
    /// <summary>
    /// Carries the same tag group and alias pair as TagGroupNotificationModel plus a
    /// string-to-string map. The two classes are unrelated types, so one cannot be passed where the
    /// other is expected.
    /// </summary>
    public class TagGroupNotificationPropertyModel
    {
        
        private string tagGroupField;
        
        private string notificationAliasField;
        
        /// <summary>
        /// Backing store for the Properties property despite its different name.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> itemsField;

        public string TagGroup
        {
            get
            {
                return tagGroupField;
            }
            set
            {
                tagGroupField = value;
            }
        }
        
        public string NotificationAlias
        {
            get
            {
                return notificationAliasField;
            }
            set
            {
                notificationAliasField = value;
            }
        }
        
        /// <summary>
        /// Getter returns the stored dictionary reference itself, so entries added or removed
        /// through it change this model's contents. It stays null until a dictionary is assigned,
        /// and callers must check before enumerating.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> Properties
        {
            get
            {
                return itemsField;
            }
            set
            {
                itemsField = value;
            }
        }
    }
    
    /// <summary>
    /// Holds a boolean bit value, an integer bit position and an integer operand. No arithmetic is
    /// done here, and BitPosition is not range-checked, so values such as -1 or 40 are kept as
    /// given.
    /// </summary>
    public class ManipulateBitsModel
    {
        
        private bool bitValueField;
        
        private int bitPositionField;
        
        private int operandField;

        public bool BitValue
        {
            get
            {
                return bitValueField;
            }
            set
            {
                bitValueField = value;
            }
        }
        
        public int BitPosition
        {
            get
            {
                return bitPositionField;
            }
            set
            {
                bitPositionField = value;
            }
        }
        
        public int Operand
        {
            get
            {
                return operandField;
            }
            set
            {
                operandField = value;
            }
        }
    }
    
    public class AlarmEnumeratorModel
    {
       
        private string enumNameField;
        
        private string tagValField;

        public string EnumName
        {
            get
            {
                return enumNameField;
            }
            set
            {
                enumNameField = value;
            }
        }
       
        public string TagValue
        {
            get
            {
                return tagValField;
            }
            set
            {
                tagValField = value;
            }
        }
    }
    
    /// <summary>
    /// Holds symbol display settings as two names, two strings for colors and three integer
    /// settings. Unlike the other classes, the backing fields have no Field suffix and share the
    /// property names in lower case.
    /// </summary>
    public class SymbolModel
    {
        
        private string symbolName;
        
        private string symbolFullName;
        
        private string fillcolor;
        
        private string background;
       
        /// <summary>
        /// Mode, Flip and Stretch are bare integers with no enumeration or bounds, so any int is
        /// stored.
        /// </summary>
        private int mode;
       
        private int flip;
       
        private int stretch;

        public string SymbolName
        {
            get
            {
                return symbolName;
            }
            set
            {
                symbolName = value;
            }
        }
        
        public string SymbolFullName
        {
            get
            {
                return symbolFullName;
            }
            set
            {
                symbolFullName = value;
            }
        }
        
        public string Fillcolor
        {
            get
            {
                return fillcolor;
            }
            set
            {
                fillcolor = value;
            }
        }
        
        public string Background
        {
            get
            {
                return background;
            }
            set
            {
                background = value;
            }
        }
        
        public int Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
            }
        }

        public int Flip
        {
            get
            {
                return flip;
            }
            set
            {
                flip = value;
            }
        }
        
        public int Stretch
        {
            get
            {
                return stretch;
            }
            set
            {
                stretch = value;
            }
        }
    }
    
    /// <summary>
    /// Holds a single tag name alongside a list of tag names, plus a start, an end and an interval.
    /// Both name members can be set at once, and nothing in this class chooses between them.
    /// </summary>
    public class TagHistoryModel
    {
       
        private string tagNameField;
       
        /// <summary>
        /// The list is held by reference and starts out null; the getter returns that same list
        /// rather than a copy.
        /// </summary>
        private System.Collections.Generic.List<string> tagsNameField;
        
        /// <summary>
        /// The start and end are stored as doubles with no check that the start comes before the
        /// end, so a reversed range is kept as given.
        /// </summary>
        private double startDateField;
        
        private double endDateField;
       
        /// <summary>
        /// The interval is a long with no lower bound, so zero or negative values are accepted.
        /// </summary>
        private long intervalField;

        /// <summary>
        /// These properties use lower-case names, unlike every other property in this file, and any
        /// code matching members by exact name has to use this spelling.
        /// </summary>
        public string tagName
        {
            get
            {
                return tagNameField;
            }
            set
            {
                tagNameField = value;
            }
        }

        public System.Collections.Generic.List<string> tagsName
        {
            get
            {
                return tagsNameField;
            }
            set
            {
                tagsNameField = value;
            }
        }
       
        public double startDate
        {
            get
            {
                return startDateField;
            }
            set
            {
                startDateField = value;
            }
        }
        
        public double endDate
        {
            get
            {
                return endDateField;
            }
            set
            {
                endDateField = value;
            }
        }
       
        public long interval
        {
            get
            {
                return intervalField;
            }
            set
            {
                intervalField = value;
            }
        }
    }
}
