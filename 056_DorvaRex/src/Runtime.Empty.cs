namespace DorvaRex
{
    public partial class Runtime
    {
    }
}
