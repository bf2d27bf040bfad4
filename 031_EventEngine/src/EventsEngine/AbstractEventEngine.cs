/*
 * Runs an event's action when it fires: either its logical expression or a named service passed to
 * the static RunService handlers, which all engines share. Execute reads the document's enable
 * result and checks the tag trigger for EventTagTrigger events. It then dispatches on
 * ActionTypeIndex (0 for logic, 1 for service) and logs a debug line unless it returned early.
 * AddLogics and RemoveLogics keep logic units in EvEngine.Logics.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using EventsEditor;
using EventsEditor.EventKernel;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;

namespace EventsEngine;

public abstract partial class AbstractEventEngine : IEventEngine
{
	public IEvent _ev;

	public EventsDocument _doc;

	public TimeSpan nextEvent;

	private static ExecuteService _runService;

	/// <summary>
	/// Handlers are combined or removed in a compare-and-swap retry loop, which repeats until
	/// _runService was unchanged between the read and the swap, so concurrent subscriptions are not
	/// lost.
	/// </summary>
	public static event ExecuteService RunService
	{
		add
		{
			ExecuteService executeService = _runService;
			ExecuteService executeService2;
			do
			{
				executeService2 = executeService;
				ExecuteService value2 = (ExecuteService)Delegate.Combine(executeService2, value);
				executeService = Interlocked.CompareExchange(ref _runService, value2, executeService2);
			}
			while ((object)executeService != executeService2);
		}
		remove
		{
			ExecuteService executeService = _runService;
			ExecuteService executeService2;
			do
			{
				executeService2 = executeService;
				ExecuteService value2 = (ExecuteService)Delegate.Remove(executeService2, value);
				executeService = Interlocked.CompareExchange(ref _runService, value2, executeService2);
			}
			while ((object)executeService != executeService2);
		}
	}

	public AbstractEventEngine(IEvent evt, EventsDocument doc, int position)
	{
		_ev = evt;
		new LogicalFactory();
		_doc = doc;
	}

	public IEvent Ev => _ev;

	public IDocument Document => _doc;

	public ILogicalUnit Logic => _ev.LogicalExpression;

	public EnumEventType GetType => EnumEventType.None;

	public virtual void EnableChanged()
	{
		_doc.EnableChanged();
	}

	public bool Enabled()
	{
		return _doc.EnableResult;
	}

	public virtual bool CheckCondition()
	{
		return false;
	}

	public virtual void Execute()
	{
		// When disabled, a tag-triggered event still calls CheckTrigger so OldTriggerValue keeps
		// following the tag, then returns without logging.
		if (!Enabled())
		{
			if (_ev is EventTagTrigger)
			{
				CheckTrigger();
				return;
			}
		}
		else
		{
			if (_ev.ActionTypeIndex == 0)
			{
				if (Logic == null)
				{
					return;
				}
				if (_ev is EventTagTrigger)
				{
					if (CheckTrigger())
					{
						Logic.Execute(Logic);
					}
				}
				else
				{
					Logic.Execute(Logic);
				}
			}
			else
			{
				if (_ev.ActionTypeIndex != 1)
				{
					return;
				}
				if (_runService == null || string.IsNullOrEmpty(Ev.Service))
				{
					return;
				}
				// A tag-triggered event invokes only when its trigger passes; any other event
				// invokes unconditionally.
				if (_ev is EventTagTrigger && CheckTrigger())
				{
					_runService?.Invoke(Ev.Service);
				}
				else if (!(_ev is EventTagTrigger))
				{
					_runService?.Invoke(Ev.Service);
				}
			}
		}
		LogDebug();
	}

	/// <summary>
	/// Only the first tag the enumerator yields is examined. A tag error returns false, and an
	/// empty enumeration also returns false. Member links are followed until a TagProperty is
	/// found, and a non-numeric or unresolved tag returns true. For example, with OldTriggerValue
	/// 10, value 10.4 and DeadBand 0.5, the change of 0.4 is under the dead band, so the result is
	/// false.
	/// </summary>
	private bool CheckTrigger()
	{
		TagProperty tagProperty = null;
		GeneralTagEnumerator generalTagEnumerator = new GeneralTagEnumerator(((EventTagTrigger)_ev).TagTrigger.ToString(), null);
		while (generalTagEnumerator.MoveNext())
		{
			if (generalTagEnumerator.Current.ErrorCode.Key != EnumTagStringErrors.NoError)
			{
				return false;
			}
			ITagItem item = generalTagEnumerator.Current;
			tagProperty = item.Prop as TagProperty;
			while (tagProperty == null && item.Member != null)
			{
				tagProperty = item.Member.Prop as TagProperty;
				item = item.Member;
			}
			if (tagProperty != null && (tagProperty.Type == EnumTagType.Integer || tagProperty.Type == EnumTagType.Float))
			{
				AbstractEvent abstractEvent = (AbstractEvent)_ev;
				double num = double.Parse(tagProperty.Value.ToString()) - abstractEvent.OldTriggerValue;
				// The value is stored even when the change is below the dead band, so later
				// changes are measured from the latest reading rather than the last one that
				// fired.
				abstractEvent.OldTriggerValue = double.Parse(tagProperty.Value.ToString());
				return Math.Abs(num) >= abstractEvent.DeadBand;
			}
			return true;
		}
		return false;
	}

	public virtual void Subscribe(IEngine eng, object data, int id, bool activate)
	{
	}

	public virtual void AddLogics()
	{
		// Only logic-type events (index 0) with an expression have a unit in the shared list.
		if (Ev.ActionTypeIndex != 0 || Logic == null)
		{
			return;
		}
		EvEngine.Logics.Units.Add(Logic);
	}

	public virtual void RemoveLogics()
	{
		if (Ev.ActionTypeIndex != 0 || Logic == null)
		{
			return;
		}
		EvEngine.Logics.Units.Remove(Logic);
	}

	public virtual void StopEngine()
	{
	}

	public virtual string ReasonExecuted => "";

	public void LogDebug()
	{
		if (!(Document is EventsDocument eventsDocument))
		{
			return;
		}
		// Stays -1 when the event is not in the document's serialized list.
		int arg = -1;
		if (eventsDocument.eventsList.EventsSerialization.Contains(Ev))
		{
			arg = eventsDocument.eventsList.EventsSerialization.IndexOf(Ev);
		}
		string message = string.Format(StringTable.Trigger_Engine_Debug, eventsDocument.Name, arg, ReasonExecuted);
		RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Debug, RuntimeSource.UserEvents, message);
	}

	/// <summary>
	/// Raises the shared handlers without an engine instance; does nothing when nothing is
	/// subscribed.
	/// </summary>
	public static void RaiseExecuteService(string serviceName)
	{
		_runService?.Invoke(serviceName);
	}
}
