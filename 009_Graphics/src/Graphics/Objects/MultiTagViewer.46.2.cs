#region Using Directives

using System;
using System.Collections.Generic;

using ConfigSuite.Internationalization;

using Graphics.Objects.Properties;

using Kernel.Messages;
using Kernel.Tag;

#endregion Using Directives

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Public Methods

#if false // repeat of MultitagViewer.47.cs
        public override Boolean HasError
        {
            get
            {
                // Only the base, the data source and the brush and style members count here;
                // index, row height and spacing are checked only in Validate.
                return base.HasError
                    || config.HasError
                    || background.HasError
                    || borderColorBrush.HasError
                    || headerBackgroundBrush.HasError
                    || headerForegroundBrush.HasError
                    || lineStyle.HasError
                    || selectedLineStyle.HasError
                    || alternatedLineStyle.HasError;
            }
        }

        public override Boolean Validate(ref List<MessageData> errors, String fileName = "", String filePath = "")
        {
            // Non-short-circuit & runs every validator, so one failing setting does not keep the
            // others from adding their messages to errors.
            return base.Validate(ref errors, fileName)

                & config.Validate("", ref errors, "DataSource", Name.Text, fileName)

                & selectedArrayIndex.Validate("", ref errors, "SelectedArrayIndex", Name.Text, fileName)
                & selectedGridIndex.Validate("", ref errors, "SelectedGridIndex", Name.Text, fileName)

                & rowHeight.Validate("", ref errors, "RowHeight", Name.Text, fileName)
                & spaceBetweenCells.Validate("", ref errors, "SpaceBetweenCells", Name.Text, fileName)

                & background.Validate("", ref errors, "Background", Name.Text, fileName)
                & borderColorBrush.Validate("", ref errors, "BorderColor", Name.Text, fileName)
                & headerBackgroundBrush.Validate("", ref errors, "HeaderBackground", Name.Text, fileName)
                & headerForegroundBrush.Validate("", ref errors, "HeaderForeground", Name.Text, fileName)
                & lineStyle.Validate("", ref errors, "LineStyle", Name.Text, fileName)
                & selectedLineStyle.Validate("", ref errors, "SelectedLineStyle", Name.Text, fileName)
                & alternatedLineStyle.Validate("", ref errors, "AlternatedLineStyle", Name.Text, fileName);
        }
#endif

        #endregion Public Methods

        #region Protected Methods

#if false // repeat of MultitagViewer.47.cs
        protected override String ValidateScreenTags(String screenTag)
        {
            if (!screenTag.TrimStart().StartsWith("#"))
                return String.Concat(screenTag, StringTable.tpErrorTagScrenTag);

            String tagValue = String.Empty;
            String tagName = screenTag;

            if (tagName.StartsWith("#"))
                tagName = tagName.Remove(0, 1);

            // The reference is cut to its root name: "#Motor.Speed" gives "Motor", "#Arr[2]" gives
            // "Arr", and "#A[1].B" gives "A[1]" then "A".
            if (tagName.Contains('.'))
                tagName = tagName[0..tagName.IndexOf('.')];
            if (tagName.Contains('['))
                tagName = tagName[0..tagName.IndexOf('[')];

            // A name not in the document's screen tags leaves tagValue empty, and the enumerator
            // still parses the expression.
            if (ParentDocument is not null && ParentDocument.ScreenTags.Dic.ContainsKey(tagName))
                tagValue = ParentDocument.ScreenTags.Dic[tagName];

            String expression = screenTag;
            // Trailing semicolons are stripped so "#Tag;;" is parsed as "#Tag".
            while (expression.EndsWith(";"))
                expression = expression.Remove(expression.Length - 1, 1);

            using ScreenTagEnumerator enumerator = new(expression, tagValue, false);
            if (!enumerator.MoveNext() || ParentDocument is null || !enumerator.Current.IsValid(ParentDocument.ScreenTags.Dic))
                return String.Concat(screenTag, StringTable.tpErrorTagScrenTag);

            KeyValuePair<EnumTagStringErrors, String> error = enumerator.Current.ErrorCode;
            if (error.Key == EnumTagStringErrors.None)
                return String.Empty;

            // Only a missing screen tag is reported, as "name - code"; any other error code yields
            // no message.
            if (error.Key == EnumTagStringErrors.ScreenTagNotFound && !ParentDocument.ScreenTags.Dic.ContainsKey(error.Value))
                return String.Format("{0} - {1}", error.Value, error.Key);

            return String.Empty;
        }
#endif

        #endregion Protected Methods

        #region Private Methods

        private void SetPendingRefresh()
        {
            countApplied = true;
        }

        private void RefreshFromDataSource()
        {
            // The flag is cleared before scheduling, so each pending request triggers at most one
            // refresh, even if scheduling throws.
            if (!countApplied)
                return;
            countApplied = false;
            try { ScheduleRefresh(config.DataSource); }
            catch { }
        }

        #endregion Private Methods
    }
}
