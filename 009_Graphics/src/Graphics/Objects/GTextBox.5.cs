/*
 * Tears down a text-box graphic object: Dispose detaches this object's change handlers from its
 * expression properties, expression holder, observed properties and range property, disposes each
 * one that is set and nulls its field, then clears the host panel and unhooks the WPF text box
 * events before handing off to the base class. A disposed flag makes later calls return at once.
 * Two small helpers set the text box's read-only state from the permission handler and empty the
 * host panel on the calling thread.
 */
namespace Graphics.Objects
{
	public partial class GTextBox : Graphics.Objects.AbstractGObjectWithActionRotatable, Graphics.Objects.Properties.INumberOfDecimals, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.IScriptSetText
	{
		/// <summary>
		/// Managed cleanup runs only when disposing is true, while base.Dispose runs in both cases.
		/// The flag is set only after base.Dispose returns, so a second call skips everything,
		/// including the base.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposed)
			{
				return;
			}
			if (disposing)
			{
				if (firstExpressionProperty != null)
				{
					// A property may hold no Expression, hence the null check; handlers on the
					// inner expression are removed before the property's own handlers, and only
					// then is the property disposed and its field cleared.
					if (firstExpressionProperty.Expression != null)
					{
						firstExpressionProperty.Expression.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
						firstExpressionProperty.Expression.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
					}
					firstExpressionProperty.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
					firstExpressionProperty.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
					firstExpressionProperty.Dispose();
					firstExpressionProperty = null;
				}
				if (secondExpressionProperty != null)
				{
					if (secondExpressionProperty.Expression != null)
					{
						secondExpressionProperty.Expression.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
						secondExpressionProperty.Expression.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
					}
					secondExpressionProperty.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
					secondExpressionProperty.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
					secondExpressionProperty.Dispose();
					secondExpressionProperty = null;
				}
				if (thirdExpressionProperty != null)
				{
					if (thirdExpressionProperty.Expression != null)
					{
						thirdExpressionProperty.Expression.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
						thirdExpressionProperty.Expression.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
					}
					thirdExpressionProperty.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
					thirdExpressionProperty.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
					thirdExpressionProperty.Dispose();
					thirdExpressionProperty = null;
				}
				// Besides the two change handlers, the holder also carries the AcceptExpression
				// callback, which must be removed too or the holder would keep calling back into
				// this object.
				if (expressionHolder != null)
				{
					expressionHolder.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
					expressionHolder.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
					expressionHolder.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
					expressionHolder.Dispose();
					expressionHolder = null;
				}
				// The nine observed properties get identical treatment; each has its own null
				// check, so any subset of them may be unset.
				if (firstObservedProperty != null)
				{
					firstObservedProperty.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
					firstObservedProperty.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
					firstObservedProperty.Dispose();
					firstObservedProperty = null;
				}
				if (secondObservedProperty != null)
				{
					secondObservedProperty.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
					secondObservedProperty.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
					secondObservedProperty.Dispose();
					secondObservedProperty = null;
				}
				if (thirdObservedProperty != null)
				{
					thirdObservedProperty.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
					thirdObservedProperty.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
					thirdObservedProperty.Dispose();
					thirdObservedProperty = null;
				}
				if (fourthObservedProperty != null)
				{
					fourthObservedProperty.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
					fourthObservedProperty.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
					fourthObservedProperty.Dispose();
					fourthObservedProperty = null;
				}
				if (fifthObservedProperty != null)
				{
					fifthObservedProperty.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
					fifthObservedProperty.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
					fifthObservedProperty.Dispose();
					fifthObservedProperty = null;
				}
				if (sixthObservedProperty != null)
				{
					sixthObservedProperty.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
					sixthObservedProperty.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
					sixthObservedProperty.Dispose();
					sixthObservedProperty = null;
				}
				if (seventhObservedProperty != null)
				{
					seventhObservedProperty.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
					seventhObservedProperty.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
					seventhObservedProperty.Dispose();
					seventhObservedProperty = null;
				}
				if (eighthObservedProperty != null)
				{
					eighthObservedProperty.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
					eighthObservedProperty.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
					eighthObservedProperty.Dispose();
					eighthObservedProperty = null;
				}
				if (ninthObservedProperty != null)
				{
					ninthObservedProperty.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
					ninthObservedProperty.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
					ninthObservedProperty.Dispose();
					ninthObservedProperty = null;
				}
				// MaxExpr and MinExpr are dereferenced without a null check, so they must exist
				// whenever rangeProperty does; only their changed handler is removed, as no
				// changing handler is unregistered on them.
				if (rangeProperty != null)
				{
					rangeProperty.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
					rangeProperty.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(ProcessPropertyChanging));
					rangeProperty.MaxExpr.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
					rangeProperty.MinExpr.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(ProcessPropertyChanged));
					rangeProperty.Dispose();
					rangeProperty = null;
				}
				if (hostPanel != null)
				{
					// Child removal is queued with BeginInvoke so it runs on the panel's own UI
					// thread, asynchronously and possibly after Dispose has returned. If that
					// thread is not alive and running, nothing is queued and the children stay
					// attached.
					if (hostPanel.Dispatcher.Thread.IsAlive && hostPanel.Dispatcher.Thread.ThreadState == System.Threading.ThreadState.Running)
					{
						// The lambda captures this local copy because hostPanel is set to null
						// just below, before the queued work runs.
						var panel = hostPanel;
						hostPanel.Dispatcher.BeginInvoke(new System.Action(() =>
						{
							// Removing index 0 until Count reaches 0 empties the collection; for
							// example, three children take three passes.
							while (panel.Children.Count > 0)
							{
								System.Windows.UIElement child = panel.Children[0];
								panel.Children.Remove(child);
							}
						}));
					}
					// The field is cleared whether or not removal was queued.
					hostPanel = null;
				}
				if (pendingReference != null)
				{
					pendingReference = null;
				}
				if (textBox != null)
				{
					// Removing with a newly built delegate works because delegates compare equal
					// when their target and method match.
					textBox.PreviewMouseLeftButtonDown -= new System.Windows.Input.MouseButtonEventHandler(TextBox_PreviewMouseLeftButtonDown);
					textBox.GotKeyboardFocus -= new System.Windows.Input.KeyboardFocusChangedEventHandler(TextBox_GotKeyboardFocus);
					textBox.PreviewKeyDown -= new System.Windows.Input.KeyEventHandler(PreviewKeyDown);
					// The style is cleared before the reference is dropped.
					textBox.Style = null;
					textBox = null;
				}
			}
			base.Dispose(disposing);
			// Set after the base call, so an exception thrown in cleanup leaves the flag false.
			disposed = true;
		}

		private void UpdateReadOnlyState()
		{
			// The read-only state comes solely from the permission handler; textBox must be
			// non-null, so calling this after Dispose throws a NullReferenceException.
			textBox.IsReadOnly = Kernel.Security.PermissionHandler.IsReadOnly();
		}

		private void ClearPanelChildren()
		{
			// Does nothing when there is no panel, including after Dispose has cleared it.
			if (hostPanel == null)
			{
				return;
			}
			// Unlike Dispose, this removes children directly on the caller's thread with no
			// dispatcher hop, so the caller must already be on the panel's thread.
			while (hostPanel.Children.Count > 0)
			{
				System.Windows.UIElement child = hostPanel.Children[0];
				hostPanel.Children.Remove(child);
			}
		}
	}
}
