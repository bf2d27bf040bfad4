/*
 * Applies a new value to a tag under the instance lock. A value of the same runtime type as the
 * stored one takes a fast path that only range-checks or asks callbacks. Any other value is first
 * converted to the tag's declared type, then vetoed by callback, compared and range-checked. An
 * accepted change is stored in _previousValue and published in a fixed order: events, change
 * notification, save, client notification and optionally the redundant peer. A value out of the
 * range given by the sibling tags under keys 9 and 10 is not stored; the sibling status tag under
 * key 4 gets 65 or 66 instead.
 */
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Security;
using ServiceCommonTypes.Tags;
using System;


namespace Kernel.Tag
{
    public partial class TagProperty : ITagProperty, IComparable, IDisposable, ICloneable
    {

        /// <summary>
        /// eraseClientId clears _clientId on an accepted change, and sendToRedundant controls the
        /// final SendToRedundant call. Rejected, unchanged or unconvertible values return without
        /// storing or publishing anything.
        /// </summary>
        protected void SetValue(object value, bool eraseClientId = true, bool sendToRedundant = true)
        {
            // Under read-only permission every write is dropped silently, before the lock is
            // taken.
            if (PermissionHandler.IsReadOnly())
                return;

            // Checking, converting, storing and publishing all run inside one lock on the
            // instance, so concurrent SetValue calls on the same tag are serialized. Callbacks and
            // notifications also run while that lock is held.
            lock (this)
            {
                // Fast path: the incoming value already has the stored value's runtime type, so no
                // conversion is done. On the first set _previousValue is null, so that value
                // always goes through the conversion path below.
                if (_previousValue != null && value != null && _previousValue.GetType() == value.GetType())
                {
                    try
                    {
                        // While the viewer manager runs, only the range check is applied.
                        // Otherwise only the callbacks are consulted, so the two modes never
                        // combine these checks on this path.
                        if (ViewerTagManager.IsRunning)
                        {
                            if (_tagKey is TagKey)
                            {
                                // Writes to key 114 are ignored entirely while the viewer is
                                // running.
                                if (_thisTagKey == 114)
                                    return;

                                // The range check applies only to key 0 of numeric tags. It needs
                                // all three siblings, the status tag (key 4) and the keys 9 and 10
                                // read as tagMinimum and tagMaximum, and it is skipped when any of
                                // them is missing.
                                if (_thisTagKey == 0 && (_type == EnumTagType.Integer || _type == EnumTagType.Float))
                                {
                                    string name = ((TagKey)_tagKey).Name;
                                    ITagProperty statusTag = ViewerTagManager.GetTagProperty(new TagKey(name, 4), false);
                                    if (statusTag != null)
                                    {
                                        ITagProperty tagMinimum = ViewerTagManager.GetTagProperty(new TagKey(name, 9), false);
                                        if (tagMinimum != null)
                                        {
                                            ITagProperty tagMaximum = ViewerTagManager.GetTagProperty(new TagKey(name, 10), false);
                                            if (tagMaximum != null)
                                            {
                                                if (Type == EnumTagType.Integer)
                                                {
                                                    // Example: tagMinimum 0, tagMaximum 100. A value of
                                                    // -5 sets the status tag to 65 and 150 sets it to
                                                    // 66, and neither is stored. A value of 50 passes.
                                                    // When the value is below minimum and Index is 9, it
                                                    // falls through without the maximum test being
                                                    // reached.
                                                    if ((int)value < tagMinimum.ValueInt)
                                                    {
                                                        if (Index != 9)
                                                        {
                                                            statusTag.Value = 65;
                                                            return;
                                                        }
                                                    }
                                                    else if ((int)value > tagMaximum.ValueInt && Index != 10)
                                                    {
                                                        statusTag.Value = 66;
                                                        return;
                                                    }
                                                }
                                                else
                                                {
                                                    // Same check as the integer branch, using the double
                                                    // values of the value and the limits.
                                                    if ((double)value < tagMinimum.ValueReal)
                                                    {
                                                        if (Index != 9)
                                                        {
                                                            statusTag.Value = 65;
                                                            return;
                                                        }
                                                    }
                                                    else if ((double)value > tagMaximum.ValueReal && Index != 10)
                                                    {
                                                        statusTag.Value = 66;
                                                        return;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without a CanSetValueCallBack the set counts as allowed. When that
                            // callback returns false, only the ValueSetCallBack veto is skipped
                            // and the assignment still continues.
                            bool isSetAllowed = true;

                            if (CanSetValueCallBack != null)
                                isSetAllowed = CanSetValueCallBack.Invoke();

                            if (isSetAllowed && ValueSetCallBack != null)
                            {
                                // A false return from ValueSetCallBack vetoes the write before
                                // anything is stored.
                                if (!ValueSetCallBack(this, _thisTagKey, value))
                                {
                                    return;
                                }
                            }
                        }

                        // An equal value marks the tag as unchanged and publishes nothing.
                        if (_previousValue.Equals(value))
                        {
                            _valueChanged = false;
                            return;
                        }

                        _previousValue = value;

                        if (eraseClientId)
                            this._clientId = null;

                        // For key 121 while the viewer runs, SendEvents is skipped when ValueInt
                        // reads 0. The change notification, save and client notification still
                        // happen.
                        bool sendEvents = true;
                        if (ViewerTagManager.IsRunning && _thisTagKey == 121 && ValueInt == 0)
                            sendEvents = false;

                        if (sendEvents)
                            SendEvents();

                        this.RaiseValueChanged();
                        SaveManager(ConfigSuite.RuntimeConfiguration.Program.IsRuntime);
                        this.NotifyClients();

                        if (sendToRedundant)
                            this.SendToRedundant();
                    }
                    catch
                    {
                    }
                    // The fast path always ends here. Any exception thrown inside it is caught by
                    // the empty catch, so such values never reach the conversion path.
                    return;
                }

                // A null value is ignored. Null can only reach this point when _previousValue
                // exists, because null never passes the type test above.
                if (value == null)
                    return;

                object convertedValue = null;

                try
                {
                    switch (_type)
                    {
                        // Text that parses as an integer maps to a boolean: "0" gives false, and
                        // any other integer such as "2" or "-1" gives true. Other text, such as
                        // "True", goes to Convert.ToBoolean. If that throws, the retry in the
                        // catch throws again and the outer catch applies the default.
                        case EnumTagType.Boolean:
                            try
                            {
                                int val = 0;

                                if (int.TryParse(value.ToString(), out val))
                                {
                                    if (val == 0)
                                        convertedValue = Convert.ToBoolean("False");
                                    else
                                        convertedValue = Convert.ToBoolean("True");
                                }
                                else
                                    convertedValue = Convert.ToBoolean(value);
                            }
                            catch (Exception)
                            { convertedValue = Convert.ToBoolean(value); }
                            break;
                        // Dates are tried against the project's date and time formats, first as
                        // configured, then with "MM" shortened to "M", then "dd" to "d", then
                        // both. Example: "dd/MM/yyyy" also tries "dd/M/yyyy", "d/MM/yyyy" and
                        // "d/M/yyyy". A general TryParse comes last. If all fail, convertedValue
                        // stays null and the method returns at the null check below.
                        case EnumTagType.DateTime:
                            try
                            {
                                DateTime dateResult = default(DateTime);
                                // This exact literal text maps to default(DateTime) without any
                                // parsing.
                                if (value.ToString() == "01/01/01 00:00:00")
                                    convertedValue = dateResult;
                                else if (DateTime.TryParseExact(value.ToString(), ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat, System.Threading.Thread.CurrentThread.CurrentCulture, System.Globalization.DateTimeStyles.None, out dateResult))
                                    convertedValue = dateResult;
                                else if (DateTime.TryParseExact(value.ToString(), ProjectSettingsHandler.DateFormat.Replace("MM", "M") + " " + ProjectSettingsHandler.TimeFormat, System.Threading.Thread.CurrentThread.CurrentCulture, System.Globalization.DateTimeStyles.None, out dateResult))
                                    convertedValue = dateResult;
                                else if (DateTime.TryParseExact(value.ToString(), ProjectSettingsHandler.DateFormat.Replace("dd", "d") + " " + ProjectSettingsHandler.TimeFormat, System.Threading.Thread.CurrentThread.CurrentCulture, System.Globalization.DateTimeStyles.None, out dateResult))
                                    convertedValue = dateResult;
                                else if (DateTime.TryParseExact(value.ToString(), ProjectSettingsHandler.DateFormat.Replace("MM", "M").Replace("dd", "d") + " " + ProjectSettingsHandler.TimeFormat, System.Threading.Thread.CurrentThread.CurrentCulture, System.Globalization.DateTimeStyles.None, out dateResult))
                                    convertedValue = dateResult;
                                else if (DateTime.TryParse(value.ToString(), out dateResult))
                                    convertedValue = dateResult;
                            }
                            catch { convertedValue = Convert.ToDateTime(value); }
                            break;
                        // The decimal separator is normalized to the current culture before
                        // conversion. Example: with a "," culture, "3.5" becomes "3,5" and then
                        // 3.5. With a "." culture, "3,5" becomes "3.5". Any other separator
                        // converts the text unchanged.
                        case EnumTagType.Float:
                            string valStr = value.ToString();

                            if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                            {
                                if (valStr.Contains("."))
                                {
                                    var temp = valStr.Replace(".", ",");
                                    convertedValue = Convert.ToDouble(temp);
                                }
                                else
                                    convertedValue = Convert.ToDouble(valStr);
                            }
                            else if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
                            {
                                if (valStr.Contains(","))
                                {
                                    var temp = valStr.Replace(",", ".");
                                    convertedValue = Convert.ToDouble(temp);
                                }
                                else
                                    convertedValue = Convert.ToDouble(valStr);
                            }
                            else
                                convertedValue = Convert.ToDouble(valStr);
                            break;
                        case EnumTagType.String:
                            convertedValue = value.ToString();
                            break;
                        case EnumTagType.Integer:
                            // ParserHelper.ConvertToInt does the integer parsing. An exception
                            // from it falls into the catch below.
                            convertedValue = ParserHelper.ConvertToInt(value.ToString());
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A conversion failure falls back to the tag's configured default for its
                    // type. Only the integer branch treats OverflowException specially.
                    switch (Type)
                    {
                        case EnumTagType.Integer:
                            // On an integer overflow with a ValueSetCallBack set, the value is
                            // handed to the callback as a double and the method returns. The
                            // callback's result is not checked, and nothing is stored or published
                            // here. If that conversion or the callback throws, the integer default
                            // is used instead.
                            if (ex is OverflowException && ValueSetCallBack != null)
                            {
                                try
                                {
                                    ValueSetCallBack(this, _thisTagKey, Convert.ToDouble(value));
                                    return;
                                }
                                catch
                                {
                                    convertedValue = Convert.ToInt32(_defaultValueInt);
                                }
                            }
                            else
                                convertedValue = Convert.ToInt32(_defaultValueInt);
                            break;
                        case EnumTagType.String:
                            convertedValue = _defaultValueString;
                            break;
                        case EnumTagType.Float:
                            convertedValue = Convert.ToDouble(_defaultValueReal);
                            break;
                        case EnumTagType.Boolean:
                            convertedValue = Convert.ToBoolean(_defaultValueBool);
                            break;
                        case EnumTagType.DateTime:
                            convertedValue = _defaultValueDate;
                            break;
                    }
                }

                // Null here means the date parsing failed every attempt or _type matched no case,
                // so nothing is written.
                if (convertedValue == null)
                    return;

                // Unlike the fast path, the conversion path consults only ValueSetCallBack, with
                // the converted value, and does not check CanSetValueCallBack or whether the
                // viewer is running.
                if (ValueSetCallBack != null)
                {
                    if (!ValueSetCallBack(this, _thisTagKey, convertedValue))
                    {
                        return;
                    }
                }

                // The comparison uses the converted value, so for a Float tag "3.50" and 3.5 count
                // as the same value.
                if (_previousValue != null && _previousValue.Equals(convertedValue))
                {
                    _valueChanged = false;
                    return;
                }

                TagKey tagKey = _tagKey as TagKey;
                // This is the same range check as the fast path, but it runs whether or not the
                // viewer manager is running. It again requires key 0, a numeric type and all three
                // sibling tags.
                if (tagKey != null && _thisTagKey == 0 && (_type == EnumTagType.Integer || _type == EnumTagType.Float))
                {
                    string name = tagKey.Name;
                    ITagProperty statusTag = ViewerTagManager.GetTagProperty(new TagKey(name, 4), false);
                    if (statusTag != null)
                    {
                        ITagProperty tagMinimum = ViewerTagManager.GetTagProperty(new TagKey(name, 9), false);
                        if (tagMinimum != null)
                        {
                            ITagProperty tagMaximum = ViewerTagManager.GetTagProperty(new TagKey(name, 10), false);
                            if (tagMaximum != null)
                            {
                                if (_type == EnumTagType.Integer)
                                {
                                    // The cast is valid because the Integer case or its fallback
                                    // produced an int. Below minimum gives 65 unless Index is 9,
                                    // and above maximum gives 66 unless Index is 10.
                                    if ((int)convertedValue < tagMinimum.ValueInt)
                                    {
                                        if (Index != 9)
                                        {
                                            statusTag.Value = 65;
                                            return;
                                        }
                                    }
                                    else if ((int)convertedValue > tagMaximum.ValueInt && Index != 10)
                                    {
                                        statusTag.Value = 66;
                                        return;
                                    }
                                }
                                else
                                {
                                    if ((double)convertedValue < tagMinimum.ValueReal)
                                    {
                                        if (Index != 9)
                                        {
                                            statusTag.Value = 65;
                                            return;
                                        }
                                    }
                                    else if ((double)convertedValue > tagMaximum.ValueReal && Index != 10)
                                    {
                                        statusTag.Value = 66;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }

                // Storing happens only after conversion, the veto, the equality test and the range
                // check have all passed.
                _previousValue = convertedValue;

                if (eraseClientId)
                    this._clientId = null;

                // Unlike the fast path, SendEvents is always called here, with no exception for
                // key 121.
                SendEvents();
                this.RaiseValueChanged();
                // SaveManager receives the runtime flag from the configuration. Clients are
                // notified only after the save.
                SaveManager(ConfigSuite.RuntimeConfiguration.Program.IsRuntime);
                this.NotifyClients();

                // The redundant peer is updated last, only when the caller asked for it.
                if (sendToRedundant)
                    this.SendToRedundant();
            }
        }

    }
}
