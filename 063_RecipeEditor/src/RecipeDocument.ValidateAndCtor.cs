/*
 * Checks a recipe document's tag references, releases its owned objects, and sets its defaults.
 * Validate starts from the base result and checks the save and load trigger strings. It then
 * checks the tags of either the smart-config items or the recipe items, depending on _typeIndex.
 * Each failure adds a MessageData with an editor reference and clears the result, so all problems
 * are collected rather than stopping at the first. Dispose is guarded by _documentFlag, so only
 * the first call releases anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using WPFHelpers;
using ConfigSuite;
using ConfigSuite.Internationalization;
using RecipeEditor.Objects.Properties;
using WPFHelpers.Collections;
using Memento;
using System.Windows;
using Kernel.Engine;
using Kernel.Tag;
using Editors;
using Kernel.Helpers;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Kernel.Messages;
using Kernel;

namespace RecipeEditor
{
    /// <summary>
    /// This class represents a recipe configuration document, which inherits from the AbstractDocument and allows to save different recipe parameter sets.
    /// </summary>
    public partial class RecipeDocument : AbstractDocument, Kernel.Tag.IReferencedObject
    {
        #region Overrides
        /// <summary>
        /// Show validation errors
        /// </summary>
        /// <param name="errors"></param>
        /// <param name="detailedValition"></param>
        /// <returns></returns>
        public override bool Validate(ref List<MessageData> errors, bool detailedValition)
        {
            bool result = base.Validate(ref errors, detailedValition);

            string compiledGroupName = Paths.ReturnCompiledGroupName(this.FullName, this.Editor.DocDirectory);


            #region Tags
            if (!String.IsNullOrEmpty(this.TriggerSave))
            {
                // All '@' characters are removed and a single one is put in front, so "Tank.Level"
                // and "@@Tank.Level" both become "@Tank.Level" before enumeration.
                TagEnumerator tagEnumerator = new TagEnumerator("@" + this.TriggerSave.Replace("@", ""), null);

                while (tagEnumerator.MoveNext())
                {
                    // Null entries and entries whose error code is NoError are skipped; every
                    // other entry adds one message, so a trigger can produce several errors.
                    if (tagEnumerator.Current != null && tagEnumerator.Current.ErrorCode.Key != EnumTagStringErrors.NoError)
                    {
                        KeyValuePair<EnumTagStringErrors, String> errorString = tagEnumerator.Current.ErrorCode;
                        // The error key and text are joined as "Key - Value" and placed in the
                        // general validation template, with "Trigger Save" as both labels; the
                        // reference points the editor at the TriggerSave property.
                        errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error, String.Format("{0} - {1}", errorString.Key, errorString.Value), "Trigger Save", "Trigger Save"), this.FullNameDocument, this.GetEditorReference("TriggerSave")));
                        result = false;
                    }
                }
                // The enumerator is disposed only after the whole loop, once per trigger string.
                tagEnumerator.Dispose();
            }

            if (!String.IsNullOrEmpty(this.TriggerLoad))
            {
                // The load trigger is normalized with the same '@' rule as the save trigger.
                TagEnumerator tagEnumerator = new TagEnumerator("@" + this.TriggerLoad.Replace("@", ""), null);

                while (tagEnumerator.MoveNext())
                {
                    if (tagEnumerator.Current != null && tagEnumerator.Current.ErrorCode.Key != EnumTagStringErrors.NoError)
                    {
                        KeyValuePair<EnumTagStringErrors, String> errorString = tagEnumerator.Current.ErrorCode;
                        errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error, String.Format("{0} - {1}", errorString.Key, errorString.Value), "Trigger Load", "Trigger Load"), this.FullNameDocument, this.GetEditorReference("TriggerLoad")));
                        result = false;
                    }
                }
                tagEnumerator.Dispose();
            }

            // A _typeIndex of 1 checks smart-config item tags and 0 checks recipe item tag names;
            // any other value skips item tag checks.
            if (this._typeIndex == 1)
            {
                foreach (var item in this.SmartConfig.SmartItems)
                {
                    if (!String.IsNullOrEmpty(item.Tag))
                    {
                        GeneralTagEnumerator tagEnumerator = new GeneralTagEnumerator("@" + item.Tag.Replace("@", ""), null);

                        while (tagEnumerator.MoveNext())
                        {
                            // Here a tag counts as wrong when FindTag cannot resolve it, not by
                            // its error code; the reported text is the current entry's error code.
                            if (tagEnumerator.FindTag(tagEnumerator.Current) == null)
                            {
                                KeyValuePair<EnumTagStringErrors, String> errorString = tagEnumerator.Current.ErrorCode;
                                // The item number is one-based from IndexOf, so the third item is
                                // reported as "Item 3".
                                errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error, String.Format("{0} - {1}", errorString.Key, errorString.Value), String.Format("Item {0}", this.SmartConfig.SmartItems.IndexOf(item) + 1), "Tag"), this.FullNameDocument, item.GetEditorReference()));
                                result = false;
                            }
                        }
                        tagEnumerator.Dispose();
                    }
                }
            }

            if (this._typeIndex == 0)
            {
                foreach (var recipeItem in this._recipeItems)
                {
                    if (!String.IsNullOrEmpty(recipeItem.TagName))
                    {
                        GeneralTagEnumerator tagEnumerator = new GeneralTagEnumerator("@" + recipeItem.TagName.Replace("@", ""), null);

                        while (tagEnumerator.MoveNext())
                        {
                            if (tagEnumerator.FindTag(tagEnumerator.Current) == null)
                            {
                                // The editor reference gets the zero-based row of the item in
                                // RecipeItems, while the message text below shows the one-based
                                // number.
                                RecipeEditorReference refName = (RecipeEditorReference)GetEditorReference();
                                refName.Line = this.RecipeItems.IndexOf(recipeItem);

                                KeyValuePair<EnumTagStringErrors, String> errorString = tagEnumerator.Current.ErrorCode;
                                errors.Add(new MessageData(String.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", errorString.Key, errorString.Value), String.Format("Item {0}", this._recipeItems.IndexOf(recipeItem) + 1), "Tag Name"), this.FullNameDocument, refName));
                                result = false;
                            }
                        }
                        tagEnumerator.Dispose();
                    }
                }
            }
            #endregion

            // False if the base validation failed or any tag check failed; errors holds every
            // message added along the way.
            return result;
        }

        /// <summary>
        /// Dispose of the objects RecipeItem and than setting the RecipeItems List to null
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // _documentFlag is set only after base.Dispose runs, so a second call does nothing.
            if (this._documentFlag == false)
            {
                // Owned objects are released only when disposing is true; base.Dispose is called
                // either way.
                if (disposing)
                {
                    if (this._smartConfig != null)
                    {
                        this._smartConfig.Dispose();
                        this._smartConfig = null;
                    }

                    if (this._recipeItems != null)
                    {
                        for (int i = 0; i < this._recipeItems.Count; i++)
                        {
                            // Each item is disposed and its slot nulled before the list is cleared
                            // and dropped, so a later pass finds no list to walk.
                            this._recipeItems[i].Dispose();
                            this._recipeItems[i] = null;
                        }
                        this._recipeItems.Clear();
                        this._recipeItems = null;
                    }

                    if (this._recipeViewItems != null)
                    {
                        // The view items are released the same way as the recipe items.
                        for (int i = 0; i < this._recipeViewItems.Count; i++)
                        {
                            this._recipeViewItems[i].Dispose();
                            this._recipeViewItems[i] = null;
                        }
                        this._recipeViewItems.Clear();
                        this._recipeViewItems = null;
                    }

                    if (this._engineInfo != null)
                    {
                        this._engineInfo.Dispose();
                        this._engineInfo = null;
                    }

                    // The path, trigger strings and save result are cleared together with the
                    // owned objects.
                    this._recipePath = null;
                    this._triggerLoad = null;
                    this._triggerSave = null;
                    this._saveResult = null;
                }

                base.Dispose(disposing);
                this._documentFlag = true;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Standard constructor.
        /// </summary>
        public RecipeDocument()
        {
            // The strings start empty rather than null, so Validate's IsNullOrEmpty checks skip
            // both triggers on a new document. Paths default to relative, and a SmartConfig is
            // created up front so the smart-config branch always has an object.
            this._recipeItems = new List<RcpItem>();
            this._recipePath = "";
            this._triggerSave = "";
            this._triggerLoad = "";
            this._isRelativePath = true;
            this._smartConfig = new SmartConfig(true);
        }
        #endregion
    }
}
