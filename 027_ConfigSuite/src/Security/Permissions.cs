/*
 * Two security contracts: IGlobalSecurity holds application-wide yes/no switches as read-write
 * bools, while IGraphicSecurity exposes per-graphic settings as read-only LocalSecurityConfig
 * values.
 */
namespace ConfigSuite.Security
{
    public interface IGlobalSecurity
    {
        bool CanEditDoAction { get; set; }
        
        bool CanOpenGraphics { get; set; }
        
        bool CanCloseGraphics { get; set; }
        
        bool CanStartApp { get; set; }

        bool CanShutdownApp { get; set; }
        
        bool CanOpenTaskManager { get; set; }
        
        bool CanSwitchTask { get; set; }
        
        bool IsReadOnly { get; set; }
    }

    public interface IGraphicSecurity
    {
        LocalSecurityConfig CanEditDoAction { get; }
        LocalSecurityConfig CanOpenThisGraphic { get; }
        LocalSecurityConfig CanCloseThisGraphic { get; }
    }
}
