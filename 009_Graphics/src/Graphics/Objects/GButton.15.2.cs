#region using

using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

#endregion

namespace Graphics.Objects;

public partial class GButton : AbstractGObjectWithActionRotatable, INumberOfDecimals, IEventHandler, IExpandProperty, IScriptSetText
{
	/// <summary>
	/// Press and release handler: false starts the hold timer and runs press logic, true stops the
	/// timer and runs release logic.
	/// </summary>
	private void UpdateRefreshState(bool released)
	{
		if (released)
		{
			Timer timer = _timer;
			if (timer != null)
			{
				// The timer is disposed on release so hold logic stops repeating once the button
				// is let go.
				timer.Dispose();
				_timer = null;
			}
			if (MouseUp != null && MouseUp.LogicalUnit != null)
			{
				if (!MouseUp.LogicalUnit.IsSubscribed)
				{
					MouseUp.LogicalUnit.Subscribe(_engine, this, GetLogicID(MouseUp.LogicalUnit), activate: true);
				}
				MouseUp.LogicalUnit.Execute(MouseUp.LogicalUnit);
			}
			return;
		}
		if (MouseWhile != null && MouseWhile.LogicalUnit != null)
		{
			// Any earlier timer is disposed first so a second press never leaves two timers
			// firing.
			if (_timer != null)
			{
				_timer.Dispose();
			}
			_timer = new Timer(OnRefreshTick);
			// The first tick comes 300 ms after the press, then every 300 ms.
			_timer.Change(300, 300);
		}
		// Press logic is skipped while a key is already held.
		if (MouseDown != null && MouseDown.LogicalUnit != null && !isKeyHeld)
		{
			if (!MouseDown.LogicalUnit.IsSubscribed)
			{
				MouseDown.LogicalUnit.Subscribe(_engine, this, GetLogicID(MouseDown.LogicalUnit), activate: true);
			}
			MouseDown.LogicalUnit.Execute(MouseDown.LogicalUnit);
		}
	}

	private void OnRefreshTick(object state)
	{
		// Ticks run on a thread-pool thread, so work is marshalled to the component's dispatcher
		// and skipped after disposal.
		if (!disposed && Component != null && Component.Dispatcher != null)
		{
            Component.Dispatcher.Invoke(UpdateMouseWhileSubscription);
		}
	}

#if false // repeat of GButton.14.cs
	private DictionaryOfScreenTags GetScreenTags()
	{
		if (ParentDocument != null)
		{
			return ParentDocument.ScreenTags;
		}
		// Without a parent document an empty dictionary is returned, so callers never get null.
		return new DictionaryOfScreenTags();
	}
#endif
}
