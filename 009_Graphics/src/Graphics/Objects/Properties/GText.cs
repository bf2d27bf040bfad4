/*
 * GText holds a graphic object's text expression, a second "last valid" expression and a font, and
 * only the fields marked DataMember are serialized. It listens to change notifications from those
 * three parts and re-raises them as "Text", "Font" or prefixed changes, keeping an optional WPF
 * TextBlock in step with the expression and font. Outside runtime, whenever a container is loaded
 * or a part changes, it classifies the expression: an '@' prefix is parsed as a tag reference, and
 * a '#' prefix is looked up among the parent document's screen tags. Handlers must be registered
 * after construction, cloning or deserialization, and Dispose removes them before disposing each
 * part.
 */
using ConfigSuite.AttributeHelper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Printing;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Documents;
using Editors;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using System.Windows.Controls;
using Kernel.Messages;

namespace Graphics.Objects.Properties
{
    [DataContract(Name = "GText", Namespace = "Graphics.Objects.Properties")]
    public class GText : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        [DataMember(Name = "Font")]
        private GFont _FontValue;
        [DataMember(Name = "Expr")]
        private GExpr _ExprValue;
        [DataMember(Name = "LastExpr")]
        private GExpr _LastExpr;
        /// <summary>
        /// These three flags cache the result of classifying the expression; LoadContainer,
        /// ProcessPropertyChanged and setExpressionAddressITag write them, and the read-only
        /// properties below expose them.
        /// </summary>
        [DataMember(Name = "AddressTag")]
        private bool m_BAddressTag;
        [DataMember(Name = "AddressVector")]
        private bool m_bAddressVector;
        [DataMember(Name = "IsDynamicVector")]
        private bool m_bIsDynamicVector;
        /// <summary>
        /// Created lazily by the TextBlock getter; while it is non-null, the change handlers push
        /// font and expression updates into it.
        /// </summary>
        private System.Windows.Controls.TextBlock _tb;
        /// <summary>
        /// Last expression seen when no TextBlock exists, so "Text" is raised only when the
        /// expression really differs.
        /// </summary>
        private string _LastExprValue;
        /// <summary>
        /// Gates ProcessPropertyChanging; the constructor sets it to true and no other shown code
        /// changes it.
        /// </summary>
        protected bool m_bCanProcessPropertyChanging;
        private bool m_IsCommonPropertyEqual;
        /// <summary>
        /// Makes Dispose(bool) idempotent: a second call returns before touching the already nulled
        /// parts.
        /// </summary>
        private bool _HasBeenDisposed;

