/*
 * Holds a tag name and a value to assign to it, and keeps a GLogic whose Code is the assignment
 * statement built from the two. Changing Tag or Value raises PropertyChanging (unless InUndoRedo
 * is set), stores the new text, raises PropertyChanged and then calls UpdateLogic, which rewrites
 * the code and raises a change for Logic. GetCodeValue decides how the value appears in that
 * statement: as a bare token, as a number or as quoted text. The register methods drop earlier
 * handlers that share the new handler's method before adding it.
 */
using Kernel.Logic;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;

namespace Graphics.Objects.Properties
{
    [DataContract(Name = "TagToSet")]
    public class TagToSet : ICloneable
    {
        #region Properties

        [DataMember(Name = "Tag")]
        private string _tag = "";
        [DataMember(Name = "Value")]
        private string _value = "";
        [DataMember(Name = "Logic")]
        private GLogic _logic = null;
        /// <summary>
        /// Not marked as a data member, so it is not serialized with the tag.
        /// </summary>
        private Visibility _showTag = Visibility.Collapsed;
        #region Undo
        /// <summary>
        /// Backing flag for InUndoRedo; while it is true the Tag and Value setters skip
        /// PropertyChanging.
        /// </summary>
        private bool _movement = false;
        #endregion Undo
        #endregion Properties

        #region Constructor and Creator
        public TagToSet()
        {
            // Even with an empty tag this creates the GLogic, so Logic is not null after
            // construction; its Code is then "".
            UpdateLogic();
        }
        public TagToSet(string tag)
        {
            _tag = tag;
            UpdateLogic();
        }
        public TagToSet(string tag, string value)
        {
            _tag = tag;
            _value = value;
            UpdateLogic();
        }

        #endregion Constructor and Creator

        #region Interface

        public string Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                if (_tag != value)
                {
                    // Raised before the field is written, so handlers still read the old Tag.
                    if (!InUndoRedo)
                        SetChanging("Tag");
                    _tag = value;
                    OnPropertyChanged("Tag");
                    // Runs after the Tag notification, so handlers of "Tag" still see the previous
                    // Logic.Code.
                    UpdateLogic();
                }
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                // A value equal to the tag is ignored without notice; with Tag "A", setting Value
                // to "A" changes nothing. The constructors do not apply this check.
                if (_value != value && value != Tag)
                {
                    if (!InUndoRedo)
                        SetChanging("Value");
                    _value = value;
                    OnPropertyChanged("Value");
                    UpdateLogic();
                }
            }
        }
        public GLogic Logic
        {
            get
            {
                return _logic;
            }
            set
            {
                // Does not rebuild Code; the next Tag or Value change overwrites Code on the
                // assigned object, or creates a new GLogic if null was assigned.
                _logic = value;
                OnPropertyChanged("Logic");
            }
        }
        public void UpdateLogic()
        {
            if (_logic == null)
            {
                _logic = new GLogic();
            }
            // Example: Tag "X" with Value " 12 " gives "X = 12;".
            if (!(string.IsNullOrEmpty(Tag)))//Value may be constant or empty.
            {
                _logic.Code = Tag + " = " + GetCodeValue() + ";";
            }
            else
            {
                _logic.Code = "";
            }
            OnPropertyChanged("Logic");

        }
        public string GetCodeValue()
        {
            double value;
            string result = "";
            // A trimmed value with no inner space that starts with '@' or '#' is emitted as is,
            // for example " @Speed " becomes "@Speed"; "@a b" fails this test and ends up quoted.
            if (!Value.Trim().Contains(" ") && (Value.Trim().StartsWith('@')))
            {
                result = Value.Trim();
            }
            else if (!Value.Trim().Contains(" ") && (Value.Trim().StartsWith('#')))
            {
                result = Value.Trim();
            }
            else if (double.TryParse(Value.Replace(" ", ""), out value))//In Variable Name no space is allowed
            {
                // All spaces are removed, not just trimmed, so "1 000" parses and is written as
                // "1000".
                result = Value.Replace(" ", "");
            }
            else
            {
                // Any other text is quoted; an empty Value gives "\"\"", so Tag "X" yields "X =
                // \"\";".
                result = "\"" + Value.Trim() + "\"";
            }

            return result;
        }
        public Visibility ShowTagPicker
        {
            get
            {
                return _showTag;
            }
            set
            {
                _showTag = value;
                    OnPropertyChanged("ShowTagPicker");
            }
        }
        #region UndoRedo

        public bool InUndoRedo
        {
            get
            {
                return _movement;
            }
            set
            {
                _movement = value;
            }
        }
        #endregion Undo Redo
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing is raised when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While the application is being validated no handler is attached at all.
            if (LogicalCompiler.ValidatingApplication)
                return;
            if (PropertyChanged != null)
            {

                // The invocation list is a snapshot, so removing handlers inside the loop does not
                // disturb the iteration.
                Delegate[] eventHandlers = PropertyChanged.GetInvocationList();

                foreach (Delegate existingHandler in eventHandlers)
                {
                    // Only the method is compared, not its target, so registering the same method
                    // from a second object replaces the first object's handler.
                    if ((existingHandler as PropertyChangedEventHandler).Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)existingHandler;
                    }
                }
            }
            PropertyChanged += handler;
        }

        /// <summary>
        /// Unlike registration, this runs even while the application is being validated.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged != null)
            {

                Delegate[] eventHandlers = PropertyChanged.GetInvocationList();

                foreach (Delegate existingHandler in eventHandlers)
                {
                    if ((existingHandler as PropertyChangedEventHandler).Method == handler.Method)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)existingHandler;
                    }
                }
            }
        }
        #endregion INotifyPropertyChanged
        #region INotifyPropertyChanging
        public event PropertyChangingEventHandler PropertyChanging;

        protected void SetChanging(string prop)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(prop));
            }
        }
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Same guard and replace-by-method rule as RegisterOnPropertyChanged.
            if (LogicalCompiler.ValidatingApplication)
                return;
            if (PropertyChanging != null)
            {
                Delegate[] eventHandlers = PropertyChanging.GetInvocationList();

                foreach (Delegate existingHandler in eventHandlers)
                {
                    if ((existingHandler as PropertyChangingEventHandler).Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)existingHandler;
                    }
                }
            }
            PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging != null)
            {

                Delegate[] eventHandlers = PropertyChanging.GetInvocationList();

                foreach (Delegate existingHandler in eventHandlers)
                {
                    if ((existingHandler as PropertyChangingEventHandler).Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)existingHandler;
                    }
                }
            }
        }
        #endregion INotifyPropertyChanging

        /// <summary>
        /// Copies only tag and value through the constructor, which builds a fresh GLogic;
        /// handlers, the assigned Logic object, ShowTagPicker and InUndoRedo are not carried over.
        /// </summary>
        public object Clone()
        {
            TagToSet t = new TagToSet(_tag, _value);
            return t;
        }
        #endregion Interface
    }
}
