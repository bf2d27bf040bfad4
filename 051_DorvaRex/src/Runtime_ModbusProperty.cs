/*
 * Copies caller-side objects onto driver-side objects of runtime-only types by matching public
 * property names. SetDriverItem translates the address and type into the driver's terms and
 * reports an error code when it rejects a value. SetConfigProperty skips properties the target
 * lacks.
 */
using System;
using System.Reflection;

namespace DorvaRex
{
    public partial class Runtime
    {
        /// <summary>
        /// Set DriverItem values to the driver item object in driver
        /// </summary>
        /// <param name="item"></param>
        /// <param name="item_driver"></param>
        /// <param name="werror"></param>
        /// <returns></returns>
        bool SetDriverItem(DriverItem item, object item_driver, ref int werror)
        {
            // Returns false without setting werror.
            if (item_driver == null)
                return false;

            PropertyInfo[] arr = item.GetType().GetProperties();
            for (int i = 0; i < arr.Length; i++)
            {
                PropertyInfo pi = arr[i];
                object value = pi.GetValue(item);
                // A null property is skipped, so on a reused driver object its earlier value stays
                // in place.
                if (value == null)
                    continue;

                string strname = pi.Name.ToUpper();
                switch (strname)
                {
                    case "ADDRESS":
                        string address = value.ToString();
                        // Code 102 rejects any address not starting with %M.
                        if (!address.StartsWith("%M"))
                        {
                            werror = 102;
                            return false;
                        }

                        // Example: "%MW100" sets Io to "HoldingRegister" and Address to "100",
                        // while "%M5" sets "CoilStatus" and "5". A bare "%MW" leaves nothing and
                        // fails with 102.
                        if (address.StartsWith("%MW"))
                        {
                            SetConfigProperty("Io", item_driver, "HoldingRegister");
                            value = address.Substring(3);
                        }
                        else
                        {
                            SetConfigProperty("Io", item_driver, "CoilStatus");
                            value = address.Substring(2);
                        }

                        if (string.IsNullOrEmpty(value.ToString()))
                        {
                            werror = 102;
                            return false;
                        }
                        break;

                    case "TYPE":
                        // An unlisted type fails with 103, and properties already copied earlier
                        // in the loop stay set on the driver object.
                        string strtype = value.ToString().ToUpper();
                        switch (strtype)
                        {
                            case "INT":
                            case "WORD":
                                value = "Word Signed";
                                break;

                            case "DINT":
                            case "DWORD":
                                value = "DWord Signed";
                                break;

                            case "REAL":
                                value = "Float";
                                break;

                            case "BOOL":
                            case "EBOOL":
                                value = "bit";
                                break;

                            case "STRING":
                                value = "String";
                                break;

                            default:
                                werror = 103;
                                return false;
                        }
                        break;
                }

                // Writes under the caller's property name, so Address and Type carry the
                // translated values and other properties are copied unchanged.
                SetConfigProperty(pi.Name, item_driver, value);
            }

            return true;
        }

        /// <summary>
        /// Set property for a driver object
        /// </summary>
        /// <param name="objectvalue"></param>
        /// <param name="propertyname"></param>
        /// <param name="propertyvalue"></param>
        void SetConfigProperty(string propertyname, object objectvalue, object propertyvalue)
        {
            if (objectvalue != null)
            {
                // A property the driver object lacks is ignored. SetValue throws when the value's
                // type does not fit the property.
                PropertyInfo ppppp = objectvalue.GetType().GetProperty(propertyname);
                if (ppppp != null)
                {
                    ppppp.SetValue(objectvalue, propertyvalue);
                }
            }
        }

        /// <summary>
        /// Copy all configuration properties to the driver's configuration object
        /// </summary>
        void ApplyConfigurationToConfigObject()
        {
            if (_config != null)
            {
                if (_config_obj != null)
                {
                    PropertyInfo[] pis = _config.GetType().GetProperties();

                    for (int i = 0; i < pis.Length; i++)
                    {
                        PropertyInfo pi = pis[i];

                        // Copies every public property value, nulls included, onto a same-named
                        // property of the driver's configuration object.
                        SetConfigProperty(pi.Name, _config_obj, pi.GetValue(_config));
                    }
                }
            }
        }
    }
}
