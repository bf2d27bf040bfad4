/*
 * Names where a permission check applies and which permission it is, plus alias spellings that
 * reuse the main members' numbers, so either spelling compares equal.
 */
using System;

namespace ConfigSuite.Security
{
    // ReSharper disable once InconsistentNaming
    public enum EPermissionLocation
    {
        Global,
        Screen,
        Object,

        // Other spellings the callers use.
        LOADED_GRAPHIC = Screen,
        /// <summary>
        /// OBJECT equals Object at 2, differing only in case.
        /// </summary>
        OBJECT = Object
    }

    /// <summary>
    /// Main members take 0 to 8 in order; aliases add no numbers, so DO_ACTION and DoGroup both
    /// equal CanEditDoAction at 2, and KEY equals CanEsign at 8.
    /// </summary>
    public enum EPermissionType
    {
        OpenGraphics,
        CloseGraphics,
        CanEditDoAction,
        StartApp,
        ShutdownApp,
        SwitchTask,
        OpenTaskManager,
        IsReadOnly,
        CanEsign,

        // Other spellings the callers use.
        Open = OpenGraphics,
        OpenThisGraph = OpenGraphics,
        CanOpenThisGraphic = OpenGraphics,
        GRAPHIC_OPEN_GRAPHIC = OpenGraphics,
        Close = CloseGraphics,
        CloseThisGraph = CloseGraphics,
        CanCloseThisGraphic = CloseGraphics,
        GRAPHIC_CLOSE_GRAPHIC = CloseGraphics,
        EditDoAction = CanEditDoAction,
        DoAction = CanEditDoAction,
        DO_ACTION = CanEditDoAction,
        doactionconfig = CanEditDoAction,
        DoGroup = CanEditDoAction,
        CHANGE = CanEditDoAction,
        GRAPHIC_EDIT_DO_ACTION = CanEditDoAction,
        ESign = CanEsign,
        ESIGN = CanEsign,
        eSigning = CanEsign,
        esignconfig = CanEsign,
        DoEsign = CanEsign,
        KEY = CanEsign
    }
}
