namespace GraphicsEngine
{
    /// <summary>
    /// The graphics engine as seen by code that holds group screens only as objects: open a
    /// screen in a group screen, close the screen it shows.
    /// </summary>
    public interface IGraphicsEngine
    {
        void OpenGraphicInScreen(object oGroupScreen, string sGraphic);

        void CloseGraphicInScreen(object oGroupScreen);
    }
}
