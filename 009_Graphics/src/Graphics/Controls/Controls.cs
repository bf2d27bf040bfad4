using ConfigSuite.ComponentSettings;
using ConfigSuite.ProjectSettings;
using ConfigSuite.StyleLinterSettings;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Controls
{ }
