/*
 * Records snapshots of a tag's current values as memento objects and hands each one to
 * PushTagMemento; it also re-runs name validation across the tag list. Grid-bound methods take a
 * DataWrapper whose Index and Data give the row and the TagWrapper, while the description, comm
 * and alarm methods take a kernel tag plus an explicit index. For each alarm kind, a disabled
 * alarm yields a memento holding false, an empty message and zero values, and an enabled one
 * copies the alarm's current settings. All kernel-tag methods key the memento by the second
 * '/'-separated segment of the tag name.
 */
namespace TagsEditor
{
    public partial class TView
    {
        //*****************************************************************************************
        public void CheckTagErrorsName(string oldName)
        {
            // Walks TagList.Items by index and reads each entry in place.
            for (int i = 0; i < TagList.Items.Count; i++)
            {
                // A null slot would make the .Data access below throw NullReferenceException, so
                // such slots are skipped.
                if (TagList.Items[i] == null)
                    continue;
                // Each item must be a DataWrapper of TagWrapper; any other item type makes this
                // cast throw InvalidCastException.
                TagsEditor.Controls.TagsList.TagWrapper oTag = ((WPFHelpers.DataVirtualization.DataWrapper<TagsEditor.Controls.TagsList.TagWrapper>)TagList.Items[i]).Data;
                // A tag is rechecked when it already has errors or when its name equals oldName.
                // For example, with oldName "A": "A" without errors is checked, "B" with errors is
                // checked, and "C" without errors is skipped.
                if (!oTag.HasErrors)
                {
                    if (oTag.Name != oldName)
                    {
                        continue;
                    }
                }
                // Every tag that reaches this line is checked against oldName, including error
                // tags whose own name differs from it.
                oTag.CheckInvalidTagName(oldName);
            }
        }


        //*****************************************************************************************
        public void PushTagNameMemento(WPFHelpers.DataVirtualization.DataWrapper<TagsEditor.Controls.TagsList.TagWrapper> oDataWrapper)
        {
            // A null wrapper pushes nothing.
            if (oDataWrapper == null)
            {
                return;
            }

            int iIndex = oDataWrapper.Index;
            TagsEditor.Controls.TagsList.TagWrapper oTag = oDataWrapper.Data;
            // A wrapper whose Data is null also pushes nothing, so the caller gets no signal that
            // no snapshot was taken.
            if (oTag != null)
            {
                // Stores the name together with the dimension and all three sizes; oTag.Name is
                // passed both as the second argument and as the last one.
                TagNameMementos.TagNameMemento oMemento = new TagNameMementos.TagNameMemento(iIndex, oTag.Name, oTag.Dimension, oTag.Size1, oTag.Size2, oTag.Size3, oTag.Name);

                PushTagMemento(oMemento);
            }
        }

        //*****************************************************************************************
        public void PushTagDimensionMemento(WPFHelpers.DataVirtualization.DataWrapper<TagsEditor.Controls.TagsList.TagWrapper> oDataWrapper)
        {
            // Unlike the name variant, nothing is checked for null here. The wrapper and its Data
            // must both be non-null, or the property reads throw NullReferenceException.
            int iIndex = oDataWrapper.Index;
            TagsEditor.Controls.TagsList.TagWrapper oTag = oDataWrapper.Data;
            // Besides the dimension, the three sizes and the name, this also captures the Dynamic
            // flag.
            TagDimensionMementos.DimensionTagMemento oMemento = new TagDimensionMementos.DimensionTagMemento(iIndex, oTag.Dimension, oTag.Size1, oTag.Size2, oTag.Size3, oTag.Name, oTag.Dynamic);

            PushTagMemento(oMemento);
        }

        //*****************************************************************************************
        public void PushTagTypeMemento(WPFHelpers.DataVirtualization.DataWrapper<TagsEditor.Controls.TagsList.TagWrapper> oDataWrapper)
        {
            // Same precondition as the dimension variant: a non-null wrapper with non-null Data.
            int iIndex = oDataWrapper.Index;
            TagsEditor.Controls.TagsList.TagWrapper oTag = oDataWrapper.Data;
            // Snapshots the type together with the dimension and sizes, keyed by the same index
            // and name.
            TagTypeMementos.TagTypeMemento oMemento = new TagTypeMementos.TagTypeMemento(iIndex, oTag.Type, oTag.Dimension, oTag.Size1, oTag.Size2, oTag.Size3, oTag.Name);

            PushTagMemento(oMemento);
        }

