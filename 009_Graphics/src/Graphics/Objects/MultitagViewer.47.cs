/*
 * Part of MultiTagViewer that checks its properties and screen tags and reloads its rows only when
 * asked. HasError and Validate combine the state of the base object, the data source config and
 * every style and colour property. ValidateScreenTags checks a '#' tag string against the parent
 * document's screen tag dictionary. MarkPending and RefreshDataSource share the isUpdating flag,
 * so rows are reloaded from config.DataSource only once after each MarkPending call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Graphics.Objects.Properties;

using ConfigSuite.AttributeHelper;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        #region Public Override Properties

        public override bool HasError
        {
            get
            {
                // True as soon as the base object or any one of the listed property objects
                // reports an error.
                return base.HasError || config.HasError || headerBackground.HasError || headerForeground.HasError || lineStyle.HasError
                    || selectedLineStyle.HasError || alternatedLineStyle.HasError
                    || background.HasError || borderColor.HasError;
            }
        }

        #region Public Override Methods
        public override bool Validate(ref List<Kernel.Messages.MessageData> errors, string fileName = "", string filePath = "")
        {
            // Uses the non-short-circuit '&' so every property's Validate still runs and adds its
            // messages to errors, even after an earlier one has returned false.
            return base.Validate(ref errors, fileName, "") &
                config.Validate("", ref errors, "DataSource", Name.Text, fileName, "") &
                selectedArrayIndex.Validate("", ref errors, "SelectedArrayIndex", Name.Text, fileName, "") &
                selectedGridIndex.Validate("", ref errors, "SelectedGridIndex", Name.Text, fileName, "") &
                rowHeight.Validate("", ref errors, "RowHeight", Name.Text, fileName, "") &
                spaceBetweenCells.Validate("", ref errors, "SpaceBetweenCells", Name.Text, fileName, "") &
                background.Validate("", ref errors, "Background", Name.Text, fileName, "") &
                borderColor.Validate("", ref errors, "BorderColor", Name.Text, fileName, "") &
                headerBackground.Validate("", ref errors, "HeaderBackground", Name.Text, fileName, "") &
                headerForeground.Validate("", ref errors, "HeaderForeground", Name.Text, fileName, "") &
                lineStyle.Validate("", ref errors, "LineStyle", Name.Text, fileName, "") &
                selectedLineStyle.Validate("", ref errors, "SelectedLineStyle", Name.Text, fileName, "") &
                alternatedLineStyle.Validate("", ref errors, "AlternatedLineStyle", Name.Text, fileName, "");
        }

        /// <summary>
        /// Returns null for strings that do not start with '#', an empty string when the tag is
        /// accepted, and an error text otherwise.
        /// </summary>
        protected override string ValidateScreenTags(string screenTag)
        {
            if (!screenTag.TrimStart().StartsWith('#'))
                return null;

            String TagToReplace = "";

            string TagLocal = "";
            if (screenTag.StartsWith('#'))
                TagLocal = screenTag.Remove(0, 1);
            else
                TagLocal = screenTag;

            // Keeps only the root tag name. For example, "#Motor[2].Speed" loses ".Speed" here,
            // then "[2]" on the next check, which leaves "Motor" for the dictionary lookup.
            if (TagLocal.Contains('.'))
                TagLocal = TagLocal.Substring(0, TagLocal.IndexOf('.'));
            if (TagLocal.Contains('['))
                TagLocal = TagLocal.Substring(0, TagLocal.IndexOf('['));

            // Sostituisco eventuali tag temporanei
            if (ParentDocument != null)
                if (ParentDocument.ScreenTags.Dic.ContainsKey(TagLocal))
                    TagToReplace = ParentDocument.ScreenTags.Dic[TagLocal];

            string tagString = screenTag;
            // Rimuovo il ";" finale
            if (tagString.EndsWith(";")) tagString = tagString.Remove(tagString.Length - 1, 1);

            // Only the first tag the enumerator yields is checked. TagToReplace stays empty when
            // the root name has no entry in the dictionary.
            Kernel.Tag.ScreenTagEnumerator e = new Kernel.Tag.ScreenTagEnumerator(tagString, TagToReplace, false);
            try
            {
                if (e.MoveNext())
                {
                    // A missing parent document gives the same error text as an invalid tag.
                    if (ParentDocument == null || !e.Current.IsValid(ParentDocument.ScreenTags.Dic))
                        return screenTag + ConfigSuite.Internationalization.StringTable.tpErrorTagScrenTag;

                    KeyValuePair<Kernel.Tag.EnumTagStringErrors, string> errorCode = e.Current.ErrorCode;
                    if (errorCode.Key == Kernel.Tag.EnumTagStringErrors.NoError)
                        return "";

                    // An InvalidTag error counts only when its named tag is not in the dictionary.
                    // Every other error code is accepted as an empty result.
                    if (errorCode.Key == Kernel.Tag.EnumTagStringErrors.InvalidTag
                        && !ParentDocument.ScreenTags.Dic.ContainsKey(errorCode.Value))
                        return string.Format("{0} - {1}", errorCode.Value, errorCode.Key);

                    return "";
                }
            }
            finally
            {
                e.Dispose();
            }

            // Reached when the enumerator yields no tag at all.
            return screenTag + ConfigSuite.Internationalization.StringTable.tpErrorTagScrenTag;
        }

        #endregion Public Override Methods
        #endregion Public Override Properties

        #region Aggiornamento dati

        /// <summary>
        /// Segnala che i dati vanno ricaricati
        /// </summary>
        private void MarkPending()
        {
            isUpdating = true;
        }

        /// <summary>
        /// Ricarica le righe dalla sorgente dati se richiesto
        /// </summary>
        private void RefreshDataSource()
        {
            if (!isUpdating) return;

            // The flag is cleared before reloading, so a reload that throws is not tried again
            // until MarkPending is called.
            isUpdating = false;
            try
            {
                ReloadRows(config.DataSource);
            }
            catch
            {
            }
        }

        #endregion Aggiornamento dati
    }
}
