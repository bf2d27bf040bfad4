/*
 * Runs VerifyEnginesStarted on a thread-pool task, ignoring its exceptions, then requests a
 * garbage collection.
 */
using System;

using System.Windows.Forms;
using Kernel.Helpers;

namespace SharedRunTimeLibrary
{
    public partial class RunTimeManager
    {
        /// <summary>
        /// Being async void, callers cannot await it or observe failures.
        /// </summary>
        private async void FixServiceExecutablePathAsync()
        {

            try
            {
                await System.Threading.Tasks.Task.Run(VerifyEnginesStarted);
            }
            catch (Exception ex)
            {
                
            }


            GC.SuppressFinalize(this);
            GC.Collect();
        }



    }
}