        //*****************************************************************************************
        public void PushTagSize1Memento(WPFHelpers.DataVirtualization.DataWrapper<TagsEditor.Controls.TagsList.TagWrapper> oDataWrapper)
        {
            // Only the wrapper is null-checked; a null Data still throws when Size1 is read.
            if (oDataWrapper != null)
            {
                int iIndex = oDataWrapper.Index;
                TagsEditor.Controls.TagsList.TagWrapper oTag = oDataWrapper.Data;
                // Only Size1 and the name are kept, unlike the dimension memento, which carries
                // all sizes.
                TagSize1Mementos.TagSize1Memento oMemento = new TagSize1Mementos.TagSize1Memento(iIndex, oTag.Size1, oTag.Name);

                PushTagMemento(oMemento);
            }
        }

        //*****************************************************************************************
        public void PushTagSize2Memento(WPFHelpers.DataVirtualization.DataWrapper<TagsEditor.Controls.TagsList.TagWrapper> oDataWrapper)
        {
            if (oDataWrapper != null)
            {
                int iIndex = oDataWrapper.Index;
                TagsEditor.Controls.TagsList.TagWrapper oTag = oDataWrapper.Data;
                // Same shape as the Size1 variant, but it captures Size2.
                TagSize2Mementos.TagSize2Memento oMemento = new TagSize2Mementos.TagSize2Memento(iIndex, oTag.Size2, oTag.Name);

                PushTagMemento(oMemento);
            }
        }

        //*****************************************************************************************
        public void PushTagSize3Memento(WPFHelpers.DataVirtualization.DataWrapper<TagsEditor.Controls.TagsList.TagWrapper> oDataWrapper)
        {
            if (oDataWrapper != null)
            {
                int iIndex = oDataWrapper.Index;
                TagsEditor.Controls.TagsList.TagWrapper oTag = oDataWrapper.Data;
                // Same shape again, but it captures Size3.
                TagSize3Mementos.TagSize3Memento oMemento = new TagSize3Mementos.TagSize3Memento(iIndex, oTag.Size3, oTag.Name);

                PushTagMemento(oMemento);
            }
        }

        //*****************************************************************************************
        public void PushTagDescriptionMemento(Kernel.Tag.ITag oTag, int iIndex)
        {
            // The stored name is Split('/')[1]. "Folder/Pump1/x" splits into
            // ["Folder","Pump1","x"] and yields "Pump1". A name without '/' splits into one
            // element, so index 1 throws IndexOutOfRangeException.
            TagDescriptionMementos.TagDescriptionMemento oMemento = new TagDescriptionMementos.TagDescriptionMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.Description.ValueString);
            PushTagMemento(oMemento);
        }

        //*****************************************************************************************
        public void PushTagCommMemento(Kernel.Tag.ITag oTag, int iIndex)
        {
            // Uses the same name segment rule as the description memento, paired with the comm
            // string value.
            CommMementos.TagUriMemento oMemento = new CommMementos.TagUriMemento(iIndex, oTag.Name.ValueString.Split('/')[1], oTag.Comm.ValueString);
            PushTagMemento(oMemento);
        }

