using System;

namespace ConfigSuite.Security
{
    // ReSharper disable once InconsistentNaming
    public enum EPermissionLocation
    {
        /// <summary>
        /// Scopes run from the whole application down to a single object on a screen.
        /// </summary>
        Global,
        Screen,
        Object
    }

    public enum EPermissionType
    {
        /// <summary>
        /// CanEsign is the only type without a matching flag in IGlobalSecurity.
        /// </summary>
        OpenGraphics,
        CloseGraphics,
        CanEditDoAction,
        StartApp,
        ShutdownApp,
        SwitchTask,
        OpenTaskManager,
        IsReadOnly,
        CanEsign
    }
}
