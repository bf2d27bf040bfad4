// Stand-in for the McProtocol library's device types and frame kinds (MelsecProtocol.Mitsubishi):
// the values the Mitsubishi driver names.
namespace MelsecProtocol.Mitsubishi
{
    /// <summary>
    /// MELSEC device areas; each value is the area's binary device code of the 3E/4E frames.
    /// </summary>
    public enum PlcDeviceType
    {
        M = 0x90,
        SM = 0x91,
        L = 0x92,
        F = 0x93,
        S = 0x98,
        X = 0x9C,
        Y = 0x9D,
        B = 0xA0,
        SB = 0xA1,
        D = 0xA8,
        SD = 0xA9,
        R = 0xAF,
        W = 0xB4,
        SW = 0xB5,
        TS = 0xC1,
        /// <summary>Timer current value.</summary>
        T = 0xC2,
        CS = 0xC4,
        /// <summary>Counter current value.</summary>
        C = 0xC5,
        /// <summary>Retentive timer coil.</summary>
        SC = 0xC6,
        /// <summary>Retentive timer contact.</summary>
        ST = 0xC7,
        Z = 0xCC,
        /// <summary>End of the list: no device.</summary>
        Max = 0xFF,
        None = Max
    }

    /// <summary>
    /// MC protocol frame: 1E, 3E or 4E, binary code.
    /// </summary>
    public enum McFrame
    {
        MC1E,
        MC3E,
        MC4E
    }
}
