using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace EventsEditor.Controls
{
	/// <summary>
	/// This type exposes a corresponding to the Event that has
	/// an Expression.
	/// Mainly this allows us to dispaly Event.Expression's content with
	/// green (valid) or red (invalid), then errors can be presented
	/// using Error to explain the error.
	/// </summary>
	public class EventExpressionWrapper : WrapperAutomationModel, INotifyPropertyChanged, INotifyPropertyChanging, IDataErrorInfo
	{
		// ------------------------------------------------------------------
		public IEvent Event => m_Event;

		// ------------------------------------------------------------------
		public EventExpressionWrapper(IEvent evt, EventsView view)
		{
			m_Event = evt;
			mView = view;

			// A null expression becomes "" so the getter and the equality check in the setter
			// always see a string.
			if(m_Event.Expression == null)
				m_Event.Expression = "";

			// Validation on creation runs on its own STA thread, so the constructor returns before
			// the checker finishes and Error may still be empty right after construction.
			Thread thread = new(threadValidateExpression);
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		// ------------------------------------------------------------------
		/// <summary>
		/// Validate whether or not the expression entered is an ActionManager
		/// script
		/// </summary>
		private void threadValidateExpression()
		{
			ValidateExpression();
		}

		// ------------------------------------------------------------------
		/// <summary>
		/// Validates whether or not the expression can be rendered valid by the
		/// ActionManager's code. In the event the string is already filled with
		/// an error then there's no reason to check.
		/// </summary>
		public void ValidateExpression()
		{
			// if the string is already an error, then avoid re-validaitng because expressions which
			// appear right can alter the code of Event.Expression
			if(String.IsNullOrEmpty(m_Event.ErrorMessageExpression) == false)
			{
				// A stored message is taken once and then cleared, so the next call to
				// ValidateExpression runs the checker instead of reusing it.
				m_sError = m_Event.ErrorMessageExpression;
				m_Event.ErrorMessageExpression = "";
			}
			else
			{
				// Document name is passed to the checker, with "Triggers" whenever there is no
				// view or the view has no document.
				m_sError = ValidateCodeEvent(EventExpressionTrigger, mView?.Document == null ? "Triggers" : mView.Document.Name);
				m_Event.ErrorMessageExpression = m_sError;
			}

			if(String.IsNullOrEmpty(m_sError) == false)
				m_Event.HasErrorExpression = true;
			else
				m_Event.HasErrorExpression = false;
		}

		#region Event Expression (ActionTxtBlck)
		// ------------------------------------------------------------------
		public string EventExpressionTrigger
		{
			get
			{
				if(m_Event.Expression != null)
					return m_Event.Expression;
				return "";
			}
			set
			{
				string eventActionTxtBlck;
				if(value == null)
					eventActionTxtBlck = "";
				else
					eventActionTxtBlck = value;
				
				// Null and "" count as the same text here, so setting null on an empty expression
				// raises no change events.
				if(String.Compare(eventActionTxtBlck, EventExpressionTrigger) == 0)
					return;
				
				// The changing name differs from the changed names raised below.
				SetChanging("ExpressionTrigger");
				
				// validation the expression if it's a change
				m_sError = ValidateCodeEvent(value, mView?.Document == null ? "Triggers" : mView.Document.Name);
				m_Event.ErrorMessageExpression = m_sError;
				
				if(String.IsNullOrEmpty(m_sError) == false)
					m_Event.HasErrorExpression = true;
				else
					m_Event.HasErrorExpression = false;
				
				// Expression is stored after validation, so HasErrorExpression already matches the
				// new text when the change events fire.
				m_Event.Expression = value;
				// TriggerAction is read back through the getter, so it gets "" rather than null.
				m_Event.TriggerAction = EventExpressionTrigger;
				SetChanged("EventActionTxtBlck");
				
				// force a change
				SetChanged("EventExpressionTrigger");
			}
		}

		// ------------------------------------------------------------------
		public event PropertyChangedEventHandler PropertyChanged = default!;
		/// <summary>
		/// Tells the caller that something has changed.
		/// </summary>
		/// <param name="name"></param>
		private void SetChanged(string name)
		{
			// With no subscribers the event is null despite its initializer, so it is checked
			// before raising.
			if (PropertyChanged == null)
				return;

			var e = new PropertyChangedEventArgs(name);
			PropertyChanged(this, e);
		}
		#endregion

		#region SetChanging
		// ------------------------------------------------------------------
		public event PropertyChangingEventHandler PropertyChanging = default!;
		/// <summary>
		/// Tells the caller that something is about to change
		/// </summary>
		/// <param name="name"></param>
		private void SetChanging(string name)
		{
			if (PropertyChanging == null)
				return;
			
			PropertyChanging(this, new PropertyChangingEventArgs(name));
		}
		#endregion

		#region IDataErrorInfo
		// ------------------------------------------------------------------
		[Browsable(false)]
		public string Error
		{
			[SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "this is a string, and the value is only non empty if there's an error.")]
			get => m_sError;
		}
		#endregion

		#region Events
		/// <summary>
		/// The checker returns an error message for the code, and null or "" means the code is
		/// valid.
		/// </summary>
		public delegate string ValidateCodeHandler(string sCode, string sDocName);

		private EventsView mView;

		/// <summary>
		/// Gets the check expression called build in the next event up in the ladder/document
		/// </summary>
		public static event ValidateCodeHandler ValidateCodeEvent = default!;
		#endregion

		private IEvent m_Event;

		private string m_sError = "";

		#region Error Message
		/// <summary>
		/// Only EventExpressionTrigger reports an error, and every other column returns "".
		/// </summary>
		public string this[string columnName]
			=> columnName != "EventExpressionTrigger" ? "" : m_sError;
		#endregion

		#region Automation
		/// <summary>
		/// Gets the Automation ID for accessing this expression: eg. 3TxtEventExpression
		/// </summary>
		public string TextEventExpressionAutomationId
			=> ItemIndex + "TxtEventExpression";

		/// <summary>
		/// Gets the automation ID for accessing the edit button for this expression: eg. 3BtnEventExpression
		/// </summary>
		public string ButtonEventExpressionAutomationId 
			=> ItemIndex + "BtnEventExpression";
		#endregion
	}
}
