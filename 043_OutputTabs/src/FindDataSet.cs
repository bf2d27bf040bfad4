/*
 * Holds one message entry with its text, info, file, message type, reference object and flag, and
 * Browsable(false) hides the last three from property grids.
 */
using System;

namespace OutputTabs
{
    public class FindDataSet : IDisposable
    {
        public string Message { get; set; }
        [System.ComponentModel.Browsable(false)]
        public Kernel.Messages.MessageType Type { get; set; }
        public string Info { get; set; }
        public string File { get; set; }
        [System.ComponentModel.Browsable(false)]
        public object Reference { get; set; }
        [System.ComponentModel.Browsable(false)]
        public bool IsUDT { get; set; }

        /// <summary>
        /// Dispose only nulls the four reference properties, while Type and IsUDT keep their
        /// values.
        /// </summary>
        public void Dispose()
        {
            this.Message = null;
            this.Reference = null;
            this.File = null;
            this.Info = null;
        }
    }
}
