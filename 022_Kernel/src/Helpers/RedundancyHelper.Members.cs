namespace Kernel.Helpers
{
    public abstract partial class RedundancyHelper
    {
        /// <summary>
        /// The redundancy state that a server status stands for, when it is a stable one: NotAvailable
        /// is Stopped, Waiting is Waiting, StandBy is StandBy and Running is Active (the pairs whose
        /// texts Localize shares). The other statuses (not configured, version conflict, starting,
        /// switching, the window's failed, listening and init error) are passing or faulty ones and
        /// give false, leaving status as it was. Called by the studio's remote tools dialog to log
        /// only the changes of stable state.
        /// </summary>
        public static bool TryGetStableRedundancyStatus(StatusOfServer serverStatus, ref StatusOfRedundancy status)
        {
            switch (serverStatus)
            {
                case StatusOfServer.NotAvailable:
                    status = StatusOfRedundancy.Stopped;
                    return true;
                case StatusOfServer.Waiting:
                    status = StatusOfRedundancy.Waiting;
                    return true;
                case StatusOfServer.StandBy:
                    status = StatusOfRedundancy.StandBy;
                    return true;
                case StatusOfServer.Running:
                    status = StatusOfRedundancy.Active;
                    return true;
                default:
                    return false;
            }
        }
    }
}
