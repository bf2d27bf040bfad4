/*
 * Holds a driver's settings as a partial document class: connection address and port, read and
 * write trigger options, protocol-specific values and a list of per-property values, all saved and
 * loaded through DataContract names. Each setter does nothing when the value is unchanged and
 * otherwise wraps the assignment in SetChanging and SetChanged. The Enable text is rebuilt into a
 * logical expression on every change, and per-property expressions are kept in a dictionary keyed
 * by index. Views receive the document through FillViewEvent, whose registration keeps at most one
 * handler per method. DriverType takes its prefix from FullNameDocument, using the path separator
 * of the current OS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Windows;
using System.Threading;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using DriverEditor.Objects.Properties;
using DriverEditor.Objects;
using Editors;
using Kernel.Helpers;
using Kernel.Logic;
using System.Dynamic;
using WPFHelpers;

namespace DriverEditor
{
   // DECLARE AS KNOW TYPE ALL generic types that may be saved/load in/from file
   [KnownType(typeof(LogicalExpr))]
   [DataContract(Name = "DriverDocument", Namespace = "DriverEditor")]
   public partial class DriverDocument : AbstractDocument, IDriverDocument ,IDriverAsDeviceDocument
   {
      public bool IsUpdatingDeviceInfo
      {
         get { return isUpdatingDeviceInfo; }
         set
         {
            isUpdatingDeviceInfo = value;
         }
      }

      public bool IsFinishing
      {
         get { return finishing; }
         set
         {
            finishing = value;
         }
      }
      public delegate void FillView(DriverDocument document);

      /// <summary>
      /// Both accessors run a lock-free retry loop. Each pass reads the current delegate and builds
      /// a combined or reduced copy. CompareExchange stores that copy only if fillView still holds
      /// the value that was read; otherwise the loop runs again. This keeps concurrent adds and
      /// removes from overwriting each other's handlers.
      /// </summary>
      public event FillView FillViewEvent
      {
         add
         {
            FillView oldHandler;
            FillView newHandler;

            do
            {
               oldHandler = fillView;
               newHandler = (FillView)Delegate.Combine(oldHandler, value);
            }
            while (Interlocked.CompareExchange(ref fillView, newHandler, oldHandler) != oldHandler);
         }
         remove
         {
            FillView oldHandler;
            FillView newHandler;

            do
            {
               oldHandler = fillView;
               newHandler = (FillView)Delegate.Remove(oldHandler, value);
            }
            while (Interlocked.CompareExchange(ref fillView, newHandler, oldHandler) != oldHandler);
         }
      }
      /// <summary>
      /// Registration is skipped entirely while LogicalCompiler.ValidatingApplication is set.
      /// Otherwise any handler with the same method is removed before adding, so registering a
      /// method twice leaves exactly one entry.
      /// </summary>
      public void RegisterFillViewEvent(FillView handler)
      {
         if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
         {
            return;
         }

         if (this.fillView == null)
            this.FillViewEvent += handler;
         else
         {
            this.UnregisterFillViewEvent(handler);
            this.FillViewEvent += handler;
         }
      }
      /// <summary>
      /// Returns at once when no handler is attached, because fillView is null then and has no
      /// invocation list to scan.
      /// </summary>
      public void UnregisterFillViewEvent(FillView handler)
      {
         if ( fillView == null)
            return;
         Delegate[] allEvents = fillView.GetInvocationList();
         for (int i = 0; i < allEvents.Length; i++)
         {
            Delegate eventList = allEvents[i];
            // Handlers are matched by MethodInfo alone, not by target, so a handler bound to
            // another instance through the same method is removed as well.
            if (eventList.Method == handler.Method)
            {
               FillViewEvent -= (FillView)eventList;
            }

         }
      }

      /// <summary>
      /// Takes the text before the first path separator of FullNameDocument. For example,
      /// "Modbus\Dev1" gives "Modbus" off Linux, and "Modbus/Dev1" gives "ModbusLnx" on Linux. A
      /// name without a separator is returned whole and gets no "Lnx" suffix.
      /// </summary>
      public string DriverType
      {
         get
         {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
               if (FullNameDocument.Contains('\\'))
               {
                  return FullNameDocument.Substring(0, FullNameDocument.IndexOf("\\"));
               }
               else
               {
                  return FullNameDocument;
               }
            }
            else
            {
               if (FullNameDocument.Contains('/'))
               {
                  return FullNameDocument.Substring(0, FullNameDocument.IndexOf("/")) + "Lnx";
               }
               else
               {
                  return FullNameDocument;
               }
            }
         }
      }

      [DataMember(Name = "Enable")]
      string enable;
      public string Enable
      {
         get { return enable ?? ""; }
         set
         {
            // The early return for an equal value avoids change notifications and an expression
            // rebuild when nothing changes.
            if (enable == value)
               return;
            SetChanging("Enable");
            enable = value;
            // The expression is rebuilt between SetChanging and SetChanged, so listeners handling
            // the change already see the new EnableLogic source.
            UpdateEnableLogic();
            SetChanged("Enable");
         }
      }

      /// <summary>
      /// Does nothing once the document is disposed. The expression is created on first use from
      /// the static factory. Text that parses as a boolean is lowercased, so "True" becomes source
      /// "true"; any other text is copied into the expression unchanged.
      /// </summary>
      private void UpdateEnableLogic()
      {
         if (disposed)
         {
            return;
         }
         if (enableLogic == null)
         {
            enableLogic = logicalFactory.CreateExpr();
         }
         bool val;
         if (Boolean.TryParse(Enable, out val))
         {
            enableLogic.SourceCode = Enable.ToLower();
         }
         else
         {
            enableLogic.SourceCode = Enable;
         }
      }

      [DataMember(Name = "EnableLogic")]
      ILogicalExpr enableLogic;
      public ILogicalExpr EnableLogic
      {
         get { return enableLogic; }
      }

      /// <summary>
      /// Reads Enable, so a null enable counts as empty; text that is neither TRUE nor FALSE in
      /// any case falls back to enableDefault.
      /// </summary>
      public bool IsEnable
      {
         get
         {
            if (Enable.ToUpper().Equals("FALSE"))
            { return false; }
            if (Enable.ToUpper().Equals("TRUE"))
            { return true; }
            return enableDefault;
         }
      }

      /// <summary>
      /// Adds a new expression for the index if the dictionary has none. It then sets that
      /// expression's source from GetPropsDocumentValue(index), applying the same lowercasing as
      /// the Enable text, so "FALSE" becomes "false".
      /// </summary>
      private void UpdatePropsLogic(int index)
      {
         ILogicalExpr logic = null;
         if (!propsDocumentLogics.ContainsKey(index))
         {
            logic = logicalFactory.CreateExpr();
            propsDocumentLogics.Add(index, logic);
         }
         if (!propsDocumentLogics.ContainsKey(index))
            return;
         logic = propsDocumentLogics[index];
         if (logic == null)
         {
            logic = logicalFactory.CreateExpr();
         }
         string value = GetPropsDocumentValue(index);
         bool val;
         if (Boolean.TryParse(value, out val))
         {
            logic.SourceCode = value.ToLower();
         }
         else
         {
            logic.SourceCode = value;
         }
      }

      [DataMember(Name = "EnableLogicRead")]
      ILogicalExpr enableLogicRead;


      public ILogicalExpr EnableLogicRead
      {
         get { return enableLogicRead; }
      }


      /// <summary>
      /// The getter returns "" for null and trims surrounding spaces. The setter's equality check
      /// compares against the raw stored value, not the trimmed one.
      /// </summary>
      [DataMember(Name = "IP")]
      string ip;
      public string IP
      {
         get
         { 
            if(ip == null)
               return "";
            return ip.Trim(); 
         }
         set
         {
            if (ip == value) return;
            SetChanging("IP");
            ip = value;
            SetChanged("IP");
         }
      }

      [DataMember(Name = "Port")]
      int port;
      public int Port
      {
         get { return port; }
         set
         {
            if (port == value)
               return;
            SetChanging("Port");
            port = value;
            SetChanged("Port");
         }
      }

      /// <summary>
      /// The string in each DataMember Name is the key used in saved files. Renaming a field is
      /// harmless, but changing a Name stops existing files from filling that field.
      /// </summary>
      [DataMember(Name = "IsTriggerRead")]
      bool isTriggerRead;

      [DataMember(Name = "IsRefreshTimeRead")]
      bool isRefreshTimeRead;

      [DataMember(Name = "IsFirstReadDelayed")]
      bool firstReadDelayedFlag;

      [DataMember(Name = "TriggerRead")]
      string triggerRead;

      [DataMember(Name = "StatusRead")]
      string statusRead;

      [DataMember(Name = "RefreshTime")]
      int refreshTime;

      [DataMember(Name = "FirstReadDelay")]
      int firstReadDelay;

      [DataMember(Name = "IsTriggerWrite")]
      bool isTriggerWrite;

      [DataMember(Name = "IsTagChanged")]
      bool isTagChanged;

      [DataMember(Name = "TriggerWrite")]
      string triggerWrite;

      [DataMember(Name = "StatusWrite")]
      string statusWrite;

      [DataMember(Name = "Type")]
      DriverTypes driverType;

      [DataMember(Name = "AuthPassword")]
      string authPassword;

      [DataMember(Name = "PrivPassword")]
      string privPassword;

      [DataMember(Name = "SnmpTrapPortReceiver")]
      int snmpTrapPortReceiver;

      [DataMember(Name = "SnmpTrapPortSender")]
      int snmpTrapPortSender;

      /// <summary>
      /// The serialized names are spelled "Comunity", unlike the field names, and must stay as
      /// written to match saved files.
      /// </summary>
      [DataMember(Name = "SnmpReadComunity")]
      string snmpReadCommunity;

      [DataMember(Name = "SnmpWriteComunity")]
      string snmpWriteCommunity;

      [DataMember(Name = "BacnetDeviceId")]
      string bacnetDeviceId;

      [DataMember(Name = "MqttDeviceId")]
      string mqttDeviceId;

      [DataMember(Name = "MqttUser")]
      string mqttUser;

      [DataMember(Name = "MqttPassword")]
      string mqttPassword;

      [DataMember(Name = "ModelIndex")]
      int modelIndex;

      [DataMember(Name = "ABLegacyDriverIndex")]
      int abLegacyDriverIndex;

      [DataMember(Name = "SiemensType")]
      int siemensType;
      [DataMember(Name = "SiemensTypeConnection")]
      string siemensTypeConnection;

      [DataMember(Name = "ABType")]
      int abType;      

      [DataMember(Name = "Timeout")]
      int timeout;

      [DataMember(Name = "SubscribeItems")]
      string subscribeItems;

      [DataMember(Name = "ReadOnlyOnScreen")]
      bool readOnlyOnScreen;

      /// <summary>
      /// Each property value has an expression in propsDocumentLogics under the same integer index,
      /// filled by UpdatePropsLogic.
      /// </summary>
      [DataMember(Name = "PropsDocument")]
      List<DriverDocumentProperty> propsDocument;

      [DataMember(Name = "PropsDocumentLogics")]
      Dictionary<int, ILogicalExpr> propsDocumentLogics;

      [DataMember(Name = "status")]
      string status = null;

      [DataMember(Name = "IsDriverDevice")]
      bool isDriverDevice;

      /// <summary>
      /// The nullable type lets a saved document keep an unset value apart from an explicit false.
      /// </summary>
      [DataMember(Name = "WriteOnTagChangedInBlock")]
      bool? writeOnTagChangedInBlock;

      /// <summary>
      /// Fields from here on have no DataMember, so they are not written to or read from the saved
      /// document. enableDefault is the result IsEnable gives when Enable is neither TRUE nor
      /// FALSE.
      /// </summary>
      private bool enableDefault;
      public bool NeedRecompileDll;
      private string cachedText;
      private bool isUpdatingDeviceInfo;
      private bool finishing;

      private FillView fillView;

      /// <summary>
      /// A single static factory is shared by every document and creates all Enable and
      /// per-property expressions.
      /// </summary>
      static LogicalFactory logicalFactory = new LogicalFactory();

      ILogicalCompiler compiler;
      private List<string> messages;
      /// <summary>
      /// Set once the document is disposed; UpdateEnableLogic checks it and then leaves enableLogic
      /// untouched.
      /// </summary>
      private bool disposed;
   }
}
