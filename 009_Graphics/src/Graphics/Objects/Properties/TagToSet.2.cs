/*
 * Holds a tag name and a value, serialized by data contract, and keeps a GLogic whose Code is an
 * assignment statement built from the two. When Tag or Value actually changes, the setter raises
 * PropertyChanging unless InUndoRedo is set, stores the new text, raises PropertyChanged and
 * rebuilds the code through UpdateLogic and GetCodeValue. The register methods drop any handler
 * with the same method before adding the new one, and add nothing while
 * LogicalCompiler.ValidatingApplication is true.
 */
using System.Windows;
using System.Runtime.Serialization;
using Graphics.Pages;
using System.Windows.Controls;
using Editors;
using System.ComponentModel;
using System;
using Kernel;
using Kernel.Logic;
using static Kernel.Logic.SourceMapping;
using Graphics.Canvas.Primitives;
using Graphics.Native.ViewModel;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Only tag, value and logic are data members, so a deserialized instance gets no constructor
    /// run and its picker visibility, undo flag and subscribers keep their type defaults.
    /// </summary>
    [DataContract(Name = "TagToSet")]
    public class TagToSet : ICloneable
    {
        [DataMember(Name = "Tag")]
        private string _Tag;
        [DataMember(Name = "Value")]
        private string _Value;
        [DataMember(Name = "Logic")]
        private GLogic _Logic;
        private Visibility _ShowTagPicker;
        private bool _InUndoRedo;

        public TagToSet()
        {
            _Tag = "";
            _Value = "";
            _ShowTagPicker = Visibility.Collapsed;
            // Creates the GLogic; with an empty tag its Code is "".
            UpdateLogic();
        }
        public TagToSet(string tag)
        {
            _Tag = "";
            _Value = "";
            _ShowTagPicker = Visibility.Collapsed;
            // A null tag is stored as is; UpdateLogic treats it like an empty tag and sets Code to
            // "".
            _Tag = tag;
            UpdateLogic();
        }
        public TagToSet(string tag, string value)
        {
            _Tag = "";
            _Value = "";
            _ShowTagPicker = Visibility.Collapsed;
            _Tag = tag;
            _Value = (value);
            UpdateLogic();
        }


        public string Tag
        {
            get { 
                return _Tag; }
            set {
                if (_Tag != value)
                {
                    // Only PropertyChanging is skipped during undo/redo; PropertyChanged and the
                    // logic rebuild still happen.
                    if (!InUndoRedo)
                    {
                        SetChanging("Tag");
                    }
                    _Tag = value;
                    NotifyPropertyChanged("Tag");
                    UpdateLogic();
                } }
        }

        public string Value
        {
            get { 
                return _Value; }
            set {
                // A value equal to the current tag is ignored with no events, e.g. with Tag
                // "Speed", setting Value to "Speed" leaves Value unchanged.
                if (_Value != value && value != Tag)
                {
                    if (!InUndoRedo)
                    {
                        SetChanging("Value");
                    }
                    _Value = value; 
                    NotifyPropertyChanged("Value");
                    UpdateLogic();
                } 
            }
        }


        public GLogic Logic
        {
            get {
                return _Logic; }
            set
            {
                // The logic is replaced as given, and the next Tag or Value change overwrites its
                // Code.
                _Logic = value;
                NotifyPropertyChanged("Logic");
            }
        }

        /// <summary>
        /// Rebuilds Code from the current Tag and Value, e.g. Tag "Speed" and Value "12" give
        /// "Speed = 12;", and Tag "Name" with Value "abc" gives "Name = \"abc\";".
        /// </summary>
        public void UpdateLogic()
        {
            if (_Logic == null)
            {
                _Logic = new GLogic();
            }
           
            if(! string.IsNullOrEmpty(Tag))
            {
                _Logic.Code = Tag + " = " + GetCodeValue() + ";";
            }
            else
            {
                _Logic.Code = "";
            }

            NotifyPropertyChanged("Logic");
        }


        public string GetCodeValue()
        {
            string ret = "";
            // A trimmed value starting with @ or # and containing no space is emitted bare, so
            // "@x" stays @x, while "#a b" falls through to the numeric and quoted checks.
            if (!Value.Trim().Contains(" ") && (Value.Trim().StartsWith("@") || Value.Trim().StartsWith("#")))
            {
                ret = Value.Trim();
            }
            else
            {
                //check if numeric, then do not use double quotes
                if (double.TryParse(Value.Replace(" ", ""), out double num))
                {
                    ret = Value.Replace(" ", "");
                }
                else
                {
                    // Anything else, including an empty value, becomes a trimmed string literal,
                    // e.g. " hi " gives "hi" in quotes.
                    ret = "\"" + (Value.Trim()) + "\"";
                }                
            }
            return ret;
        }

        public Visibility ShowTagPicker
        {
            get { return _ShowTagPicker; }
            // Raises PropertyChanged on every set, even when the visibility is unchanged.
            set {
                _ShowTagPicker = value;
                NotifyPropertyChanged("ShowTagPicker");
            }
        }
        public bool InUndoRedo
        {
            get
            {
                return _InUndoRedo;
            }
            set
            {
                _InUndoRedo = value;
            }
        }




        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Handlers are matched by method only, not by target, so a handler for the same method on
        /// another object is removed before the new one is added.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (PropertyChanged != null)
            {
                Delegate[] dl = PropertyChanged.GetInvocationList();
                for (int i = 0; i < dl.Length; i++)
                {
                    if (dl[i].Method == handler.Method)
                    {
                        this.PropertyChanged -= (PropertyChangedEventHandler)dl[i];
                    }
                }
            }

            this.PropertyChanged += handler;
        }

        /// <summary>
        /// Unlike registration, removal runs even while the application is being validated.
        /// </summary>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged != null)
            {
                Delegate[] dl = PropertyChanged.GetInvocationList();
                for (int i = 0; i < dl.Length; i++)
                {
                    if (dl[i].Method == handler.Method)
                    {
                        this.PropertyChanged -= (PropertyChangedEventHandler)dl[i];
                    }
                }
            }

        }


        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// Called by the Tag and Value setters before the field changes, so listeners can still
        /// read the old value.
        /// </summary>
        protected void SetChanging(String prop)
        {
            if (this.PropertyChanging != null)
                this.PropertyChanging(this, new PropertyChangingEventArgs(prop));
        }
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (LogicalCompiler.ValidatingApplication)
                return;

            if (PropertyChanging != null)
            {
                Delegate[] dl = PropertyChanging.GetInvocationList();
                for (int i = 0; i < dl.Length; i++)
                {
                    if (dl[i].Method == handler.Method)
                    {
                        this.PropertyChanging -= (PropertyChangingEventHandler)dl[i];
                    }
                }
            }

            this.PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging != null)
            {
                Delegate[] dl = PropertyChanging.GetInvocationList();
                for (int i = 0; i < dl.Length; i++)
                {
                    if (dl[i].Method == handler.Method)
                    {
                        this.PropertyChanging -= (PropertyChangingEventHandler)dl[i];
                    }
                }
            }

        }

        public object Clone()
        {
            // The clone copies only tag and value. The constructor builds a fresh logic from these
            // fields. Subscribers are not copied.
            return new TagToSet(_Tag, _Value);
        }

        
    }
}
