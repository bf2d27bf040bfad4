/*
 * Builds two pieces of C# source text as strings. One declares a static string field for each
 * named entry in ScreenTags.Items. The other is a using directive, returned only when a user
 * function DLL exists under Kernel.Helpers.Paths.FunctionLibraryPath. Neither method keeps state,
 * and each call rebuilds its text from the current tag list or file system.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Editors;
using ConfigSuite.Security;
using Graphics.Dialogs.Controls;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Logic;
using GBitmap = Graphics.Objects.GBitmap;
using GLabel = Graphics.Objects.GLabel;
using GLine = Graphics.Objects.GLine;
using GSymbol = Graphics.Objects.GSymbol;
using GMenu = Graphics.Objects.GMenu;
using GPolyline = Graphics.Objects.GPolyLine;
using GSlider = Graphics.Objects.GSlider;
using GButton = Graphics.Objects.GButton;
using GPolygon = Graphics.Objects.GPolygon;
using GEllipse = Graphics.Objects.GEllipse;
using GRectangle = Graphics.Objects.GRectangle;
using GCheckBox = Graphics.Objects.GCheckBox;
using GTextBox = Graphics.Objects.GTextBox;
using GComboBox = Graphics.Objects.GComboBox;
using GBrowserCtrl = Graphics.Objects.GBrowserCtrl;
using GAlarm = Graphics.Objects.GAlarm;
using GListBox = Graphics.Objects.GListBox;
using GTrend = Graphics.Objects.GTrend;
using GScatterGraph = Graphics.Objects.ChartObjects.GScatterGraph;
using GBarGraph = Graphics.Objects.ChartObjects.GBarGraph;
using GPieGraph = Graphics.Objects.ChartObjects.GPieGraph;
using GVideoPlayer = Graphics.Objects.GVideoPlayer;
using GDataGrid = Graphics.Objects.GDataGrid;
using GChart = Graphics.Objects.GTrendScottPlot;
using GDashboard = Graphics.Objects.GDashboard;
using GMatrixGrid = Graphics.Objects.GMatrixGrid;
using GRadioButton = Graphics.Objects.GRadioButton;
using GSmartMessage = Graphics.Objects.GSmartMessage;
using GDateTimePicker = Graphics.Objects.GDateTimePicker;

namespace Graphics
{
    #region doc GDocument

    public partial class GDocument : AbstractDocument, IGDocumentWrapper, Kernel.Tag.IEventHandler, IGraphicSecurity
    {
        /// <summary>
        /// Prepare a string to dynamically add users' custom properties
        /// </summary>
        private string BuildStaticDeclarations()
        {
            string tagDoc = "";

            // An empty tag list returns an empty string at once; the loop below would give the
            // same result.
            if (ScreenTags.Items.Count == 0)
            {
                return "";
            }

            foreach (var item in ScreenTags.Items)
            {
                // Entries with an empty name are skipped, because they would produce the invalid
                // declaration "static string ;".
                if (item.Name == "")
                {
                    continue;
                }

                // Names are inserted as they are, so duplicate names are repeated. For example,
                // items named A, "" and B give "static string A;\nstatic string B;\n".
                tagDoc += "static string " + item.Name + ";\n";

            }
            return tagDoc;

        }

        /// <summary>
        /// If the user function library exists,
        /// returns the using directive for it
        /// </summary>
        private string BuildUsingDirective()
        {
            var pathOfUserLibrary = System.IO.Path.Combine(Kernel.Helpers.Paths.FunctionLibraryPath, "SmartView.CustomLogic.UserFunction.dll");
            // The check runs on every call, so the result follows whether the file exists at that
            // moment. If the file is absent, the method returns an empty string and no directive
            // is added.
            if (File.Exists(pathOfUserLibrary))

                return "using SmartView;";
            else
                return "";
        }


    }

    #endregion
}
