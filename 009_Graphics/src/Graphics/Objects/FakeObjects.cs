using Editors;
using Graphics.Helpers;
using Kernel;

namespace Graphics.Objects
{
}
