using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel.Helpers;
using Kernel.Messages;
using ScriptRuntime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace ScriptGroupingWrappers
{
    /// <summary>
    /// This class <c>ScriptGrouping</c> contains all extra properties defined in <c>IGrouping</c> 
    /// Use this class  in scripts as wrapper for the GGrouping class
    /// </summary>
    internal class ScriptGrouping : RotatableScriptObject, IGrouping
    {
        private readonly GGrouping _grouping;

        /// <summary>
        /// Instantiate a new wrapper around the matching grouping object
        /// </summary>
        /// <param name="gObject">Object to be wrapped</param>
        public ScriptGrouping(GGrouping gObject) : base(gObject)
        {
            _grouping = gObject;
        }


        /// <summary>
        /// Get or set Width of the grouping. Setting it is not supported and only logs a warning
        /// </summary>
        public double Width
        {
            get
            {
                try
                {
                    // If Component is not a Canvas or is null, the cast throws and 0 is returned.
                    // An unset WPF Width reads as NaN, not 0.
                    return _grouping.Component.Dispatcher.Invoke(() => ((Canvas)_grouping.Component).Width);
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            // The value is ignored and the size stays unchanged.
            set => RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.Script, StringTable.Description_Set_Grouping);
        }

        /// <summary>
        /// Get or set Height of the grouping. Setting it is not supported and only logs a warning
        /// </summary>
        public double Height
        {
            get
            {
                try
                {
                    return _grouping.Component.Dispatcher.Invoke(() => ((Canvas)_grouping.Component).Height);
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            set => RuntimeLogger.Log(MessageSeverity.Warning, RuntimeSource.Script, StringTable.Description_Set_Grouping);
        }

        /// <summary>
        /// Get the children elements of this grouping
        /// </summary>
        public List<IAbstractGObject> Children
        {
            get
            {
                // A new list is built on each read, so adding or removing items does not change
                // the grouping.
                var ret = new List<IAbstractGObject>();
                foreach (var child in _grouping.Children)
                    ret.Add(child.getScriptWrapperObject());

                return ret;
            }
        }

        #region Utilities

        /// <summary>
        /// Get or set grouping isEnabled property
        /// </summary>
        public override bool IsEnabled
        {
            get => base.IsEnabled;
            set
            {
                // Dispatcher.Invoke runs the change synchronously on the thread that owns the
                // component, so scripts on other threads can call this, and it returns only after
                // the change is applied.
                _grouping.Component.Dispatcher.Invoke(() =>
                {
                    // Any failure is swallowed, for example a child whose Component is not a
                    // UIElement. Children before the failing one are already changed and later
                    // ones keep their old state.
                    try
                    {
                        _grouping.Component.IsEnabled = value;
                        foreach (var gObject in _grouping.Children)
                            ((AbstractGObject)gObject).Component.IsEnabled = value;
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Get or set grouping isVisible property
        /// </summary>
        public override bool IsVisible
        {
            // Only the group's own component is read. Hidden and Collapsed both give false.
            get => _grouping.Component.Dispatcher.Invoke(() => _grouping.Component.Visibility == Visibility.Visible);
            set
            {
                _grouping.Component.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // Children are forced to the group's state, so showing the group also
                        // shows children that had been hidden on their own. Hiding uses Collapsed,
                        // which frees the layout space.
                        if (value)
                        {
                            _grouping.Component.Visibility = Visibility.Visible;


                            foreach (var gObject in _grouping.Children)
                                ((AbstractGObject)gObject).Component.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            _grouping.Component.Visibility = Visibility.Collapsed;
                            foreach (var gObject in _grouping.Children)
                                ((AbstractGObject)gObject).Component.Visibility = Visibility.Collapsed;
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        #endregion
    }
}
