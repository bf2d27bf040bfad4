using ConfigSuite.ProjectSettings;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Controls
{ }
