/*
 * Records one connected viewer's web flag, viewer string, IP, connection time and last ping time,
 * and decides from the last ping whether the viewer has been silent longer than the configured web
 * viewer timeout.
 */
using ConfigSuite.ProjectSettings;
using ServiceCommonTypes;
using System;
using System.ServiceModel;

namespace Kernel.ProjectInfo
{
    #region ConnectedViewerClass

    public class ConnectedViewer
    {
        #region Private Fields

        private bool _isWeb;
        private string _viewer;
        private string _ip;
        private DateTime _ConnectionTime;
        private DateTime _LastPingTime;

        #endregion Private Fields

        #region Public Properties

        public bool IsWeb { get => _isWeb; set => _isWeb = value; }
        public string Viewer { get => _viewer; set => _viewer = value; }
        public string Ip { get => _ip; set => _ip = value; }
        public DateTime ConnectionTime { get => _ConnectionTime; set => _ConnectionTime = value; }
        public DateTime LastPingTime { get => _LastPingTime; set => _LastPingTime = value; }

        #endregion Public Properties

        #region Public Methods

        public bool Timeout()
        {
            
                // This uses local time, so LastPingTime must also be set from DateTime.Now. An
                // unset LastPingTime is DateTime.MinValue, which gives an elapsed time of
                // centuries. The test is strict: with a limit of 30, a ping 30.0 s ago is not a
                // timeout yet, but 30.5 s is.
                var timemissing = DateTime.Now - _LastPingTime;
                return timemissing.TotalSeconds > ProjectSettingsHandler.TimeoutWebViewer;
            
        }

        #endregion Public Methods
    }

    #endregion ConnectedViewerClass
}
