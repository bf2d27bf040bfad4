using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace WPFHelpers.Compilers
{
    public partial class CsToJsObject : IDisposable
    {
    }
}
