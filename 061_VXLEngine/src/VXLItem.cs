/*
 * Keeps one tag in step with an item on a remote link. Values read from the link are parsed to the
 * tag's type and stored in the tag. Local changes to the tag are found by comparing it with the
 * last read value and timestamp, and are captured as a pending write. Subscribe attaches a
 * value-set event that carries the group and this item. A read that follows a captured write skips
 * the equality shortcut and reaches the tag, which clears the pending flag.
 */
using System;
using ConfigSuite;
using ConfigSuite.Internationalization;
using Kernel;
using Kernel.Engine;
using Kernel.Tag;
using Kernel.Helpers;
using VXLEditor;

namespace VXLEngine
{
    public class VXLItem
    {
        /// <summary>
        /// Last value read from the item, after conversion to the tag's type; it is the baseline
        /// that hasValueBeenModified compares against.
        /// </summary>
        private object ValorLeitura;
        private DateTime TimestampLeitura;
        private IEvent hValueEvent;
        private ITag mTag;
        private string mItemName;
        private CBodyTCPIP mItem;
        /// <summary>
        /// Sticky flag: hasValueBeenModified only sets it and resetModified is the only place that
        /// clears it.
        /// </summary>
        private bool modified;
        private Actions mAction;
        private object mValueToWrite;
        /// <summary>
        /// Set when setValueToWrite captures a value; it makes the next setValueRead bypass its
        /// unchanged-value shortcut.
        /// </summary>
        private bool valueToWriteSet;
        private DateTime mTimestampToWrite;

        public Kernel.Tag.ITag Tag
        {
            get { return mTag; }
            set { mTag = value; }
        }

        public string ItemName
        {
            get { return mItemName; }
            set { mItemName = value; }
        }

        public CBodyTCPIP Item
        {
            get { return mItem; }
            set { mItem = value; }
        }
        
        public bool Modified
        {
            get { return modified; }
        }
        
        public Actions Action
        {
            get { return mAction; }
            set { mAction = value; }
        }
        
        public Int32 ValueToWriteInt
        {
            // The captured value is converted on each access; Convert turns a null captured value
            // into 0 here, 0.0 for the real getter and false for the bool getter.
            get { return Convert.ToInt32(mValueToWrite); }
        }
        
        public double ValueToWriteReal
        {
            get { return Convert.ToDouble(mValueToWrite); }
        }
        
        public bool ValueToWriteBool
        {
            get { return Convert.ToBoolean(mValueToWrite); }
        }
        
        public string ValueToWriteString
        {
            get { return mValueToWrite.ToString(); }
        }
        
        public DateTime TimestampToWrite
        {
            get { return this.mTimestampToWrite; }
        }
        
        public VXLItem(ITag tag, string itemPath)
        {
            this.Tag = tag;
            this.ItemName = itemPath;
            
            // The item carries only its path; it gets no value buffer (zero pointer, zero length),
            // is not historical and is marked valid.
            this.mItem.m_pszItem = itemPath;
            
            this.mItem.m_pValorDado = IntPtr.Zero;
            this.mItem.m_nTamVetorValorDado = 0;
            this.mItem.m_bHistorico = false;
            this.mItem.m_bValidItem = true;
            
            this.modified = false;
        }
        
        public void Subscribe(IEngine eng, VXLGroup group, bool activate)
        {
            // The event is created once and reused on later calls, so resubscribing does not
            // create a new one.
            if (this.hValueEvent == null)
            {
                this.hValueEvent = eng.CreateEvent(Engine.EngEventType.ON_TAG_EVENT, TagEventType.ON_VALUE_SET);

                hValueEvent.Id = 0;
            }
            
            // Info is replaced on every call, so the event handler receives the group passed most
            // recently together with this item.
            hValueEvent.Info = new object[] { group, this };
            
            this.Tag.Value.Subscribe(hValueEvent, activate, false);
        }
        
