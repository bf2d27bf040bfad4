/*
 * Wraps a GGroupScreen so scripts can read its current screen, get and set its size, and reach the
 * wrapped object. Size reads return 0 when the wrapped object is missing or throws. Size writes
 * run on the component's dispatcher. They grow an IGWindow hosted inside a ScrollViewer when the
 * new size is larger, then store the size and overwrite any bound expression text with the new
 * value. Exceptions raised during a write are swallowed.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace Graphics.Objects.ScriptObjects
{
    public class ScriptGroupScreen : ScriptAbstracGObject, IGroupScreen, IAbstractGObject
    {
        #region Private properties

        /// <summary>
        /// Typed reference to the same object handed to the base constructor, kept so
        /// group-specific members are reachable without casting.
        /// </summary>
        GGroupScreen _super;

        #endregion

        #region Constructor

        public ScriptGroupScreen( GGroupScreen gObject ) : base( gObject )
        {
            _super = gObject;
        }

        #endregion

        #region Public methods

        public string GetCurrentScreen()
        {
            return _super.GetCurrentScreen();
        }

        #endregion

        #region Public properties

        public double Width
        {
            get
            {
                // A missing wrapped object reads as zero width instead of throwing.
                if ( _super == null )
                    return 0;

                try
                {
                    return _super.Size._Width;
                }
                catch ( Exception ) { }

                return 0;
            }
            set
            {
                // Dispatcher.Invoke runs the change synchronously on the thread that owns the
                // component, so the setter returns only after the UI has been updated.
                _super.Component.Dispatcher.Invoke( () =>
                {
                    try
                    {
                        if ( _super.ContentControl != null )
                        {
                            var scrollViewer = _super.ContentControl.Content as ScrollViewer;
                            if ( scrollViewer != null )
                            {
                                var group = scrollViewer.Content as IGWindow;
                                if ( group != null )
                                {
                                    // The inner window only ever grows: with an inner width of
                                    // 800, setting 600 leaves it at 800, while setting 1000 raises
                                    // it to 1000 and the scroll viewer scrolls the overflow.
                                    if ( value > group.Width )
                                    {
                                        group.Width = value;
                                    }
                                }
                            }
                        }
                        _super.Size._Width = value;
                        // When the width is bound to a logical expression, its text is replaced by
                        // the literal value, for example 1000 becomes "1000".
                        if ( _super.Size._WidthTag.LogicalExpr != null )
                        {
                            _super.Size._WidthTag.Expression = value.ToString();
                        }
                    }
                    catch ( Exception ) { }
                } );
            }
        }

        public double Height
        {
            get
            {
                if ( _super == null )
                    return 0;

                try
                {
                    return _super.Size._Height;
                }
                catch ( Exception ) { }

                return 0;
            }
            set
            {
                // Mirrors the Width setter for the vertical dimension.
                _super.Component.Dispatcher.Invoke( () =>
                {
                    try
                    {
                        if ( _super.ContentControl != null )
                        {
                            var scrollViewer = _super.ContentControl.Content as ScrollViewer;
                            if ( scrollViewer != null )
                            {
                                var group = scrollViewer.Content as IGWindow;
                                if ( group != null )
                                {
                                    if ( value > group.Height )
                                    {
                                        group.Height = value;
                                    }
                                }
                            }
                        }
                        _super.Size._Height = value;
                        if ( _super.Size._HeightTag.LogicalExpr != null )
                        {
                            _super.Size._HeightTag.Expression = value.ToString();
                        }
                    }
                    catch ( Exception ) { }
                } );
            }
        }

        /// <summary>
        /// Gives scripts direct access to the wrapped group object.
        /// </summary>
        public GGroupScreen Screen
        {
            get { return _super; }
        }

        #endregion
    }
}
