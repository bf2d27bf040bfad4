using System.Collections.Generic;
using Graphics.Objects;

namespace GraphicsEngine
{
    // The handlers GEngine's static entry points (openGraphic, closeGraphic, cacheGraphic,
    // cacheFinished, openGraphicInScreen, closeGraphicInScreen) call; GEngine.Starting binds them
    // to its own methods.
    public delegate void GraphicOpenHandler(string graphic, Dictionary<string, string> tags, bool isOpenedSystemTray);

    public delegate void ConfigUpdateHandler(string graphic);

    public delegate void GraphicCacheHandler(string graphic);

    public delegate bool GraphicCacheCheck(string graphic);

    public delegate void ScreenValueHandler(GGroupScreen screen, string graphic, string tag);

    public delegate void GraphicScreenTagOpenHandler(GGroupScreen screen, string graphic, string screenTag, string tag);

    public delegate void GraphicScreenTagsHandler(GGroupScreen screen, string graphic, Dictionary<string, string> tags);

    public delegate void GroupScreenCloseHandler(GGroupScreen screen);
}