        public void setValueRead(object oValue)
        {
            EnumTagType type;

            // Compares text forms: if the last read was 5 and "5" arrives, it returns without
            // touching the tag, unless a write was captured since then.
            if (ValorLeitura != null && ValorLeitura.ToString().Equals(oValue.ToString()) && !valueToWriteSet)
                return;

            type = this.Tag.Value.Type;
            switch (type)
            {
                case EnumTagType.Integer:
                    int vRead;
                    
                    // On a failed parse oValue keeps its original object, so "12" becomes int 12
                    // while "abc" stays a string.
                    if (int.TryParse(oValue.ToString(), out vRead))
             
                        oValue = vRead;
                    
                    break;
                
                case EnumTagType.Real:
                    float fRead;
                    
                    // Parsed as float, so a real value is stored with single precision even though
                    // hasValueBeenModified compares it as a double.
                    if (float.TryParse(oValue.ToString(), out fRead))
             
                        oValue = fRead;
                    
                    break;
                
                case EnumTagType.String:
                    break;
                
                case EnumTagType.Boolean:
                    bool bRead;
                    
                    if (bool.TryParse(oValue.ToString(), out bRead))
             
                        oValue = bRead;
                
                    break;
                
                case EnumTagType.DateTime:
                    DateTime tRead;
                    
                    if (DateTime.TryParse(oValue.ToString(), out tRead))
             
                        oValue = tRead;
                    
                    break;
                
                default:
                    break;
            }
            
            // The stored value becomes the new baseline for change detection.
            ValorLeitura = oValue;
            
            Tag.Value.Value = oValue;
            
            valueToWriteSet = false;	// Para nao retornar o valor escrito
        }
        
        public void setTimestamp(DateTime timestamp)
        {
            this.TimestampLeitura = timestamp;
            
            // Keeping the same timestamp in the tag and in TimestampLeitura stops
            // hasValueBeenModified from seeing a timestamp change afterwards.
            this.Tag.Timestamp.ValueDateTime = timestamp; 
        }
        
        public void setValueToWrite()
        {
            // Captures the tag's value only when it differs from the last read; the write
            // timestamp is local time, not the tag's timestamp.
            if (hasValueBeenModified())
            {
                mValueToWrite = this.Tag.Value.Value;

                mTimestampToWrite = DateTime.Now;
              
                valueToWriteSet = true;
            }
        }
        
        private bool hasValueBeenModified()
        {
            // With no read yet, Convert turns the null baseline into 0, false or
            // DateTime.MinValue. An integer tag holding 0 therefore counts as unchanged, while a
            // string tag always counts as changed.
            switch (this.Tag.Value.Type)
            {
                case EnumTagType.Integer:
                    if (this.Tag.Value.ValueInt != Convert.ToInt32(this.ValorLeitura))
                        modified = true;
                    break;
                        
                case EnumTagType.Boolean:
                    if (this.Tag.Value.ValueBool != Convert.ToBoolean(this.ValorLeitura))
                        modified = true;
                    break;

                case EnumTagType.Real:
                    if (this.Tag.Value.ValueReal != Convert.ToDouble(this.ValorLeitura))
                        modified = true;
                    break;
                        
                case EnumTagType.String:
                    if (ValorLeitura != null)
                    {
                        if (this.Tag.Value.ValueString != ValorLeitura.ToString())
                            modified = true;
                    }
                    else
                        modified = true;		
                    break;

                case EnumTagType.DateTime:
                    if (Tag.Value.ValueDateTime != Convert.ToDateTime(ValorLeitura))
                        modified = true;
                    break;
                default:
                    break;
            }
            // The timestamp is checked only when the value matched, so setting the tag's timestamp
            // by any route other than setTimestamp marks the item modified.
            if (!this.modified)
            {
                if (TimestampLeitura != this.Tag.Timestamp.ValueDateTime)
                    modified = true;
            }
            // May return true from an earlier call even if nothing differs now, because the flag
            // is only cleared by resetModified.
            return Modified;
        }
        
        public void resetModified()
        {
            modified = false;
        }
        
        public void logReadValue()
        {
            // Logs the item path, the last read value, the read timestamp and the tag's quality.
            RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.INFO, Messages.RuntimeSource.VXLEngine, string.Format(StringTable.VXLItem_Read,
                                                                                                                               new object[] { this.Item.m_pszItem,
                                                                                                                                              ValorLeitura.ToString(),
                                                                                                                                              TimestampLeitura.ToString(),
                                                                                                                                              Tag.Quality.ValueString }));
        }
        
        public void logWrittenValue()
        {
            // Uses the tag's own timestamp, not the mTimestampToWrite captured in setValueToWrite.
            RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.INFO, Messages.RuntimeSource.VXLEngine, string.Format(StringTable.VXLItem_Write,
                                                                                                                               new object[] { this.Item.m_pszItem,
                                                                                                                                              ValueToWriteString,
			                                                                                                                                  Tag.Timestamp.ValueString,
			                                                                                                                                  Tag.Quality.ValueString }));
        }
    }
}
