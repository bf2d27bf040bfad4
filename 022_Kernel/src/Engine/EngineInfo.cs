/*
 * Pairs an engine reference with a free-form info string; both can be reassigned after
 * construction through their properties, and Dispose only drops the two references.
 */
using System;

namespace Kernel.Engine
{
    /// <summary>
    /// Engine 的參考資訊
    /// </summary>
    public class EngineInfo : IDisposable
    {
        #region 變數        
        private IEngine _Engine;
        private string _Info;

        #endregion

        #region 建構與解構子
        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="eng">Egine</param>
        public EngineInfo(IEngine eng)
        {
            // Only the engine is taken here, so Info stays null until a caller assigns it.
            _Engine = eng;
        }
        #endregion

        #region 屬性獲取與設定
        /// <summary>
        /// 獲取與設定 Engine
        /// </summary>
        public IEngine Engine
        {
            get { return _Engine; }
            set { _Engine = value; }
        }
        /// <summary>
        /// 獲取與設定資訊
        /// </summary>
        public string Info
        {
            get { return _Info; }
            set { _Info = value; }
        }
        #endregion

        #region IDisposable 成員
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Dispose nulls the fields and calls nothing on the engine, so any cleanup of the
            // engine itself is left to its other holders.
            _Engine = null;
            _Info = null;
        }
        #endregion
    }
}
