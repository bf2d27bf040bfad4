/*
 * Connect loads a platform-specific driver assembly from the directory of the executing assembly
 * once per instance. It creates the driver's own Runtime and Configuration objects by type name
 * and hooks the driver's three events to this class's public handler methods through reflection.
 * Read and Write look up the driver's methods on first use and map each caller DriverItem to a
 * driver-side item object in the shared _dis dictionary. They then pass every mapped object to the
 * driver in one list. Completion events come back carrying driver objects, are translated to the
 * caller's DriverItem through _dis, and are raised again. GetPLCTagsOffline works on its own,
 * building DriverItems from XML export files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml;

namespace DorvaRex
{
    public partial class Runtime
    {
        public event ReadFinishHandler ReadFinishEvent;
        public event WriteFinishHandler WriteFinishEvent;
        public event SendLogHandler SendLogEvent;

        /// <summary>
        /// _config keeps the last Configuration passed to Connect. _config_obj is the driver-side
        /// configuration object that ApplyConfigurationToConfigObject fills from it, and it is the
        /// object passed to the driver's Connect, Read and Write.
        /// </summary>
        Configuration _config;
        /// <summary>
        /// Stays null until Connect loads the driver, so loading and event hookup run at most once
        /// per instance. The MethodInfo fields below are looked up on first use and cached.
        /// </summary>
        Assembly _asm = null;
        object _didriver;
        object _config_obj;
        MethodInfo _method_connect;
        MethodInfo _method_isconnected;
        MethodInfo _method_geterrinf;
        MethodInfo _method_readitem;
        MethodInfo _method_writeitem;
        /// <summary>
        /// Maps each caller DriverItem to its driver-side object and is only ever added to. Every
        /// value is sent on each Read and Write, so items mapped by earlier calls are sent again.
        /// GetDriverItem searches it in reverse to turn driver objects back into caller items.
        /// </summary>
        Dictionary<DriverItem, object> _dis = null;

        public Runtime()
        {
        }

        /// <summary>
        /// Connect to the target defined in configuration
        /// </summary>
        /// <param name="config"></param>
        public int Connect(Configuration config)
        {
            if (_asm == null)
            {
                string dll_src = null;
                string dir_now = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if(RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    dll_src = Path.Combine(dir_now, "TordaLinModbusLnx.dll");
                }
                else
                {
                    dll_src = Path.Combine(dir_now, "TordaLinModbus.dll");
                }

                // Returns 101 when the driver file is absent. Path.Combine over the executing
                // assembly's Location gives the absolute path that Assembly.LoadFile requires.
                if (!File.Exists(dll_src))
                    return 101;

                _asm = Assembly.LoadFile(dll_src);

                if (_asm != null)
                {
                    // CreateInstance by full type name returns null when the type is not found,
                    // and the null checks that follow rely on that.
                    this._didriver = this._asm.CreateInstance("DorvaRex.Runtime");
                    this._config_obj = this._asm.CreateInstance("DorvaRex.Configuration");
                }

                EventInfo reditem = null;
                if (_didriver != null)
                    reditem = _didriver.GetType().GetEvent("ReadFinishEvent");

                if (reditem != null)
                {
                    Type deltype = reditem.EventHandlerType;
                    // GetMethod by name with default binding finds only public members. The public
                    // one-argument handler is therefore chosen over the private three-argument
                    // overload of the same name without an ambiguity.
                    MethodInfo midreaded = this.GetType().GetMethod("Driver_ReadFinishEvent");
                    // Binds the handler to this instance. CreateDelegate throws if the handler
                    // signature does not match the driver's event delegate type.
                    Delegate dghandler = Delegate.CreateDelegate(deltype, this, midreaded);

                    reditem.AddEventHandler(_didriver, dghandler);
                }

                EventInfo writeitem = null;
                if (_didriver != null)
                    writeitem = _didriver.GetType().GetEvent("WriteFinishEvent");

                if (writeitem != null)
                {
                    Type deltype = writeitem.EventHandlerType;
                    MethodInfo mid = this.GetType().GetMethod("Driver_WriteFinishEvent");
                    Delegate dghandler = Delegate.CreateDelegate(deltype, this, mid);

                    writeitem.AddEventHandler(_didriver, dghandler);
                }

                EventInfo softlog = null;
                if (_didriver != null)
                    softlog = _didriver.GetType().GetEvent("SendLogEvent");

                if (softlog != null)
                {
                    Type deltype = softlog.EventHandlerType;
                    MethodInfo mid = this.GetType().GetMethod("Driver_SendLogEvent");
                    Delegate dghandler = Delegate.CreateDelegate(deltype, this, mid);

                    softlog.AddEventHandler(_didriver, dghandler);
                }
            }

            // Sits outside the load block, so while the lookup yields null it is retried on every
            // call.
            if (_method_connect == null && _didriver != null)
                _method_connect = _didriver.GetType().GetMethod("Connect");

            // Returns 2 for a null config, and also below when the driver configuration object is
            // missing or the driver's result is not an integer.
            if (config != null)
                this._config = config;
            else
                return 2;

            if (_config_obj == null)
                return 2;

            // Must run before the invoke so the driver connects with the current configuration
            // values.
            ApplyConfigurationToConfigObject();

            if (_method_connect != null)
            {
                object[] oparr = new object[] { _config_obj };
                object objres = _method_connect.Invoke(_didriver, oparr);
                if (objres != null)
                {
                    int retv;
                    // Parsing the result's ToString text accepts any return value whose text is an
                    // integer.
                    if (int.TryParse(objres.ToString(), out retv))
                    {
                        return retv;
                    }
                }
            }

            return 2;
        }

        /// <summary>
        /// Is Connected to target
        /// </summary>
        /// <returns></returns>
        public bool IsConnected()
        {
            if (_method_isconnected == null)
            {
                if (_didriver != null)
                    _method_isconnected = _didriver.GetType().GetMethod("IsConnected");
            }
               
            // Without a loaded driver or a matching method this reports false instead of failing.
            if (_method_isconnected != null)
            {
                object objret = _method_isconnected.Invoke(_didriver, null);
                if (objret != null)
                {
                    bool bret;
                    if (bool.TryParse(objret.ToString(), out bret))
                        return bret;
                }
            }

            return false;
        }

        /// <summary>
        /// Get Error Information
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        public string GetErrorInfo(int error)
        {
            // The local error table is checked first, so the driver is asked only for codes not
            // found there.
            if(Errors.TableOfErrors.ContainsKey(error))
                return Errors.TableOfErrors[error];

            if (_method_geterrinf == null)
            {
                if (_didriver != null)
                    _method_geterrinf = _didriver.GetType().GetMethod("GetErrorInfo");
            }
               
            if (_method_geterrinf != null)
            {
                object[] paramarr = new object[] { error };
                object objret = _method_geterrinf.Invoke(_didriver, paramarr);

                if (objret != null)
                    return objret.ToString();
            }

            // Null when neither the local table nor the driver gives a description.
            return null;
        }

        /// <summary>
        /// Read the value of items from the target.
        /// The items will be notified via ReadFinishEvent
        /// </summary>
        /// <param name="config"></param>
        /// <param name="items"></param>
        /// <returns>Result code of the driver</returns>
        public int Read(Configuration config, List<DriverItem> items)
        {
            if (_method_readitem == null && _didriver != null)
                _method_readitem = _didriver.GetType().GetMethod("Read");

            if (_method_readitem != null)
            {
                if (_dis == null)
                    _dis = new Dictionary<DriverItem, object>();

                foreach (DriverItem di in items)
                {
                    object oden;
                    // An item that is already mapped keeps its driver object unchanged here, so
                    // property changes made since then are not pushed to the driver by Read.
                    if (!_dis.TryGetValue(di, out oden) && _asm != null)
                    {
                        oden = _asm.CreateInstance("DorvaRex.DriverItem");
                        int werror = 0;
                        // A rejected item is reported at once through ReadFinishEvent, with Status
                        // set to the error code and Values set to null. It is not added to _dis,
                        // so it is not sent to the driver.
                        if (SetDriverItem(di, oden, ref werror))
                            _dis.Add(di, oden);
                        else
                            Driver_ReadFinishEvent(di, werror, true);
                    }
                }

                // Creates an instance of the driver Read method's second parameter type through
                // its parameterless constructor, because the driver's item type is known only at
                // runtime. Nothing is sent unless that type implements IList.
                object obj_otherdi = Activator.CreateInstance(_method_readitem.GetParameters()[1].ParameterType);
                if (obj_otherdi is System.Collections.IList ilist)
                {
                    foreach (object odi in _dis.Values)
                           ilist.Add(odi);

                    object[] paramarr = new object[] { _config_obj, obj_otherdi };
                    object objret = _method_readitem.Invoke(_didriver, paramarr);

                    if (objret != null)
                    {
                        int iret;
                        if (int.TryParse(objret.ToString(), out iret))
                            return iret;
                    }
                }
            }

            // 0 when the driver or its Read method is missing, or when the driver's result is not
            // an integer.
            return 0;
        }

        /// <summary>
        /// Write values into the target
        /// </summary>
        /// <param name="config"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        public int Write(Configuration config, List<DriverItem> items)
        {
            if (_method_writeitem == null && _didriver != null)
                _method_writeitem = _didriver.GetType().GetMethod("Write");

            if (_method_writeitem != null)
            {
                if (_dis == null)
                    _dis = new Dictionary<DriverItem, object>();

                foreach (DriverItem di in items)
                {
                    object oden = null;
                    // Unlike Read, Write applies the caller's properties again to an existing
                    // driver object, so changed values reach the driver.
                    if (!_dis.TryGetValue(di, out oden))
                    {
                        if (_asm != null)
                            oden = _asm.CreateInstance("DorvaRex.DriverItem");
                    }

                    if (oden != null)
                    {
                        int werror = 0;
                        if (SetDriverItem(di, oden, ref werror))
                        {
                            if (_dis.ContainsKey(di))
                                _dis[di] = oden;
                            else
                                _dis.Add(di, oden);
                        }
                        else
                            Driver_WriteFinishEvent(di, werror, false);
                    }
                }

                object obj_otherdi = Activator.CreateInstance(_method_writeitem.GetParameters()[1].ParameterType);
                if (obj_otherdi is System.Collections.IList ilist)
                {
                    foreach (object odi in _dis.Values)
                           ilist.Add(odi);

                    object[] paramarr = new object[] { _config_obj, obj_otherdi };
                    // The driver's return value is discarded, so Write returns 0 whatever happens.
                    _method_writeitem.Invoke(_didriver, paramarr);
                }
            }

            return 0;
        }

        private DriverItem GetDriverItem(object oread)
        {
            if (_dis == null || oread == null)
                return null;

            // Linear search that compares values with == on object, which is reference identity
            // here. When nothing matches, the default pair has a null Key and the method returns
            // null.
            var tmp = _dis.FirstOrDefault(x => x.Value == oread);
            DriverItem newdi = tmp.Key;

            if(newdi != null)
            {
                var type = oread.GetType();
                var propvalue = type.GetProperty("Values");
                if (propvalue == null)
                    return null;

                var propvalue2 = propvalue.GetValue(oread);
                if (propvalue2 == null)
                    return null;

                // The as-cast gives null Values when the driver's property is not a List<object>.
                newdi.Values = propvalue2 as List<object>;

                var fin = type.GetProperty("Status");
                if (fin == null)
                    return null;

                var objtmp = fin.GetValue(oread);
                if (objtmp == null)
                    return null;

                int oh;
                // Any missing property, null value or non-integer status returns null, and the
                // caller then raises no event.
                if (!int.TryParse(objtmp.ToString(), out oh))
                    return null;

                newdi.Status = oh;
                return newdi;
            }
            return null;
        }

        /// <summary>
        /// Public because Connect finds it by name to bind to the driver's event. The argument is
        /// the driver's own item object.
        /// </summary>
        public void Driver_ReadFinishEvent(object item)
        {
            DriverItem di = GetDriverItem(item);
            if (di != null)
            {
                ReadFinishHandler tmp = ReadFinishEvent;
                if (tmp != null)
                    tmp(di);
            }
        }

        public void Driver_WriteFinishEvent(object item)
        {
            DriverItem di = GetDriverItem(item);
            if (di != null)
            {
                WriteFinishHandler tmp = WriteFinishEvent;
                if (tmp != null)
                    tmp(di);
            }
        }

        public void Driver_SendLogEvent(int severity, string message)
        {
            // Each occurrence of the word in the driver's log text is replaced with a suffixed
            // form before the message is forwarded.
            if (message.Contains("Modbus"))
                message = message.Replace("Modbus", "Modbus-Schneider");

            SendLogHandler temp = SendLogEvent;
            if (temp != null)
            {
                temp(severity, message);
            }
        }

        /// <summary>
        /// Used for items rejected before they reach the driver. The flag chooses between
        /// ReadFinishEvent and WriteFinishEvent, and Values is cleared so no stale data is
        /// reported.
        /// </summary>
        private void Driver_ReadFinishEvent(object sender, int iret, bool bread)
        {
            if (sender is DriverItem di)
            {
                di.Status = iret;

                di.Values = null;
                if (!bread)
                {
                    WriteFinishHandler tmp = WriteFinishEvent;
                    if (tmp != null)
                        tmp(di);
                }
                else
                {
                    ReadFinishHandler tmp = ReadFinishEvent;
                    if (tmp != null)
                        tmp(di);
                }
            }
        }

        private void Driver_WriteFinishEvent(object sender, int iret, bool bread)
        {
            // Shares the read routine. The bread argument alone decides which event is raised.
            Driver_ReadFinishEvent(sender, iret, bread);
        }

        public List<DriverItem> GetPLCTagsOffline(string path)
        {
            List<DriverItem> tmplist = new List<DriverItem>();

            if(!string.IsNullOrEmpty(path))
            {
                // The path is a semicolon-separated list. For example, "a.xml;b.xml" returns the
                // items of a.xml followed by those of b.xml, and empty segments add nothing.
                string[] patharr = path.Split(';');
                foreach (string str in patharr)
                    tmplist.AddRange(GetPLCTagsOffline_Single(str));
            }

            return tmplist;
        }

        private List<DriverItem> GetPLCTagsOffline_Single(string path)
        {
            List<DriverItem> tmpdis = new List<DriverItem>();
            try
            {
                // A missing file gives an empty list. On a load or parse exception the catch keeps
                // any items collected before the failure.
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    XmlDocument xd = new XmlDocument();
                    xd.Load(path);

                    // Reads only the first dataBlock element and only its direct children named
                    // variables.
                    XmlNodeList xns = xd.GetElementsByTagName("dataBlock");
                    if (xns.Count > 0)
                    {
                        XmlNode xlast = xns[0];
                        if (xlast != null)
                        {
                            foreach (XmlNode attr in xlast.ChildNodes)
                            {
                                if (attr.Name == "variables")
                                {
                                    string type = null;
                                    string addr = null;
                                    XmlAttributeCollection xac = attr.Attributes;
                                    foreach (XmlAttribute attt in xac)
                                    {
                                        switch (attt.Name)
                                        {
                                            case "topologicalAddress":
                                                addr = attt.Value;
                                                break;
                                            case "typeName":
                                                type = attt.Value;
                                                break;
                                        }
                                    }

                                    // Only %M addresses are kept, the same prefix that
                                    // SetDriverItem accepts.
                                    if(!string.IsNullOrEmpty(type) && ! string.IsNullOrEmpty(addr) && addr.StartsWith("%M"))
                                    {
                                        ushort byarrlen = 1;
                                        type = GetSchneiderType(type, ref byarrlen);

                                        DriverItem dd = new DriverItem()
                                        {
                                            Type = type,
                                            Address = addr,
                                            SVType = GetSpec(type),
                                            Length = byarrlen
                                        };

                                        tmpdis.Add(dd);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }

            return tmpdis;
        }

        private string GetSchneiderType(string type, ref ushort byarrlen)
        {
            // Example: "ARRAY[0..9] OF INT" gives the inner text "0..9", split into "0" and "9",
            // so the length is 9 - 0 + 1 = 10 and the type is "INT". A non-array type is returned
            // unchanged and the length stays 1.
            if (!string.IsNullOrEmpty(type) && type.StartsWith("ARRAY"))
            {
                int iindt = type.IndexOf("[");
                int iind = type.IndexOf("]");
                if (iindt >= 0 && iind >= 0)
                {
                    string[] minips = type.Substring(iindt + 1, iind - iindt - 1).Split("..");

                    if (minips.Length > 0)
                    {
                        if (ushort.TryParse(minips[0], out var i0))
                        {
                            if (ushort.TryParse(minips[1], out var i1))
                            {
                                byarrlen = (ushort)(i1 - i0);
                                byarrlen = (ushort)(byarrlen + 1);
                            }
                        }
                    }

                    int iin = type.IndexOf(" OF ");
                    if (iin >= 0)
                        type = type.Substring(iin + 4);
                }
            }

            return type;
        }

        private string GetSpec(string type)
        {
            if (string.IsNullOrEmpty(type))
                return "String";

            // The match is case-insensitive through ToUpper. A null, empty or unlisted type falls
            // back to "String".
            string tmp = type.ToUpper();
            switch(tmp)
            {
                case "INT":
                case "DINT":
                case "WORD":
                    return "Integer";

                case "REAL":
                case "DWORD":
                    return "Float";

                case "BOOL":
                case "EBOOL":
                    return "Boolean";

                default:
                    return "String";
            }
        }
    }
}
