namespace Kernel
{
}
