namespace Kernel.Messages
{
    /// <summary>
    /// The event a screen script answers (Graphics' GLogic.getGraphicFunctionType reads it from the end
    /// of the script's function name). Declared nowhere in the first commit; written from that caller
    /// (Graphics document slice).
    /// </summary>
    public enum GraphicFunction
    {
        UNKNOWN,
        MouseDoubleClick,
        MouseDown,
        MouseRightDown,
        MouseRightUp,
        MouseUp,
        MouseWhile,
        OnOpen,
        OnWhile,
        OnClose
    }
}