        //*****************************************************************************************
        public void PushTagDeviationMemento(Kernel.Tag.ITagNumeric oTag, int iIndex, int tagAlarmIndex = -1)
        {
            // When deviation is not enabled on the tag, the memento records enabled=false, an
            // empty message and zero priority, time and variance; the return keeps the enabled
            // branch from running.
            if (!oTag.IsDeviationAlarmEnabled)
            {
                global::App.Alarms.Deviation.TagDeviationAlarmMemento oMementoFalse
                    = new global::App.Alarms.Deviation.TagDeviationAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0, 0, 0);
                PushTagMemento(oMementoFalse);
                return;
            }
            // The enabled flag is read from DeviationAlarm.IsEnabled rather than fixed to true.
            // TimeToLevelUp and Variance are stored as ints. tagAlarmIndex is forwarded unchanged
            // and defaults to -1.
            global::App.Alarms.Deviation.TagDeviationAlarmMemento oMementoTrue
                = new global::App.Alarms.Deviation.TagDeviationAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTag.DeviationAlarm.IsEnabled.ValueBool, oTag.DeviationAlarm.Message.ValueString, oTag.DeviationAlarm.Priority.ValueInt, oTag.DeviationAlarm.TimeToLevelUp.ValueInt, oTag.DeviationAlarm.Variance.ValueInt);
            PushTagMemento(oMementoTrue);
        }

        //*****************************************************************************************
        public void PushTagFreezeMemento(Kernel.Tag.ITagNumeric oTag, int iIndex, int tagAlarmIndex = -1)
        {
            // A disabled freeze alarm gets the same false/empty/zero memento pattern as the
            // deviation alarm.
            if (!oTag.IsFreezeAlarmEnabled)
            {
                global::App.Alarms.Freeze.TagFreezeAlarmMemento oMementoFalse
                    = new global::App.Alarms.Freeze.TagFreezeAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0, 0, 0);
                PushTagMemento(oMementoFalse);
                return;
            }

            // Freeze settings copy the message, priority, Time and DeadBand, each as ValueInt
            // except the message.
            global::App.Alarms.Freeze.TagFreezeAlarmMemento oMementoTrue
                = new global::App.Alarms.Freeze.TagFreezeAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTag.FreezeAlarm.IsEnabled.ValueBool, oTag.FreezeAlarm.Message.ValueString, oTag.FreezeAlarm.Priority.ValueInt, oTag.FreezeAlarm.Time.ValueInt, oTag.FreezeAlarm.DeadBand.ValueInt);
            PushTagMemento(oMementoTrue);
        }

        //*****************************************************************************************
        public void PushTagWatchDogMemento(Kernel.Tag.ITagNumeric oTag, int iIndex, int tagAlarmIndex = -1)
        {
            // A disabled watchdog alarm also gets a false/empty/zero memento, but with one fewer
            // numeric field than the deviation and freeze alarms.
            if (!oTag.IsWatchDogAlarmEnabled)
            {
                global::App.Alarms.WatchDog.WatchDogAlarmMemento oMementoFalse
                    = new global::App.Alarms.WatchDog.WatchDogAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0, 0);
                PushTagMemento(oMementoFalse);
                return;
            }
            // Copies the enabled flag, message, priority and Time; there is no deadband or
            // variance here.
            global::App.Alarms.WatchDog.WatchDogAlarmMemento oMementoTrue
                = new global::App.Alarms.WatchDog.WatchDogAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTag.WatchDogAlarm.IsEnabled.ValueBool, oTag.WatchDogAlarm.Message.ValueString, oTag.WatchDogAlarm.Priority.ValueInt, oTag.WatchDogAlarm.Time.ValueInt);
            PushTagMemento(oMementoTrue);
        }

        //*****************************************************************************************
        public void PushTagHiMemento(Kernel.Tag.ITagNumeric oTag, int iIndex, int tagAlarmIndex = -1)
        {
            // Limit mementos carry the limit as a string, so the disabled case passes "0" rather
            // than the number 0.
            if (!oTag.IsLimitAlarmHiEnabled)
            {
                global::App.Alarms.LimitHi.LimitHiAlarmMemento oMementoFalse = new global::App.Alarms.LimitHi.LimitHiAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0, "0");
                PushTagMemento(oMementoFalse);
                return;
            }
            // The limit is taken as Limit.ValueString, which keeps its text form instead of
            // converting it to a number.
            global::App.Alarms.LimitHi.LimitHiAlarmMemento oMementoTrue = new global::App.Alarms.LimitHi.LimitHiAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split( '/' )[1], oTag.LimitAlarmHi.IsEnabled.ValueBool, oTag.LimitAlarmHi.Message.ValueString, oTag.LimitAlarmHi.Priority.ValueInt, oTag.LimitAlarmHi.Limit.ValueString);
            PushTagMemento(oMementoTrue);
        }

        //*****************************************************************************************
        public void PushTagHiHiMemento(Kernel.Tag.ITagNumeric oTag, int iIndex, int tagAlarmIndex = -1)
        {
            // The HiHi limit follows the same disabled rule as Hi: false, empty message, priority
            // 0 and limit "0".
            if (!oTag.IsLimitAlarmHiHiEnabled)
            {
                global::App.Alarms.LimitHiHi.LimitHiHiAlarmMemento oMementoFalse = new global::App.Alarms.LimitHiHi.LimitHiHiAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0, "0");
                PushTagMemento(oMementoFalse);
                return;
            }
            // Copies LimitAlarmHiHi's enabled flag, message, priority and string limit.
            global::App.Alarms.LimitHiHi.LimitHiHiAlarmMemento oMementoTrue = new global::App.Alarms.LimitHiHi.LimitHiHiAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTag.LimitAlarmHiHi.IsEnabled.ValueBool, oTag.LimitAlarmHiHi.Message.ValueString, oTag.LimitAlarmHiHi.Priority.ValueInt, oTag.LimitAlarmHiHi.Limit.ValueString        );
            PushTagMemento(oMementoTrue);
        }

        //*****************************************************************************************
        public void PushTagLoMemento(Kernel.Tag.ITagNumeric oTag, int iIndex, int tagAlarmIndex = -1)
        {
            // The Lo limit uses the same disabled pattern, with the string "0" as the limit.
            if (!oTag.IsLimitAlarmLoEnabled)
            {
                global::App.Alarms.LimitLo.LimitLoAlarmMemento oMementoFalse = new global::App.Alarms.LimitLo.LimitLoAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0, "0");
                PushTagMemento(oMementoFalse);
                return;
            }
            // Reads from LimitAlarmLo; the field order matches the Hi variant.
            global::App.Alarms.LimitLo.LimitLoAlarmMemento oMementoTrue = new global::App.Alarms.LimitLo.LimitLoAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTag.LimitAlarmLo.IsEnabled.ValueBool, oTag.LimitAlarmLo.Message.ValueString, oTag.LimitAlarmLo.Priority.ValueInt, oTag.LimitAlarmLo.Limit.ValueString);
            PushTagMemento(oMementoTrue);
        }

        //*****************************************************************************************
        public void PushTagLoLoMemento(Kernel.Tag.ITagNumeric oTag, int iIndex, int tagAlarmIndex = -1)
        {
            // The LoLo limit uses the same disabled pattern as the other limit alarms.
            if (!oTag.IsLimitAlarmLoLoEnabled)
            {
                global::App.Alarms.LimitLoLo.LimitLoLoAlarmMemento oMementoFalse = new global::App.Alarms.LimitLoLo.LimitLoLoAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0, "0");
                PushTagMemento(oMementoFalse);
                return;
            }
            // Copies LimitAlarmLoLo's enabled flag, message, priority and string limit.
            global::App.Alarms.LimitLoLo.LimitLoLoAlarmMemento oMementoTrue = new global::App.Alarms.LimitLoLo.LimitLoLoAlarmMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTag.LimitAlarmLoLo.IsEnabled.ValueBool, oTag.LimitAlarmLoLo.Message.ValueString, oTag.LimitAlarmLoLo.Priority.ValueInt, oTag.LimitAlarmLoLo.Limit.ValueString);
            PushTagMemento(oMementoTrue);
        }

        //*****************************************************************************************
        public void PushTagAlarmFalseMemento(Kernel.Tag.ITagBool oTag, int iIndex, int tagAlarmIndex = -1)
        {
            // Boolean tags have no numeric alarm settings, so the disabled memento holds only
            // false, an empty message and priority 0.
            if (!oTag.IsBooleanAlarmFalseEnabled)
            {
                global::App.Alarms.AlarmFalse.TagAlarmFalseMemento oMementoFalse = new global::App.Alarms.AlarmFalse.TagAlarmFalseMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0);
                PushTagMemento(oMementoFalse);
                return;
            }
            // Copies the enabled flag, message and priority from BooleanAlarmFalse.
            global::App.Alarms.AlarmFalse.TagAlarmFalseMemento oMementoTrue = new global::App.Alarms.AlarmFalse.TagAlarmFalseMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTag.BooleanAlarmFalse.IsEnabled.ValueBool, oTag.BooleanAlarmFalse.Message.ValueString, oTag.BooleanAlarmFalse.Priority.ValueInt);
            PushTagMemento(oMementoTrue);
        }

        //*****************************************************************************************
        public void PushTagAlarmTrueMemento(Kernel.Tag.ITagBool oTag, int iIndex, int tagAlarmIndex = -1)
        {
            // The disabled check uses IsBooleanAlarmTrueEnabled and pushes the same three-value
            // empty memento.
            if (!oTag.IsBooleanAlarmTrueEnabled)
            {
                global::App.Alarms.AlarmTrue.TagAlarmTrueMemento oMementoFalse = new global::App.Alarms.AlarmTrue.TagAlarmTrueMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], false, "", 0);
               PushTagMemento(oMementoFalse);
                return;
            }
            // The enabled branch reads its values from the tag's BooleanAlarm object, with the
            // same three fields as the AlarmFalse memento.
            global::App.Alarms.AlarmTrue.TagAlarmTrueMemento oMementoTrue = new global::App.Alarms.AlarmTrue.TagAlarmTrueMemento(iIndex, tagAlarmIndex, oTag.Name.ValueString.Split('/')[1], oTag.BooleanAlarm.IsEnabled.ValueBool, oTag.BooleanAlarm.Message.ValueString, oTag.BooleanAlarm.Priority.ValueInt);

            PushTagMemento(oMementoTrue);
        }

       
    }
}