        /// <summary>
        /// Dereferences all three parts, so they must be non-null before this is called. Changing
        /// handlers are added only when IsSubscribed is false and the program is not in runtime
        /// mode, while changed handlers are added on every call.
        /// </summary>
        private void SubscribeToPropesChange()
        {
            if(!IsSubscribed)
            {
                if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    _FontValue.RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                    _ExprValue.RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                    _LastExpr.RegisterOnPropertyChanging(new PropertyChangingEventHandler(this.ProcessPropertyChanging));
                }
            }
            _FontValue.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            _ExprValue.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            _LastExpr.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
        }

        /// <summary>
        /// The parts are created before subscribing because SubscribeToPropesChange registers
        /// handlers on each of them.
        /// </summary>
        public GText()
        {
            _FontValue = new GFont();
            _ExprValue = new GExpr();
            _LastExpr = new GExpr();

            m_bCanProcessPropertyChanging = true;
            m_IsCommonPropertyEqual = true;

            SubscribeToPropesChange();

            _LastExpr.CanAddressVectors = true;
            _ExprValue.CanAddressVectors = true;
        }

        #region IGraphicProperty Members

        /// <summary>
        /// Forwards quality subscription to both expressions; the font takes no part.
        /// </summary>
        public void SubscribeQualities(IEngine eng, bool activate)
        {
            _ExprValue.SubscribeQualities(eng, activate);
            _LastExpr.SubscribeQualities(eng, activate);
        }

        /// <summary>
        /// Data-contract deserialization does not run the constructor, so the handlers are
        /// registered here instead. If the stream carried no LastExpr, an empty one is created
        /// first so subscription can dereference it.
        /// </summary>
        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            if (_LastExpr == null)
                _LastExpr = new GExpr();

            // Subscribe property changed events.
            SubscribeToPropesChange();

            //activate vector properties
            _LastExpr.CanAddressVectors = true;
            _ExprValue.CanAddressVectors = true;
        }

        /// <summary>
        /// On a thread named "SaveHTMLThread" it returns before touching anything. In runtime mode
        /// it attaches the container but skips classification. Otherwise an empty expression or a
        /// null container clears all three flags; for example "Hello" takes the last branch and
        /// also clears them.
        /// </summary>
        public virtual void LoadContainer(IPropertyContainer container)
        {
            if (System.Threading.Thread.CurrentThread.Name == "SaveHTMLThread")
                return;

            _ExprValue.Container = container;
            _LastExpr.Container = container;

            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                return;

            if (string.IsNullOrEmpty(_ExprValue.Expression) || _ExprValue.Container == null)
            {
                m_BAddressTag = false;
                m_bAddressVector = false;
                m_bIsDynamicVector = false;
                return;
            }

            // Only the first element yielded by the enumerator is examined. If there is no element
            // or it has a parse error, the flags keep their previous values. A TagManager does not
            // count as a tag, a vector flag requires the tag flag, and a dynamic-vector flag
            // requires the vector flag.
            if (_ExprValue.Expression.StartsWith('@'.ToString()))
            {
                GeneralTagEnumerator enumerator = new GeneralTagEnumerator(_ExprValue.Expression, null);
                if (enumerator.MoveNext())
                {
                    KeyValuePair<EnumTagStringErrors, string> error = enumerator.Current.ErrorCode;
                    if (error.Key == EnumTagStringErrors.NoError)
                    {
                        ITypeString tag = enumerator.FindTag(enumerator.Current);
                        m_BAddressTag = tag != null && !(tag is TagManager);
                        m_bAddressVector = m_BAddressTag && tag is AbstractVector;
                        m_bIsDynamicVector = m_bAddressVector && tag is DynamicVector;
                    }
                }

                enumerator.Dispose();
                enumerator = null;
            }
            else if (!_ExprValue.Expression.StartsWith('#'.ToString()))
            {
                m_BAddressTag = false;
                m_bAddressVector = false;
                m_bIsDynamicVector = false;
            }
            else
            {
                // Only m_BAddressTag is updated in this branch; the two vector flags keep whatever
                // they held before. Screen tags are available only when the container is an
                // AbstractGObject with a ParentDocument, and otherwise the flag becomes false.
                Dictionary<string, string> ScreenTags = null;
                if (_ExprValue.Container is AbstractGObject && (_ExprValue.Container as AbstractGObject).ParentDocument != null)
                    ScreenTags = (_ExprValue.Container as AbstractGObject).ParentDocument.ScreenTags.Dic;

                // The name is the text after '#' and before the first dot, so "#Speed.Value" and
                // "#Speed" both look up "Speed".
                string tagname = _ExprValue.Expression;
                if (tagname.StartsWith('#'.ToString()))
                    tagname = tagname.Remove(0, 1);
                if (tagname.Contains('.'))
                    tagname = tagname.Substring(0, tagname.IndexOf('.'));

                m_BAddressTag = ScreenTags != null && ScreenTags.ContainsKey(tagname);
            }
        }

        /// <summary>
        /// Detaches both expressions from their container; Dispose calls this first.
        /// </summary>
        public virtual void CleanContainer()
        {
            _ExprValue.Container = null;
            _LastExpr.Container = null;
        }

        #endregion

        #region Event Management

        /// <summary>
        /// Called for changes from any of the three parts. It first raises "Text" when the
        /// expression differs from the TextBlock text or from _LastExprValue. A font change reloads
        /// the font into the TextBlock and returns early, raising "Font.&lt;name&gt;" twice when a
        /// TextBlock exists and once otherwise. Any other change reclassifies the expression
        /// (except at runtime), raises "Text.&lt;name&gt;" and copies the expression into the
        /// TextBlock.
        /// </summary>
        protected virtual void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (_tb != null)
            {
                if (_tb.Text != _ExprValue.Expression)
                    SetChanged("Text");
            }
            else if (_LastExprValue != _ExprValue.Expression)
            {
                _LastExprValue = _ExprValue.Expression;
                SetChanged("Text");
            }

            if (obj == _FontValue)
            {
                if (_tb != null)
                {
                    _FontValue.Load(_tb);
                    // Appending and then removing a space leaves the content unchanged but assigns
                    // the Text property twice.
                    _tb.Text += " ";
                    _tb.Text = _tb.Text.Substring(0, _tb.Text.Length - 1);
                    SetChanged("Font." + e.PropertyName);
                }

                SetChanged("Font." + e.PropertyName);
                return;
            }

            // At runtime this returns before "Text.<name>" is raised and before the TextBlock text
            // is refreshed, so only the font path updates the TextBlock here.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                return;

            // Same classification as in LoadContainer, repeated so the flags follow edits of the
            // expression.
            if (string.IsNullOrEmpty(_ExprValue.Expression) || _ExprValue.Container == null)
            {
                m_BAddressTag = false;
                m_bAddressVector = false;
                m_bIsDynamicVector = false;
            }
            else if (_ExprValue.Expression.StartsWith('@'.ToString()))
            {
                GeneralTagEnumerator enumerator = new GeneralTagEnumerator(_ExprValue.Expression, null);
                if (enumerator.MoveNext())
                {
                    KeyValuePair<EnumTagStringErrors, string> error = enumerator.Current.ErrorCode;
                    if (error.Key == EnumTagStringErrors.NoError)
                    {
                        ITypeString tag = enumerator.FindTag(enumerator.Current);
                        m_BAddressTag = tag != null && !(tag is TagManager);
                        m_bAddressVector = m_BAddressTag && tag is AbstractVector;
                        m_bIsDynamicVector = m_bAddressVector && tag is DynamicVector;
                    }
                }
                enumerator.Dispose();
                enumerator = null;
            }
            else if (!_ExprValue.Expression.StartsWith('#'.ToString()))
            {
                m_BAddressTag = false;
                m_bAddressVector = false;
                m_bIsDynamicVector = false;
            }
            else
            {
                Dictionary<string, string> ScreenTags = null;
                if (_ExprValue.Container is AbstractGObject && (_ExprValue.Container as AbstractGObject).ParentDocument != null)
                    ScreenTags = (_ExprValue.Container as AbstractGObject).ParentDocument.ScreenTags.Dic;

                string tagname = _ExprValue.Expression;
                if (tagname.StartsWith('#'.ToString()))
                    tagname = tagname.Remove(0, 1);
                if (tagname.Contains('.'))
                    tagname = tagname.Substring(0, tagname.IndexOf('.'));

                m_BAddressTag = ScreenTags != null && ScreenTags.ContainsKey(tagname);
            }

            // The property name is prefixed with "Text." even when the change came from _LastExpr.
            SetChanged("Text." + e.PropertyName);

            if (_tb != null)
                _tb.Text = _ExprValue.Expression;
        }

        /// <summary>
        /// While a TextBlock exists, the source is ignored: a property named "Font" maps to "Font"
        /// and every other name maps to "Text". Without a TextBlock, any change from the font maps
        /// to "Font", and a change from another part maps to "Text" only for "Expression".
        /// </summary>
        protected virtual void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (m_bCanProcessPropertyChanging)
            {

            if (_tb != null)
            {
                if (e.PropertyName == "Font")
                    SetChanging("Font");
                else
                    SetChanging("Text");
                return;
            }

            if (obj == _FontValue)
            {
                SetChanging("Font");
                return;
            }

            if (e.PropertyName == "Expression")
                SetChanging("Text");
            }
        }

        /// <summary>
        /// Built on first access from the current expression and font; after that, the change
        /// handlers keep it updated.
        /// </summary>
        [Browsable(false), HidePropertyAttribute]
        public System.Windows.Controls.TextBlock TextBlock { get 
            {
                if (_tb == null)
                {
                    _tb = new System.Windows.Controls.TextBlock();
                    _tb.Text = _ExprValue.Expression;
                    _FontValue.Load(_tb);
                }

                return _tb;
            } 
        }

        /// <summary>
        /// The setter stores the new GExpr directly and registers no handlers on it; Clone calls
        /// SubscribeToPropesChange after using it.
        /// </summary>
        [AttributeDisplayName("DisplayName_Text")]
        [AttributeDescription("Description_Text")]
        [HidePropertyAttribute]
        public GExpr Text
        {
            get
            {
                return _ExprValue;
            } 
            set
            {
                _ExprValue = value;
            }
        }

        public GExpr LastValidText
        {
            get
            {
                return _LastExpr;
            } 
            set
            {
                _LastExpr = value;
            }
        }

        public bool AddressTag  {
            get { return m_BAddressTag; }
        }

        public bool AddressVector
        {
            get { return m_bAddressVector; }
        }

        public bool IsDynamicVector
        {
            get { return m_bIsDynamicVector; }
        }

        [AttributeDescription("Description_Font")]
        [AttributeDisplayName("DisplayName_Font")]
        public GFont Font
        { 
            get { return _FontValue; }
            set { _FontValue = value; }
        }

        /// <summary>
        /// The getter always returns null and the setter discards its value.
        /// </summary>
        [Browsable(false)]
        [HidePropertyAttribute]
        public string LayoutValue
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates the runtime type through its parameterless constructor, which already subscribed
        /// to fresh parts. It then swaps in clones of Text and Font and subscribes again so the new
        /// parts are observed. LastValidText and the three address flags are not copied, so the
        /// clone keeps its constructor defaults.
        /// </summary>
        public virtual object Clone()
        {
            GText cloned = Activator.CreateInstance(this.GetType()) as GText;
            cloned.Text = this.Text.Clone() as GExpr;
            cloned.Font = this.Font.Clone() as GFont;
            cloned.SubscribeToPropesChange();

            return cloned;
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Tests for equality rather than ordering: it returns 0 only when both Text and Font
        /// compare equal to this one's, and 1 in every other case, including a non-GText argument.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            GText g;
            if ((g = obj as GText) == null)
                return 1;            

            if (g.Text.CompareTo(_ExprValue) != 0)
                return 1;

            if (g.Font.CompareTo(Font) != 0)
                return 1;

            return 0;
        }

        #endregion

        #region ICommonProperty Members

        /// <summary>
        /// Copies from another GText; other types are ignored. "Text" copies only the expression
        /// and "Font" only the font. Any other name copies both, passing that name through, and
        /// raises both "Text" and "Font".
        /// </summary>
        public virtual void SetValue(object newValue, string propertyName)
        {
            GText prop;
            if ((prop = newValue as GText) == null)
                return;

            if (propertyName == "Text")
            {
                _ExprValue.SetValue(prop.Text, propertyName);
                SetChanged("Text");
            }
            else if (propertyName == "Font")
            {
                _FontValue.SetValue(prop._FontValue, propertyName);
                SetChanged("Font");
            }
            else
            {
                _ExprValue.SetValue(prop.Text, propertyName);
                _FontValue.SetValue(prop._FontValue, propertyName);
                SetChanged("Text");
                SetChanged("Font");
            }
        }

        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get
            {
                return m_IsCommonPropertyEqual;
            }
            // Raises "IsCommonPropertyEqual" only when the value actually changes.
            set
            {
                if (m_IsCommonPropertyEqual == value)
                    return;

                m_IsCommonPropertyEqual = value;

                SetChanged("IsCommonPropertyEqual");
            }
        }

        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }

        #endregion

        #region IValidate Members

        [Browsable(false)]
        public bool HasError
        {
            get { return _ExprValue.HasError; }
        }

        /// <summary>
        /// Ignores the text and filePath arguments: it validates the current expression and passes
        /// an empty file path.
        /// </summary>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return _ExprValue.Validate(_ExprValue.Expression, ref errors, propertyName, objectName, fileName, "");
        }
        #endregion
        /// <summary>
        /// Repeats the '@' and '#' classification without the empty-expression and null-container
        /// checks used elsewhere, then clears AddressesITag on the expression when the result is a
        /// dynamic vector.
        /// </summary>
        public void setExpressionAddressITag()
        {
            KeyValuePair<EnumTagStringErrors, string> error;
            Dictionary<string, string> ScreenTags;
            string tagname;

            if(_ExprValue.Expression.StartsWith('@'.ToString()))
            {
                GeneralTagEnumerator enumerator = new GeneralTagEnumerator(_ExprValue.Expression, null);
                if (enumerator.MoveNext())
                {
                    error = enumerator.Current.ErrorCode;
                    if (error.Key == EnumTagStringErrors.NoError)
                    {
                        ITypeString tag = enumerator.FindTag(enumerator.Current);
                        m_BAddressTag =  tag != null && !(tag is TagManager);
                        m_bAddressVector = m_BAddressTag && tag is AbstractVector;
                        m_bIsDynamicVector = m_bAddressVector && tag is DynamicVector;
                    }
                }
                enumerator.Dispose();
                enumerator = null;
            }
            else if (_ExprValue.Expression.StartsWith('#'.ToString()))
            {
                ScreenTags = null;
                if (_ExprValue.Container is AbstractGObject && (_ExprValue.Container as AbstractGObject).ParentDocument != null)
                    ScreenTags = (_ExprValue.Container as AbstractGObject).ParentDocument.ScreenTags.Dic;

                tagname = _ExprValue.Expression;
                if (tagname.StartsWith('#'.ToString()))
                    tagname = tagname.Remove(0, 1);
                if (tagname.Contains('.'))
                    tagname = tagname.Substring(0, tagname.IndexOf('.'));

                if (ScreenTags != null && ScreenTags.ContainsKey(tagname))
                    m_BAddressTag = true;
                else
                    m_BAddressTag = false;
            }
            else
            {
                m_BAddressTag = false;
                m_bAddressVector = false;
                m_bIsDynamicVector = false;
            }

            // If the '@' parse failed, m_bIsDynamicVector may still hold the value from an earlier
            // classification.
            if (m_bIsDynamicVector)
                _ExprValue.AddressesITag = false;
        }

        #region IDisposable Members

        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each part has its handlers removed before it is disposed, so the disposed part no longer
        /// calls into this object. The TextBlock reference is only dropped, not disposed. The base
        /// class is disposed before the flag is set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_HasBeenDisposed)
                return;

            if (disposing)
            {
                CleanContainer();

                if (_FontValue != null)
                {
                    _FontValue.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _FontValue.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    _FontValue.Dispose();
                    _FontValue = null;
                }

                if (_ExprValue != null)
                {
                    _ExprValue.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _ExprValue.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    _ExprValue.Dispose();
                    _ExprValue = null;
                }

                if (_LastExpr != null)
                {
                    _LastExpr.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _LastExpr.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    _LastExpr.Dispose();
                    _LastExpr = null;
                }

                if (_tb != null)
                {
                    _tb = null;
                }
            }

            base.Dispose(disposing);

            _HasBeenDisposed = true;
        }

        #endregion
    }
}
