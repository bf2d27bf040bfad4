/*
 * Builds an editable set of property objects over selected tags, wrapping each numeric tag,
 * boolean tag or other tag in its matching property type, and steps undo/redo over a history that
 * tracks the shared common-properties dictionary. The constructors expand vectors and tag managers
 * into their member tags; only the vector constructor keeps the vector and builds common
 * properties afterwards. Undo and Redo read the top record before moving the history, then clear
 * isHistoryIdle while they resync the equality flag of the affected property and reapply common
 * equality.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;

using Kernel.Tag;
using Editors;
using Editors.PropertyObjects;
using Kernel.Helpers;
using Memento;

namespace TagsEditor.PropertyObjects 
{   
    public partial class TPropertySampleTag : TProperty, ICommonObject
    {
        #region CommonObject embaraçoso

        /// <summary>
        /// Only properties already in Properties receive the handler, so call this after
        /// construction; properties added later are not hooked.
        /// </summary>
        public void RegisterItemsChanging(PropertyChangingEventHandler handler)
        {
            foreach (TProperty property in Properties)
                property.RegisterOnPropertyChanging(handler);
        }

        /// <summary>
        /// Each element must convert to AbstractTypeString or the loop throws. Checks run numeric
        /// first, then bool, so a tag implementing both becomes a numeric property. Unlike the
        /// vector constructor, no common properties are created here.
        /// </summary>
        public TPropertySampleTag(List<dynamic> selectedTags)
        {
            this.commonTagProperties = new Dictionary<string, ICommonTagProperty>();
            this.undoHistory = new UndoRedoHistory<Dictionary<string, ICommonTagProperty>>(commonTagProperties);

            foreach (AbstractTypeString at in selectedTags)
            {
                if (at is ITagNumeric)
                    this.Properties.Add(new TPropertyTagNumeric(at.AtomicName, (ITagNumeric)at, false));
                else if (at is ITagBool)
                    this.Properties.Add(new TPropertyBool(at.AtomicName, (ITagBool)at, false));
                else if (at is AbstractVector)
                {
                    // A vector is expanded only when its sample is an ITag; otherwise it adds no
                    // properties at all. Reset is needed so enumeration starts from the first
                    // element.
                    if (((AbstractVector)at).getSample() is ITag)
                    {
                        ((AbstractVector)at).Reset();
                        while (((AbstractVector)at).MoveNext())
                        {
                            AbstractTypeString atcc = ((AbstractVector)at).Current;

                            if (atcc is ITagNumeric)
                                this.Properties.Add(new TPropertyTagNumeric(atcc.AtomicName, (ITagNumeric)atcc, false));
                            else if (atcc is ITagBool)
                                this.Properties.Add(new TPropertyBool(atcc.AtomicName, (ITagBool)atcc, false));
                            else
                                this.Properties.Add(new TPropertyTag(atcc.AtomicName, (ITag)atcc, false));
                        }
                    }
                }
                else if (at is TagManager)
                {
                    // All-or-nothing: one entry that is not a tag drops the whole manager. An
                    // empty manager leaves the flag true and adds nothing.
                    bool tags_eh_ok = true;
                    //Verifica se a collecao de tags so tem ITags dentro dela.
                    for (int i = 0; i < ((TagManager)at).Tags.Count; i++)
                    {
                        // A non-ITypeString entry makes the as-cast yield null, and null is not
                        // ITag, so it also fails the check.
                        if (!(((TagManager)at).Tags[i] as ITypeString is ITag))
                        {
                            tags_eh_ok = false;
                            break;
                        }
                    }
                    if (tags_eh_ok)
                    {
                        for (int i = 0; i < ((TagManager)at).Tags.Count; i++)
                        {
                            // The cast to ITag in the else branch cannot fail here because every
                            // entry passed the check above.
                            ITypeString atcc = ((TagManager)at).Tags[i] as ITypeString;

                            if (atcc is ITagNumeric)
                                this.Properties.Add(new TPropertyTagNumeric(atcc.AtomicName, (ITagNumeric)atcc, false));
                            else if (atcc is ITagBool)
                                this.Properties.Add(new TPropertyBool(atcc.AtomicName, (ITagBool)atcc, false));
                            else
                                this.Properties.Add(new TPropertyTag(atcc.AtomicName, (ITag)atcc, false));
                        }
                    }
                }
                else
                    this.Properties.Add(new TPropertyTag(at.AtomicName, (ITag)at, false));
            }
        }

        /// <summary>
        /// The vector is stored in m_oTagArray, and any element that is neither numeric nor bool
        /// must be an ITag or the cast throws.
        /// </summary>
        public TPropertySampleTag(AbstractVector oTagArray)
        {
            this.m_oTagArray = oTagArray;


            this.commonTagProperties = new Dictionary<string, ICommonTagProperty>();
            this.undoHistory = new UndoRedoHistory<Dictionary<string, ICommonTagProperty>>(commonTagProperties);

            m_oTagArray.Reset();
            while (m_oTagArray.MoveNext())
            {
                AbstractTypeString at = m_oTagArray.Current;

                if (at is ITagNumeric)
                    this.Properties.Add(new TPropertyTagNumeric(at.AtomicName, (ITagNumeric)at, false));
                else if (at is ITagBool)
                    this.Properties.Add(new TPropertyBool(at.AtomicName, (ITagBool)at, false));
                else
                    this.Properties.Add(new TPropertyTag(at.AtomicName, (ITag)at, false));//Basico
            }
            // Runs after Properties is fully filled, since common properties are derived from
            // them.
            this.CreateCommomProps(); //Cria propriedades comuns.
        }

        public bool Undo()
        {
            PropertyChangeRecord e;
            ICommonTagProperty m;

            if (!undoHistory.CanUndo)
                return false;

            // The record is read before Undo so its key and changed property are still known once
            // the history has moved.
            e = undoHistory.PeekUndo() as PropertyChangeRecord;
            undoHistory.Undo();

            if (e != null)
            {
                m = e.Listenable as ICommonTagProperty;

                if (m != null)
                {
                    // Cleared for the duration of the resync and restored in finally, even if an
                    // exception escapes.
                    isHistoryIdle = false;

                    try
                    {
                        // If the key belongs to an enabled or error source, that source's property
                        // is updated instead of the record's own Listenable. If the as-cast yields
                        // null, the assignment below throws.
                        if (enabledSourceValues.ContainsKey(e.ChaveBusca))
                            m = enabledSourceValues[e.ChaveBusca] as ICommonTagProperty;
                        else if (errorSourceValues.ContainsKey(e.ChaveBusca))
                            m = errorSourceValues[e.ChaveBusca] as ICommonTagProperty;

                        m.IsCommonPropertyEqual = e.PropriedadeIgual();

                        // Common changes also push the equality state to every property sharing
                        // this key.
                        if (e.IsCommonChange)
                            ApplyCommonEquality(e.ChaveBusca);
                    }
                    finally
                    {
                        isHistoryIdle = true;
                    }
                }
            }

            // True means a step was taken, even when the record was not a PropertyChangeRecord and
            // nothing was resynced.
            return true;
        }

        public bool Redo()
        {
            PropertyChangeRecord d;
            ICommonTagProperty g;

            if (!undoHistory.CanRedo)
                return false;

            d = undoHistory.PeekRedo() as PropertyChangeRecord;
            undoHistory.Redo();

            if (d != null)
            {
                g = d.Listenable as ICommonTagProperty;

                if (g != null)
                {
                    try
                    {
                        isHistoryIdle = false;

                        if (enabledSourceValues.ContainsKey(d.ChaveBusca))
                            g = enabledSourceValues[d.ChaveBusca] as ICommonTagProperty;
                        else if (errorSourceValues.ContainsKey(d.ChaveBusca))
                        {
                            g = errorSourceValues[d.ChaveBusca] as ICommonTagProperty;

                            // For an error-source key whose change is a PropBool on a common
                            // property implementing IEnabledProperties, each named dependent
                            // notifier that supports IPropertyEnabled is enabled or disabled to
                            // match the bool value; for example, a redone false disables them.
                            if (commonProperties.ContainsKey(d.ChaveBusca))
                            {
                                INotifyPropertyChanged common = commonProperties[d.ChaveBusca];
                                if (common is IEnabledProperties)
                                    if (d.Listenable is PropBool)
                                        foreach (string name in ((IEnabledProperties)common).GetPropertiesNamesToEnabled())
                                            if (changeNotifiers.ContainsKey(name))
                                                if (changeNotifiers[name] is IPropertyEnabled)
                                                    ((IPropertyEnabled)(changeNotifiers[name])).IsEnabled = ((PropBool)(d.Listenable)).Value;
                            }
                        }

                        g.IsCommonPropertyEqual = d.PropriedadeIgual();

                        if (d.IsCommonChange)
                            ApplyCommonEquality(d.ChaveBusca);
                    }
                    finally { isHistoryIdle = true; }
                }
            }
            // As in Undo, true only reports that a redo step was available.
            return true;
        }


        #endregion
    }

}
