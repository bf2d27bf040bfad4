/*
 * Holds a font and a text expression for a graphic object, and works out whether the expression
 * points at a tag, a vector tag or a dynamic vector. The constructor or deserialization creates
 * the parts and hooks their change events. Later edits pass through ProcessPropertyChanging and
 * ProcessPropertyChanged, which raise SetChanging/SetChanged, refresh a lazily built TextBlock and
 * recompute the three address flags. LoadContainer and setExpressionAddressITag compute the same
 * flags from the container's document. At runtime most of this work is skipped, so the serialized
 * flags are used as stored. Dispose unhooks and releases the parts.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using Editors;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using System.Windows.Controls;
using System.Runtime.Serialization;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.RuntimeConfiguration;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Implements a text property
    /// </summary>
    [DataContract(Name = "GText", Namespace = "Graphics.Objects.Properties")]
    public class GText : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        #region Properties

        /// <summary>
        /// Serialized as "Font". The setter only swaps the reference. It raises no notification and
        /// does not move the change handlers hooked by SubscribeProperties.
        /// </summary>
        [DataMember(Name = "Font")]
        GFont m_GTextFontF;
        /// <summary>
        /// Gets/Sets the text font
        /// </summary>
        [AttributeDisplayName("DisplayName_Font")]
        [AttributeDescription("Description_Font")]
        public GFont Font
        {
            get { return m_GTextFontF; }
            set
            {
                // Assigning a value that compares equal with == leaves the field untouched.
                if(m_GTextFontF == value)
                    return;
                m_GTextFontF = value;
            }
        }

        /// <summary>
        /// Serialized as "Expr". Every flag computation reads its Expression string.
        /// </summary>
        [DataMember(Name = "Expr")]
        GExpr m_GTextTxtE;
        /// <summary>
        /// Gets/Sets the text value
        /// </summary>
        [HidePropertyAttribute]
        [AttributeDisplayName("DisplayName_Text")]
        [AttributeDescription("Description_Text")]
        public GExpr Text
        {
            get
            {
                return m_GTextTxtE;
            }
            set
            {
                if (m_GTextTxtE == value)
                    return;
                m_GTextTxtE = value;
            }
        }

        /// <summary>
        /// Serialized as "LastExpr". AfterDeserialized recreates it when the stored data has none.
        /// </summary>
        [DataMember(Name = "LastExpr")]
        GExpr m_LastValidTextGExpr;
        //Always has a valid format
        /// <summary>
        /// Gets/Sets the last valid text, used for validation
        /// </summary>
        public GExpr LastValidText
        {
            get
            {
                return m_LastValidTextGExpr;
            }
            set
            {
                if (m_LastValidTextGExpr == value)
                    return;
                m_LastValidTextGExpr = value;
            }
        }

        /// <summary>
        /// True only when the first tag reference in the expression resolves to a tag that is not a
        /// TagManager. It is serialized, so at runtime, where LoadContainer returns early, the
        /// saved value is kept.
        /// </summary>
        [DataMember(Name="AddressTag")]
        bool addressTag;
        /// <summary>
        /// Gets the tagName is addressing a valid tag
        /// </summary>
        public bool AddressTag
        {
            get
            {
                return addressTag;
            }
        }

        /// <summary>
        /// True only when addressTag is true and the resolved tag is an AbstractVector.
        /// </summary>
        [DataMember(Name = "AddressVector")]
        bool addressVector;
        /// <summary>
        /// Gets the tagName is addressing a valid tag
        /// </summary>
        public bool AddressVector
        {
            get
            {
                return addressVector;
            }
        }

        /// <summary>
        /// True only when addressVector is true and the resolved tag is a DynamicVector. It has no
        /// setter and changes only through the classification methods.
        /// </summary>
        [DataMember(Name = "IsDynamicVector")]
        bool isDynamicVector;
        public bool IsDynamicVector
        {
            get
            {
                return isDynamicVector;
            }
        }


        /// <summary>
        /// TextBlock creata a partire dal valore dell'espressione cosi da poter
        /// riusare la libreria delle proprietà esistente.
        /// </summary>
        [HidePropertyAttribute]
        [System.ComponentModel.Browsable(false)]
        public TextBlock TextBlock
        {
            get
            {
                // Built on first read: the font is loaded first, then the expression text is
                // assigned. An exception from the text assignment is swallowed, leaving a block
                // with the font but no text. The font load is outside the try.
                if (m_TextBlockF == null)
                {
                    m_TextBlockF = new TextBlock();
                    m_GTextFontF.Load(m_TextBlockF);
                    try
                    {
                        m_TextBlockF.Text = m_GTextTxtE.Expression;
                    }
                    catch (Exception)
                    {
                        /*errore di font*/
                    }
                }
                return m_TextBlockF;
            }
        }

        /// <summary>
        /// Always reads null, and the setter discards its value.
        /// </summary>
        [HidePropertyAttribute]
        [System.ComponentModel.Browsable(false)]
        public String LayoutValue { get { return null; } set { return; } }

        #endregion

        #region Private Properties
        
        /// <summary>
        /// Cache behind the TextBlock property. ProcessPropertyChanged/Changing keep it in sync,
        /// and Dispose drops it.
        /// </summary>
        TextBlock m_TextBlockF;

        /// <summary>
        /// Last expression string for which a "Text" change was raised. Because it starts null, the
        /// first change with any non-null expression raises "Text".
        /// </summary>
        String m_BufferBeforeValidationS;

        /// <summary>
        /// When false, ProcessPropertyChanging still raises SetChanging but skips the TextBlock
        /// refresh. It is not a data member, so a deserialized instance, which
        /// DataContractSerializer builds without running the constructor, starts with false.
        /// </summary>
        protected bool m_bCanProcessPropertyChanging;

        /// <summary>
        /// Makes the design-time release in Dispose run at most once.
        /// </summary>
        bool m_Disposed;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor. Sets the default values for font, default text string
        /// </summary>
        public GText()
        {
            //Sets default font value
            m_GTextFontF = new GFont();

            //Sets default text value
            m_GTextTxtE = new GExpr();

            // Sets initial value to be valid
            m_LastValidTextGExpr = new GExpr(); ;

            // Change-time TextBlock refresh is on by default.
            m_bCanProcessPropertyChanging = true;

            // Also not serialized, so it is true only for instances built through the constructor.
            m_IsCommonPropertyEqualB = true;

            // Both expressions may address vectors from the start. AfterDeserialized restores this
            // for a recreated LastValidText and, at runtime, for Text.
            m_GTextTxtE.CanAddressVectors = true;
            m_LastValidTextGExpr.CanAddressVectors = true;
            // Hooks the events last, once Font, Text and LastValidText all exist.
            SubscribeProperties();
        }

        /// <summary>
        /// The base IsSubscribed flag keeps repeated calls from the constructor, AfterDeserialized
        /// and Clone from hooking twice. Font is always hooked. Text and LastValidText are hooked
        /// only outside runtime, so at runtime expression edits never reach ProcessPropertyChanged.
        /// </summary>
        private void SubscribeProperties()
        {
            if(!IsSubscribed)
            {
                Font.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                Font.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                if(!RuntimeConfiguration.Program.IsRuntime)
                {
                    Text.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                    Text.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    LastValidText.RegisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                    LastValidText.RegisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                }
            }
        }

        /// <summary>
        /// Passes the engine and activation flag on to both expressions, LastValidText first.
        /// </summary>
        public void SubscribeQualities(IEngine eng, bool activate)
        {
            LastValidText.SubscribeQualities(eng, activate);
            Text.SubscribeQualities(eng, activate);
        }

        //Implementa AfterDeserialized perche' non sa gestire in modo corretto i campi come readonly
        [OnDeserialized()]
        private void AfterDeserialized(StreamingContext a)
        {
            // A missing LastValidText is replaced so later code can use it without null checks.
            if (LastValidText == null)
            {
                LastValidText = new GExpr();
                LastValidText.CanAddressVectors = true;
            }
            // Always true after the block above, so subscribing always happens. Runtime only adds
            // the CanAddressVectors flag on Text.
            if (LastValidText != null)
            {
                if (RuntimeConfiguration.Program.IsRuntime)
                {
                    Text.CanAddressVectors = true;
                    SubscribeProperties();
                }
                else
                {
                    SubscribeProperties();
                }
            }
        }

        #endregion

        #region Public Methods


        /// <summary>
        /// LoadPropertyContainer
        /// New container
        /// If there are no tags associated to text, it searches if the text is a scripted value or an expression, 
        /// In that case addressTag is true;
        /// If the tag exist, it cannot be a string tag or a tag without a name
        /// </summary>
        /// <param name="container">container</param>
        public virtual void LoadContainer(IPropertyContainer container)
        {
            //Setta il nuovo container
            if (Text != null)
                Text.Container = container;
            // Both expressions get the new container before the null check, so passing null
            // detaches them.
            if (LastValidText != null)
                LastValidText.Container = container;

            //If there isn't a new container clear and return    
            if (container == null)
            {
                // Clears the tag and vector flags only; isDynamicVector keeps its previous value.
                addressTag = false;
                addressVector = false;
                return;
            }

            //If it is in runtime we suppose that tags are already addressed
            if (RuntimeConfiguration.Program.IsRuntime && Thread.CurrentThread.Name!="SaveHTMLThread")
            {
                // At runtime the serialized flags are trusted. The one exception is the thread
                // named "SaveHTMLThread", which falls through and reclassifies.
                return;
            }

            //If there isn't any text falg attribute to false
            if (String.IsNullOrEmpty(Text.Expression))
            {
                // A null or empty expression cannot address anything.
                addressTag = false;
                addressVector = false;
                return;
            }

            //Dynamic text can be foud starting with "@" symbol
            if(Text.Expression.StartsWith("@"))
            {
                //Viene gestito a livello di delegate runtime
                addressTag = false;
                // An expression starting with "@" is dynamic text, so all three flags are cleared.
                addressVector = false;
                isDynamicVector = false;
                return;
            }

            //Scripted text can be found starting witn "#" symbol
            if (Text.Expression.StartsWith("#"))
            {
                //Viene inizializzato attraverso BeginInit e non funzionano le variabili indirizzate
                addressTag = false;
                // A leading "#" marks scripted text, and all three flags are cleared the same way.
                addressVector = false;
                isDynamicVector = false;
                return;
            }
            // Stays null unless the container is an AbstractGObject with a parent document, in
            // which case that document's screen-tag dictionary is used.
            Dictionary<string, string> variables = null;

            if (container is AbstractGObject)
            {
                // Non sempre parent document  disponibile. Il container potrebbe essere un AbstractGObject senza avere
                // un ParentDocument o ddentro un galuga che non prevede la variabile.  
                if (((AbstractGObject)container).ParentDocument != null)
                    variables = ((AbstractGObject)container).ParentDocument.ScreenTags.Dic;
            }
            else // container is something else
            {
                // Only AbstractGObject containers are classified. Any other container clears every
                // flag.
                addressTag = false;
                addressVector = false;
                isDynamicVector = false;
                return;
            }

            // Nel caso di subdocument i tag sono ancora indirizzabili, anche se il subdoc appartiene a una galuga del progetto 
            GeneralTagEnumerator gEnum = null;

            // The enumerator is built either with no variables or with the document's screen tags.
            if (variables == null)
                gEnum = new GeneralTagEnumerator(Text.Expression, null);
            else
                gEnum = new GeneralTagEnumerator(Text.Expression, variables);

            using (gEnum)
            {
                ITypeString tag = null;
                // Only the first tag reference decides the flags. In an expression naming two
                // tags, the second is never examined.
                if (gEnum.MoveNext())
                {
                    KeyValuePair<EnumTagStringErrors, string> tagErr = gEnum.Current.ErrorCode;
                    // Only the two not-found codes count as "no tag". Any other error code still
                    // goes through FindTag.
                    if (tagErr.Key != EnumTagStringErrors.ALARM_NOT_FOUND && tagErr.Key != EnumTagStringErrors.NAME_NOT_FOUND)
                    {
                        tag = gEnum.FindTag(gEnum.Current);
                        // A TagManager result is not treated as an addressed tag.
                        addressTag = (tag != null && !(tag is TagManager));
                        addressVector = addressTag && tag is Kernel.Tag.AbstractVector;
                    }
                    else
                    {
                        addressTag = false;
                        addressVector = false;
                    }
                }
                else
                {
                    addressTag = false;
                    addressVector = false;
                }

                // If nothing resolved, tag is still null, so this yields false.
                this.isDynamicVector = addressVector && tag is DynamicVector;
            }
        }


        /// <summary>
        /// CleanAssociatedContainer
        /// </summary>
        public virtual void CleanContainer()
        {
            // Detaches both expressions but leaves the address flags as they are.
            if(Text != null)
                Text.Container = null;
            if (LastValidText != null)
                LastValidText.Container = null;
        }

        /// <summary>
        /// Skipped entirely at runtime. Reading TextBlock builds the cache if needed, so the first
        /// design-time change creates it.
        /// </summary>
        protected virtual void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (RuntimeConfiguration.Program.IsRuntime)
                return;

            if (TextBlock != null)
            {
                // A Font sender reloads the font. Any other sender, including LastValidText,
                // copies Text.Expression into the block.
                if (obj == Font)
                {
                    if (Font != null)
                        Font.Load(TextBlock);
                }
                else
                    TextBlock.Text = Text.Expression;
            }

            // "Text" is raised only when the expression string really differs from the last one
            // reported. For example, a font change that leaves the text alone skips this step.
            if(Text.Expression != m_BufferBeforeValidationS)
            {
                SetChanged("Text");
                m_BufferBeforeValidationS = Text.Expression;
            }

            // Raised for every change, font changes included, with the sender's property name
            // appended.
            SetChanged("Text." + e.PropertyName);

            // The flags are reset first, so each early return below leaves them all false unless
            // the enumerator sets them.
            addressTag = false;
            addressVector = false;
            isDynamicVector = false;
            // Dynamic text: besides the Text container refresh explained below, Font's container
            // is also reset to null and back.
            if (Text.Expression.StartsWith("@"))
            {
                if (Text != null)
                {
                    Text.Container = null;
                    Text.Container = Container; // Serve aggiornare il container dell'espressione
                    // per visualizzare eventuali errori sulla stampa. 

                    if (Font != null)
                    {
                        Font.Container = null;
                        Font.Container = Container;
                    }
                }
                return;
            }

            // Scripted text keeps all three flags false.
            if (Text.Expression.StartsWith("#"))
                return;

            // Classification needs a container; without one the flags stay false.
            if (Container != null)
            {
                if (!String.IsNullOrEmpty(Text.Expression))
                {
                    Dictionary<string, string> variables = null;
                    if ((object)Container is AbstractGObject)
                    {
                        if (((AbstractGObject)Container).ParentDocument != null)
                            variables = ((AbstractGObject)Container).ParentDocument.ScreenTags.Dic;
                    }

                    GeneralTagEnumerator gEnum = null;
                    if (variables == null)
                        gEnum = new GeneralTagEnumerator(Text.Expression, null);
                    else
                        gEnum = new GeneralTagEnumerator(Text.Expression, variables);

                    using (gEnum)
                    {
                        ITypeString tag = null;
                        // Unlike LoadContainer, there are no else branches here: the reset above
                        // already set the flags to false.
                        if (gEnum.MoveNext())
                        {
                            KeyValuePair<EnumTagStringErrors, string> tagErr = gEnum.Current.ErrorCode;
                            if (tagErr.Key != EnumTagStringErrors.ALARM_NOT_FOUND && tagErr.Key != EnumTagStringErrors.NAME_NOT_FOUND)
                            {
                                tag = gEnum.FindTag(gEnum.Current);
                                addressTag = (tag != null && !(tag is TagManager));
                                addressVector = addressTag && tag is Kernel.Tag.AbstractVector;
                            }
                        }

                        this.isDynamicVector = addressVector && tag is DynamicVector;
                        //Per gli altri non c'e' bisogno perche' viene riscritto il flag a false
                    }
                }
            }
        }

        /// <summary>
        /// The sender's property name picks the notification: "Font" maps to "Font", and every
        /// other name, "Expression" included, maps to "Text".
        /// </summary>
        protected virtual void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == "Font")
            {
                SetChanging("Font");
            }
            else if (e.PropertyName == "Expression")
            {
                SetChanging("Text");
            }
            else
            {
                SetChanging("Text");
            }

            // The SetChanging calls above run even when the rest of this method is skipped.
            if (!m_bCanProcessPropertyChanging)
                return;

            if (RuntimeConfiguration.Program.IsRuntime)
                return;

            // This refresh uses the values current when the changing event fires.
            // ProcessPropertyChanged refreshes the block again once the change is done.
            if (TextBlock != null)
            {
                if (obj == Font)
                {
                    if (Font != null)
                        Font.Load(TextBlock);
                }
                else
                    TextBlock.Text = Text.Expression;
                return;
            }
        }

        #endregion

        #region ICloneable Members

        public virtual object Clone()
        {
            // Creates the same runtime type through its parameterless constructor, which already
            // builds and hooks default parts. Text and Font are then replaced by clones, and
            // SubscribeProperties is called again. LastValidText, container and flags are not
            // copied.
            GText g = Activator.CreateInstance(GetType()) as GText;
            g.Text = this.Text.Clone() as GExpr;
            g.Font = this.Font.Clone() as GFont;
            g.SubscribeProperties();
            return g;
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Returns 0 only when both font and text compare equal, and 1 otherwise, never a negative
        /// value. That makes it usable as an equality test but not for ordering. A null or
        /// non-GText argument gives 1.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            GText text = obj as GText;
            if (text == null)
                return 1;

            if (text.Font.CompareTo(Font) == 0)
                if (text.Text.CompareTo(Text) == 0)
                    return 0;

            return 1;
        }

        #endregion

        /// <summary>
        /// Copies values from another GText into the existing parts instead of replacing them.
        /// "Text" or "Font" copies just that part. Any other name copies both and passes the name
        /// down to each. A non-GText argument is ignored.
        /// </summary>
        public virtual void SetValue(object newValue, string propertyName)
        {
            GText txt = newValue as GText;
            if (txt == null)
                return;

            if (propertyName == "Text")
            {
                Text.SetValue(txt.Text, propertyName);
                SetChanged("Text");
            }
            else if (propertyName == "Font")
            {
                Font.SetValue(txt.Font, propertyName);
                SetChanged("Font");
            }
            else
            {
                Text.SetValue(txt.Text, propertyName);
                Font.SetValue(txt.Font, propertyName);
                SetChanged("Text");
                SetChanged("Font");
            }

            
        }

        #region IValidatable Members

        /// <summary>
        /// Set true by the constructor. The setter raises "IsCommonPropertyEqual" only on a real
        /// change.
        /// </summary>
        bool m_IsCommonPropertyEqualB;
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get { return m_IsCommonPropertyEqualB; }
            set
            {
                if (m_IsCommonPropertyEqualB == value)
                    return;
                m_IsCommonPropertyEqualB = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public virtual void CloneValidationEvents(Object oTargetObject)
        {
        }

        [Browsable(false)]
        public bool HasError
        {
            // Reports the expression's error state only; font errors are not considered.
            get { return Text.HasError; }
        }

        /// <summary>
        /// Ignores the text argument and filePath, and validates the current Text.Expression
        /// instead.
        /// </summary>
        public virtual bool Validate(string text, ref System.Collections.Generic.List<Kernel.Messages.MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            return Text.Validate(Text.Expression, ref errors, propertyName, objectName, fileName);
        }

        #endregion

        /// <summary>
        /// First tries the document variables, using the expression with one leading "#" removed.
        /// For example, "#Speed" with a screen tag "Speed" sets addressTag and returns. If there is
        /// no match, the flags are cleared and the tag enumerator runs.
        /// </summary>
        public void setExpressionAddressITag()
        {
            // Cerca di analizzare l'espressione
            string val = Text.Expression;
            if (val.StartsWith("#"))
                val = val.Remove(0, 1);

            Dictionary<string, string> variables=null;

            // Container comes from the base class. A container that is not an AbstractGObject
            // leaves variables null and skips the dictionary lookup.
            if ((object)Container is AbstractGObject)
            {
                if (((AbstractGObject)Container).ParentDocument != null)
                    variables = ((AbstractGObject)Container).ParentDocument.ScreenTags.Dic;
            }

            //Controlla se e' una variabile del documento
            if (variables != null)
            {
                if (variables.ContainsKey(val))
                {
                    addressTag = true;
                    isDynamicVector = false;
                    addressVector = false;
                    return;
                }
                else
                {
                    addressTag = false;
                    isDynamicVector = false;
                    addressVector = false;
                }
            }

            // Nel caso di subdocument i tag sono ancora indirizzabili, anche se il subdoc appartiene a una galuga del progetto 
            GeneralTagEnumerator gEnum = null;

            // The full expression, including any "#", is enumerated here without document
            // variables.
            gEnum = new GeneralTagEnumerator(Text.Expression, null);

            using (gEnum)
            {
                ITypeString tag = null;
                // Same first-reference rules as LoadContainer.
                if (gEnum.MoveNext())
                {
                    KeyValuePair<EnumTagStringErrors, string> tagErr = gEnum.Current.ErrorCode;
                    if (tagErr.Key != EnumTagStringErrors.ALARM_NOT_FOUND && tagErr.Key != EnumTagStringErrors.NAME_NOT_FOUND)
                    {
                        tag = gEnum.FindTag(gEnum.Current);
                        addressTag = (tag != null && !(tag is TagManager));
                        addressVector = addressTag && tag is Kernel.Tag.AbstractVector;
                    }
                    else
                    {
                        addressTag = false;
                        addressVector = false;
                    }
                }
                else
                {
                    addressTag = false;
                    addressVector = false;
                }
                this.isDynamicVector = addressVector && tag is DynamicVector;
            }

            //Vengono esclusi perche' subiscono modifiche a run_time
            if (RuntimeConfiguration.Program.IsRuntime)
            {
                // At runtime, "@" expressions keep the flags just computed and only refresh their
                // container. "#" expressions also have all flags cleared.
                if (Text.Expression.StartsWith("@"))
                {
                    Text.Container = null;
                    Text.Container = Container; // Serve aggiornare il container dell'espressione
                                                // per visualizzare eventuali errori sulla stampa. 

                    return;
                }
                else if (Text.Expression.StartsWith("#"))
                {
                    Text.Container = null;
                    Text.Container = Container; // Serve aggiornare il container dell'espressione
                                                // per visualizzare eventuali errori sulla stampa. 
                    addressTag = false;
                    addressVector = false;
                    isDynamicVector = false;
                    return;
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Runs the managed release, then suppresses finalization.
        /// </summary>
        public override void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// At runtime this returns before m_Disposed is set and before base.Dispose, so no release
        /// takes place no matter how often it is called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            //La classe e' dipendente dai parametri del task
            if (RuntimeConfiguration.Program.IsRuntime)
                return;

            if (m_Disposed)
                return;
            m_Disposed = true;

            // Text and LastValidText are unhooked with handlers built from the same methods that
            // SubscribeProperties registered, then disposed and set to null, but only on the
            // managed path.
            if (disposing)
            {
                CleanContainer();

                if (Text != null)
                {
                    Text.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    Text.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                    Text.Dispose();
                    Text = null;
                }

                if (LastValidText != null)
                {
                    LastValidText.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                    LastValidText.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                    LastValidText.Dispose();
                    LastValidText = null;
                }
            }

            // The TextBlock cache and Font are released whether or not disposing is true.
            m_TextBlockF = null;
            
            if (Font != null)
            {
                Font.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
                Font.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
                Font.Dispose();
                Font = null;
            }

            // The base class is released last, after all parts have been unhooked.
            base.Dispose(disposing);

        }
        #endregion
    }
}
