/*
 * A tag event carries a payload and routing data (source, target engine, handler, viewer ids) and
 * delivers itself to its target engine when Set is called. Set either hands the event to the
 * engine's OnEvent at once or queues it through SetEvent. The _IsSet flag records two cases: an
 * asynchronous event that was queued, or a SetEvent call that failed. Clear resets that flag, and
 * both Set and Clear lock on the instance. Dispose drops the held references, so a later Set finds
 * no target and does nothing.
 */
using System;
using System.Collections.Generic;
using Kernel.Tag;
using Kernel.Engine;

namespace Kernel.Engine
{
    /// <summary>
    /// 提供簡易的事件
    /// </summary>
    public class SimpleTagEvent : ITagEvent
    {
        #region 變數
        /// <summary>
        /// Starts false and is changed only inside Set and Clear, both under the instance lock.
        /// </summary>
        private bool _IsSet = false;
        private object _Info;
        private int _Id;
        private string _Aux;
        private EngineInfo _From;
        private IEngine _To;
        private object _Tag;
        private IEventHandler _handler;
        /// <summary>
        /// Stays -1 until a caller assigns a server event hash code.
        /// </summary>
        private int _ServerEventHashCode = -1;
        private TagEventType _TagEventType;
        private List<String> _ViewerIds;
        private bool disposed = false;
        #endregion

        #region 建構與解構函式
        /// <summary>
        /// 建構子
        /// </summary>
        public SimpleTagEvent(IEngine engine, TagEventType tagEventType = TagEventType.Asynchronous)
        {
            // The event type defaults to Asynchronous. Only that type raises _IsSet after SetEvent
            // succeeds.
            this._TagEventType = tagEventType;
            this._To = engine;
        }
        #endregion

        #region 屬性 Tag
        /// <summary>
        /// 獲取與設定 Tag
        /// </summary>
        public object Tag
        {
            get { return _Tag; }
            set { _Tag = value; }
        }
        #endregion

        public TagEventType TagEventType
        {
            get { return _TagEventType; }
        }

        #region ITagEvent 成員
        /// <summary>
        /// 設定
        /// </summary>
        public void Set()
        {
            // Uses the same lock as Clear, so setting and clearing the flag cannot interleave on
            // one instance.
            lock (this)
            {                          
                // With no target, for example after Dispose has nulled _To, Set does nothing and
                // the flag keeps its value.
                if (this.To != null)
                {
                    // Comm engines always get direct delivery, whatever IsSyncUpdate or the event
                    // type is, and _IsSet is left untouched.
                    if (this.To.IsCommEngine())
                    {
                        this.To.OnEvent(this);                            
                    }
                    else
                    {
                        if (this.To.IsSyncUpdate)
                        {
                            this.To.OnEvent(this);
                        }
                        else
                        {
                            // The flag depends on SetEvent's result and the event type. For a
                            // Synchronous event, SetEvent returning true leaves IsSet() false,
                            // while SetEvent returning false makes it true. An Asynchronous event
                            // ends with the flag true either way.
                            if (this.To.SetEvent(this))
                            {
                                if (this.TagEventType == TagEventType.Asynchronous)
                                    _IsSet = true;
                            }
                            else
                            {
                                // SetEvent 失敗
                                _IsSet = true;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 是否設定
        /// </summary>
        /// <returns></returns>
        public bool IsSet()
        {
            // The flag is read without taking the lock that Set and Clear use.
            return _IsSet;
        }
        /// <summary>
        /// 獲取與設定 資訊
        /// </summary>
        public object Info
        {
            get { return _Info; }
            set { _Info = value; }
        }
        /// <summary>
        /// 獲取與設定 Id
        /// </summary>
        public int Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
        /// <summary>
        /// 獲取與設定 From
        /// </summary>
        public EngineInfo From
        {
            get { return _From; }
            set { _From = value; }
        }
        /// <summary>
        /// 獲取與設定 To
        /// </summary>
        public IEngine To
        {
            get { return _To; }
            set { _To = value; }
        }
        /// <summary>
        /// 獲取與設定 Aux
        /// </summary>
        public string Aux
        {
            get { return _Aux; }
            set { _Aux = value; }
        }
        /// <summary>
        /// 獲取與設定 ServerEvent的HashCode
        /// </summary>
        public int ServerEventHashCode
        {

            get { return _ServerEventHashCode; }
            set { _ServerEventHashCode = value; }
        }

        public List<string> ViewerIds
        {

            get { return _ViewerIds; }

            set { _ViewerIds = value; }
        }
        /// <summary>
        /// 清除
        /// </summary>
        public void Clear()
        {
            lock (this)
            {                
                // This is the only place the flag goes back to false, so a set event stays
                // reported as set until this is called.
                _IsSet = false;
            }
        }
        /// <summary>
        /// 獲取與設定 事件的處理者
        /// </summary>
        public IEventHandler Handler
        {
            get { return _handler; }
            set { _handler = value; }
        }
        #endregion

        #region IDisposable 成員
        /// <summary>
        ///  實做Dispose的 function
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// 實現Dispose 的 private的 function
        /// </summary>
        /// <param name="disposing"></param>
        public virtual void Dispose(bool disposing)
        {
            // The disposed guard makes every call after the first return at once.
            if (this.disposed)
                return;

            // Only the explicit Dispose path clears references. _ViewerIds, _Id,
            // _ServerEventHashCode and _IsSet keep their values in both paths.
            if (disposing)
            {                    
                _handler = null;
                _Tag = null;
                _To = null;
                _From = null;
                _Aux = null;
                _Info = null;
            }

            // Indicate that the instance has been disposed. 
            disposed = true;

        }
        #endregion
    }
}
