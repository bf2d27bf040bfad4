#region Using directives

using System;
using System.Threading.Tasks;
using ConfigSuite.RuntimeConfiguration;
using Tag = Kernel.Tag;
using Graphics.Objects.ItemObjects;
using WPFHelpers.Controls;

using System.ComponentModel;
using System.Drawing.Design;

using TimersTimer = System.Timers.Timer;

#endregion

namespace Graphics.Objects
{
	public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Tag.IEventHandler, Properties.INumberOfDecimals
	{
		#region stuff

#if false // repeat of MultiTagViewer.16.cs
		//************************************************************************************************************************

		[BrowsableAttribute( false )]
		public int LastSelectedGridIndex
		{
			get { return columnCount; }
			set { columnCount = value; }
		}

		//******************************************************************************************************************************

		public void VerifyColumnsFields()
		{
			try
			{
				if( config is not null )
				{
					foreach( var _config in config.ColumnsFields )
					{
						// Only items that report an error and are script items are rebuilt; items
						// without errors are left untouched.
						if( _config.GraphicObject is not null && _config.GraphicObject.HasError && _config.GraphicObject is AbstractItemGraphicObject iscriptObject )
						{
							// The owner and screen are set before the container is reloaded, so
							// the reload sees the current parent.
							_config.GraphicObject.ParentDocument = ParentDocument;
							_config.GraphicObject.ParentObject = this;

							_config.GraphicObject.CleanContainer();
							_config.GraphicObject.LoadContainer();

							// Each mouse event is validated again only when it exists and still
							// reports an error.
							if( iscriptObject.MouseDown is not null && iscriptObject.MouseDown.HasError )
							{
								iscriptObject.MouseDown.ValidateCodeByEvent();
							}

							if( iscriptObject.MouseUp is not null && iscriptObject.MouseUp.HasError )
							{
								iscriptObject.MouseUp.ValidateCodeByEvent();
							}

							if( iscriptObject.MouseWhile is not null && iscriptObject.MouseWhile.HasError )
							{
								iscriptObject.MouseWhile.ValidateCodeByEvent();
							}

							if( iscriptObject.MouseDoubleClick is not null && iscriptObject.MouseDoubleClick.HasError )
							{
								iscriptObject.MouseDoubleClick.ValidateCodeByEvent();
							}
						}
					}
				}
			}
			catch( Exception ex )
			{
				// Errors are logged only at runtime; otherwise they are swallowed.
				if( Program.IsRuntime )
				{
					Kernel.Helpers.RuntimeLogger.Log( ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.View, ex );
				}
			}
		}
#endif

		//******************************************************************************************************************************
		#endregion

		#region TimerBinding

		private void OnRefreshTimerElapsed( object sender, System.Timers.ElapsedEventArgs e )
		{
			// A new refresh task is started only while graphics threads are not being aborted.
			if( !Program.AbortAllGraphicsThreads )
			{
				refreshTask = Task.Run( RefreshFromDataSource );
			}
		}

		#endregion

		#region Columns initialization

		private void InitializeColumnsOnLoad( object sender, EventArgs e )
		{
			if( !disposed )
			{
				// If the grid is not loaded yet, the index and last-column sizing wait for its
				// Loaded event; removing the handler before adding it keeps repeated calls from
				// attaching it twice.
				if( !dataGrid.IsLoaded )
				{
					dataGrid.Loaded -= MultiTagViewer_Loaded;
					dataGrid.Loaded += MultiTagViewer_Loaded;
				}
				else
				{
					// Once the grid is loaded, the selected index is read from the expression
					// text; if it is not a plain integer, TryParse leaves columnCount at 0.
					int.TryParse( selectedArrayIndex.Expression, out columnCount );

					ResizeLastColumn();
				}

				// Colours are applied on every call, loaded or not, and each column's position is
				// passed as its index.
				for( var i = 0; i < Config.ColumnsFields.Count; i++ )
				{
					ApplyColors( Config.ColumnsFields[i], i );
				}
			}
		}

		//******************************************************************************************************************************
		#endregion
	}
}
