/*
 * Resets an alarm object to its configured starting state and reads alarm date bounds from tags.
 * The reset first restarts periodic receiving and blinking according to the alarm type. It then
 * reconciles tag subscriptions with freshly built alarm items, restores the initial filter,
 * selected-row expression and date settings, and finally clears the list and closes the client.
 * ReloadPending is raised for the whole reset. LoadTagDates writes either the start or the end
 * date, taken from a DateTime tag or a parsable String tag.
 */
using ConfigSuite;
using Graphics.Objects.Properties;
using Kernel.Logic;
using Kernel.Tag;
using Newtonsoft.Json;
using ServiceCommonTypes;
using SYROZA.SymbolFactory.API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using WPFHelpers.Collections;

namespace Graphics.Objects
{
	/// <summary>
	/// Class GAlarm.
	/// Implements the <see cref="Graphics.AbstractGObjectWithoutAction" />
	/// </summary>
	/// <seealso cref="Graphics.AbstractGObjectWithoutAction" />
    public partial class GAlarm: AbstractGObjectWithoutAction, ICloneable, IEventHandler
	{
        #region Private Methods

        /// <summary>
        /// Loads the start or the end date of the alarm dates from a tag.
        /// </summary>
        /// <param name="isStartDate">if set to <c>true</c> the start date is set, otherwise the end date.</param>
        /// <param name="tagName">Name of the tag.</param>
        /// <returns><c>true</c> if the date was set, <c>false</c> otherwise.</returns>
        private bool LoadTagDates(bool isStartDate, string tagName)
        {
            ITagProperty tagValue;
            string tagType;
            DateTime dateFound;

            // The "@" characters are stripped only when building the key for the value lookup;
            // GetTagType below receives the name as given.
            tagValue = ViewerTagManager.GetTagProperty(ServiceCommonTypes.Tags.TagKey.FormatTagName(tagName.Replace("@", "")), 0, true);

            if (tagValue == null)
                return false;

            tagType = ViewerTagManager.GetTagType(tagName);

            // Only DateTime and String tags are handled; any other type leaves both dates
            // unchanged and returns false.
            if (tagType == "DateTime")
            {
                if (isStartDate)
                    alarmConfiguration.AlarmDates.StartDate = tagValue.ValueDateTime;
                else
                    alarmConfiguration.AlarmDates.EndDate = tagValue.ValueDateTime;

                return true;
            }

            if (tagType == "String")
            {
				// An unparsable string falls back to the current time instead of failing, so a
				// String tag with a value always returns true.
				if (!DateTime.TryParse(tagValue.ValueString, out dateFound))
					dateFound = DateTime.Now;

                if (isStartDate)
                    alarmConfiguration.AlarmDates.StartDate = dateFound;
                else
                    alarmConfiguration.AlarmDates.EndDate = dateFound;

                return true;
            }

            return false;
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Sets the object init values.
        /// </summary>
        public override void SetObjectInitValues()
		{
			IList<GAlarmItem> alarmItems, itemsToRemove, itemsToAdd;
            AlarmTypes type;

            // ReloadPending stays true from here until the last line, covering the restarts, tag
            // changes and client close.
            ReloadPending = true;

            base.SetObjectInitValues();

            // The alarm type is the combo box index cast to the enum, so the combo order must
            // match the AlarmTypes order.
            type = (AlarmTypes)alarmConfiguration.AlarmType.SelectedIndex;

            // EventAndHistory needs both receiving and blinking, Event only receiving, History
            // only blinking; any other type starts neither.
            switch (type)
            {
				case AlarmTypes.EventAndHistory:
					StartPeriodicReceive(false);
                    RestartBlink(false);
                    break;
				case AlarmTypes.Event:
					StartPeriodicReceive(false);
                    break;
				case AlarmTypes.History:
                    RestartBlink(false);
                    break;
            }

            alarmItems = BuildAlarmItems(true);

            if (itemComparer == null)
                itemComparer = new GAlarmItemComparer();

            // Tags are matched by TagName alone. For example, configured {A, B} and built {B, C}
            // removes A here, adds C below and leaves B subscribed.
            itemsToRemove = alarmConfiguration.TagConfig.Items.ExceptBy(alarmItems.Select(item => item.TagName), item => item.TagName).ToList();

            foreach (var item in itemsToRemove)            
                RemoveTag(item.TagName);            

            itemsToAdd = alarmItems.ExceptBy(alarmConfiguration.TagConfig.Items.Select(item => item.TagName), item => item.TagName).ToList();

            foreach (var item in itemsToAdd)
                AddTag(item.TagName, false);

            // A filter applied by script is replaced once by the initial events filter, and the
            // flag is cleared so this only happens after a script change.
            if (hasScriptFilter)
            {
				Filter(AlarmConfiguration.EventsFilter.InitialEventsFilter, false);
                hasScriptFilter = false;
            }

            // The selected grid index is reset to its initial value only when no tag expression
            // drives it.
            if (selectedGridIndexExpr != null && (selectedGridIndexExpr.LogicalExpr == null || !selectedGridIndexExpr.LogicalExpr.HasTagExpression))
                selectedGridIndexExpr.Expression = selectedGridIndexExpr.InitialValue;

            // The working dates are restored field by field from the initial dates, including the
            // tag names and combo indexes for the start and end bounds.
            alarmConfiguration.AlarmDates.IsAbsolut = alarmConfiguration.InitialDates.IsAbsolut;
            alarmConfiguration.AlarmDates.DateRelative = alarmConfiguration.InitialDates.DateRelative;
            alarmConfiguration.AlarmDates.StartDate = alarmConfiguration.InitialDates.StartDate.Value;
            alarmConfiguration.AlarmDates.EndDate = alarmConfiguration.InitialDates.EndDate.Value;
            alarmConfiguration.AlarmDates.IsForward = alarmConfiguration.InitialDates.IsForward;
			alarmConfiguration.AlarmDates.IsBackward = alarmConfiguration.InitialDates.IsBackward;
            alarmConfiguration.AlarmDates.TagNameStartDate = alarmConfiguration.InitialDates.TagNameStartDate;
			alarmConfiguration.AlarmDates.TagNameEndDate = alarmConfiguration.InitialDates.TagNameEndDate;
            alarmConfiguration.AlarmDates.IndexCBStart = alarmConfiguration.InitialDates.IndexCBStart;
			alarmConfiguration.AlarmDates.IndexCBEnd = alarmConfiguration.InitialDates.IndexCBEnd;

            // The list is cleared and the client closed only after all settings are restored.
            ClearAlarmList();
            CloseAlarmClient();

            ReloadPending = false;
		}

        #endregion
    }
}
