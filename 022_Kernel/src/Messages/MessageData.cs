/*
 * Holds one log entry as a data-contract type: its message text, file, line, file path, editor
 * reference, severity, timestamp and exception details. It also acts as a process-wide hub of
 * static events that carry those entries to their viewers. Every constructor chains to one of
 * three root constructors, and each root sets the timestamp and the Error severity before the
 * other fields are filled in. Senders call the static on... methods, which check the LogHelper
 * pause flags and invoke any attached handlers. Receivers attach through the public events, or
 * through the Register/Unregister pairs for the private message events. CompareTo works as an
 * equality test, and Dispose drops the exception texts, file and line.
 */
#region Using Directives

using ConfigSuite;
using ConfigSuite.Log;

using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Collections.Generic;

#endregion

namespace Kernel.Messages
{
	/// <summary>
	/// A message shown in the output, build and runtime log panes.
	/// </summary>
	[DataContract(Name = "MessageData", Namespace = "Kernel.Messages")]
	public class MessageData : IComparable, IDisposable
	{
		#region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="T:MessageData" /> class.
        /// </summary>
        /// <param name="sMessage">The string message.</param>
        /// <param name="sFile">The string file.</param>
        /// <param name="line">The string line.</param>
        /// <param name="sFilePath">The string filePath.</param>
        public MessageData(string sMessage, string sFile, string line, string sFilePath)
            : this(sMessage, sFile, line)
        {
            // The chained three-string constructor has already set message, file, line, timestamp
            // and severity, so only the path is added here.
            this.m_sFilePath = sFilePath;
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="T:MessageData" /> class.
		/// </summary>
		/// <param name="sMessage">The string message.</param>
		/// <param name="sFile">The string file.</param>
		/// <param name="line">The string line.</param>
        /// <param name="sFilePath">The string filePath.</param>
		/// <param name="reference">The reference.</param>
		public MessageData(string sMessage, string sFile, string line, string sFilePath, EditorReference reference)
			: this(sMessage, sFile, line,sFilePath)
		{
			// Runs after the four-string constructor, so a reference passed here is set on top of
			// the path and line already stored.
			this.m_Reference = reference;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:MessageData" /> class.
		/// </summary>
		/// <param name="sMessage">The string message.</param>
		/// <param name="sFile">The string file.</param>
		/// <param name="reference">The reference.</param>
		public MessageData(string sMessage, string sFile, EditorReference reference)
			: this(sMessage, sFile)
		{
			// The file-path and line fields stay null on this path, because the two-string root
			// sets neither.
			this.m_Reference = reference;
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="T:MessageData" /> class.
		/// </summary>
		/// <param name="sMessage">The string message.</param>
		/// <param name="sFile">The string file.</param>
		/// <param name="line">The string line.</param>
		/// <param name="reference">The reference.</param>
		public MessageData(string sMessage, string sFile, string line, EditorReference reference)
			: this(sMessage, sFile, line)
		{
			// The file path stays null here; only the message, file, line and reference are filled
			// in.
			this.m_Reference = reference;
		}

		/// <summary>Initializes a new instance of the <see cref="T:MessageData" /> class.</summary>
		/// <param name="sMessage">The s message.</param>
		/// <param name="sFile">The s file.</param>
		/// <param name="line">The line.</param>
		/// <param name="sFilePath">The s file path.</param>
		/// <param name="ex">The ex.</param>
		/// <param name="reference">The reference.</param>
		public MessageData(string sMessage, string sFile, string line, string sFilePath, Exception ex, EditorReference reference)
			: this(sMessage, sFile, line, sFilePath, reference)
		{
			// ex must not be null, since its InnerException is read first. The message field keeps
			// sMessage; the exception's own text goes to the separate exception-message field.
			Exception inner=ex.InnerException;
			m_sExceptionMessage=ex.Message;
			m_sExceptionStackTrace=ex.StackTrace;
			while(inner != null)
			{
				// Each inner exception adds its message and its trace on new lines. For an
				// exception with one inner, the result is ex.StackTrace, newline, inner.Message,
				// newline, inner.StackTrace. A null StackTrace from an exception that was never
				// thrown concatenates as empty text.
				m_sExceptionStackTrace+="\n"+inner.Message;
				m_sExceptionStackTrace+="\n"+inner.StackTrace;
				inner=inner.InnerException;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:MessageData" /> class.
		/// </summary>
		/// <param name="sMessage">The string message.</param>
		/// <param name="sFile">The string file.</param>
		/// <param name="ex">The exception.</param>
		/// <param name="reference">The reference.</param>
		public MessageData(string sMessage, string sFile, Exception ex, EditorReference reference)
			: this(sMessage, sFile, reference)
		{
			// Same unwinding as the other exception constructors, but line and file path stay null
			// because the chain goes through the two-string root.
			Exception inner=ex.InnerException;
			m_sExceptionMessage=ex.Message;
			m_sExceptionStackTrace=ex.StackTrace;
			while(inner != null)
			{
				m_sExceptionStackTrace+="\n"+inner.Message;
				m_sExceptionStackTrace+="\n"+inner.StackTrace;
				inner=inner.InnerException;
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="T:MessageData" /> class.
		/// </summary>
		/// <param name="sMessage">The string message.</param>
		/// <param name="sFile">The string file.</param>
		/// <param name="ex">The exception.</param>
		public MessageData(string sMessage, string sFile, Exception ex)
			: this(sMessage, sFile)
		{
			// sMessage stays the displayed message; the exception's text and its flattened
			// inner-exception traces are kept separately.
			Exception inner=ex.InnerException;
			m_sExceptionMessage=ex.Message;
			m_sExceptionStackTrace=ex.StackTrace;
			while(inner != null)
			{
				m_sExceptionStackTrace+="\n"+inner.Message;
				m_sExceptionStackTrace+="\n"+inner.StackTrace;
				inner=inner.InnerException;
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="T:MessageData" /> class.
		/// </summary>
		/// <param name="sMessage">The string message.</param>
		/// <param name="sFile">The string file.</param>
		public MessageData(string sMessage,string sFile)
		{
			// DateTime.Now gives local time, taken once when the entry is built.
			this.m_dtMessageDate=DateTime.Now;
			// Every construction path ends in a root that sets Error, so a caller wanting another
			// severity must assign m_Severity afterwards.
			m_Severity=ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error;

			// A null message is stored as null and skips both suffix checks.
			if (sMessage != null)
			{
				// The two checks run in this order, and once the first appends text the message no
				// longer ends with either suffix. So at most one suffix is appended, and "X is a
				// keyword" becomes "X is a keyword and can't be used".
				if (sMessage.EndsWith("palavra-chave"))
				{
					sMessage=sMessage+" e não pode ser usada";
				}
				if (sMessage.EndsWith("keyword"))
				{
					sMessage=sMessage+" and can't be used";
				}
			}
			// Stored after the suffix checks, so the field holds the extended text.
			this.m_sMessage = sMessage;
			m_sFile=sFile;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:MessageData" /> class.
		/// </summary>
		/// <param name="ex">The exception.</param>
		/// <param name="sFile">The string file.</param>
        /// <param name="reference">The reference.</param>
		public MessageData(Exception ex, string sFile, EditorReference reference):this(ex, sFile)
        {
            // This path takes its message straight from the exception, so the keyword suffix rule
            // in the two-string root never applies.
            m_Reference = reference;
        }

		/// <summary>
		/// A message of an exception that names no file.
		/// </summary>
		public MessageData(Exception ex) : this(ex, "")
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:MessageData" /> class.
		/// </summary>
		/// <param name="ex">The exception.</param>
		/// <param name="sFile">The string file.</param>
		public MessageData(Exception ex, string sFile)
		{
			// A root constructor: it sets the timestamp and severity itself instead of chaining.
			m_dtMessageDate=DateTime.Now;
			m_Severity=ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error;

			// ex must not be null. Both the displayed message and the exception-message field take
			// ex.Message.
			Exception inner=ex.InnerException;
			this.m_sMessage = ex.Message;
			m_sFile=sFile;
			m_sExceptionMessage=ex.Message;
			m_sExceptionStackTrace=ex.StackTrace;
			// The loop follows the InnerException chain to its end, appending message then trace
			// for each level.
			while(inner != null)
			{
				m_sExceptionStackTrace+="\n"+inner.Message;
				m_sExceptionStackTrace+="\n"+inner.StackTrace;
				inner=inner.InnerException;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:MessageData" /> class.
		/// </summary>
		/// <param name="sPrefix">The string prefix.</param>
		/// <param name="ex">The exception.</param>
		/// <param name="sFile">The string file.</param>
        /// <param name="reference">The reference.</param>
        public MessageData(string sPrefix, Exception ex, string sFile, EditorReference reference):this(sPrefix, ex, sFile)
        {
            // Adds the reference after the prefix constructor has built the combined message.
            m_Reference = reference;
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="T:MessageData" /> class.
		/// </summary>
		/// <param name="sPrefix">The string prefix.</param>
		/// <param name="ex">The exception.</param>
		/// <param name="sFile">The string file.</param>
		public MessageData(string sPrefix, Exception ex, string sFile)
		{
			// A root constructor: it sets timestamp and severity itself, like the other two roots.
			m_dtMessageDate=DateTime.Now;
			m_Severity=ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error;

			Exception inner=ex.InnerException;
			m_sExceptionMessage=ex.Message;
			m_sExceptionStackTrace=ex.StackTrace;
			// The prefix and the exception text are joined with " -- ". A prefix of "Load failed"
			// and an exception text of "File not found" give "Load failed -- File not found". A
			// null prefix concatenates as empty text, leaving " -- " at the front.
			m_sMessage = sPrefix+" -- "+ex.Message;
			m_sFile=sFile;
			while(inner != null)
			{
				m_sExceptionStackTrace+="\n"+inner.Message;
				m_sExceptionStackTrace+="\n"+inner.StackTrace;
				inner=inner.InnerException;
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="T:MessageData" /> class.
		/// </summary>
		/// <param name="message">The s message.</param>
		/// <param name="file">The s file.</param>
		/// <param name="line">The line.</param>
		public MessageData(string message, string file, string line)
			: this(message, file)
		{
			// The line is kept as text, not parsed, so any value the caller passes is stored
			// unchanged.
			m_sLine = line;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:MessageData" /> class.
		/// </summary>
		/// <param name="message">The s message.</param>
		/// <param name="file">The s file.</param>
		/// <param name="line">The line.</param>
		/// <param name="ex">The ex.</param>
		public MessageData(string message, string file, string line, Exception ex)
			: this(message, file, line)
		{
			// The message, file and line come from the chained constructors; this body adds only
			// the exception texts.
			Exception inner=ex.InnerException;
			m_sExceptionMessage=ex.Message;
			m_sExceptionStackTrace=ex.StackTrace;
			while(inner != null)
			{
				m_sExceptionStackTrace+="\n"+inner.Message;
				m_sExceptionStackTrace+="\n"+inner.StackTrace;
				inner=inner.InnerException;
			}
		}

		#endregion Construction

		#region Events


		/// <summary>
		/// Signals listeners to bring the output pane forward. Fired by onOutputMessage,
		/// onOutputValidationMessages and onBuildOutputValidationMessages after their message
		/// handlers.
		/// </summary>
		public delegate void OutputShow();
		/// <summary>
		/// Backing fields like this are static, so subscriptions are shared by the whole process,
		/// not held per message.
		/// </summary>
		private static OutputShow _OutputShowEvent;
		public static event OutputShow OutputShowEvent
		{
			add
			{
				OutputShow newDelegate;
				OutputShow oldDelegate;
				// The loop reads the current list, builds a combined one, and publishes it only if
				// no other thread replaced the field in between. If another thread did,
				// CompareExchange returns the newer value, the comparison fails, and the loop
				// retries with it.
				do
				{
					oldDelegate=_OutputShowEvent;
					newDelegate=(OutputShow)System.Delegate.Combine(oldDelegate, value);
				}while(oldDelegate!=System.Threading.Interlocked.CompareExchange<OutputShow>(ref _OutputShowEvent, newDelegate, oldDelegate));
			}
			remove
			{
				OutputShow oldDelegate, newDelegate, comparand;
				// Delegate.Remove yields null once the last handler is removed, so the field
				// returns to null, which the null checks elsewhere rely on.
				do
				{
					comparand=_OutputShowEvent;
					oldDelegate=comparand;
					newDelegate=(OutputShow)System.Delegate.Remove(oldDelegate, value);
				}while(comparand!=System.Threading.Interlocked.CompareExchange<OutputShow>(ref _OutputShowEvent, newDelegate, oldDelegate));
			}
		}

		public delegate void RuntimeLoggerShow();
		private static RuntimeLoggerShow _RuntimeLoggerShowEvent;
		public static event RuntimeLoggerShow RuntimeLoggerShowEvent
		{
			add
			{
				RuntimeLoggerShow newDelegate;
				RuntimeLoggerShow oldDelegate;
				do
				{
					oldDelegate=_RuntimeLoggerShowEvent;
					newDelegate=(RuntimeLoggerShow)System.Delegate.Combine(oldDelegate, value);
				}while(oldDelegate!=System.Threading.Interlocked.CompareExchange<RuntimeLoggerShow>(ref _RuntimeLoggerShowEvent, newDelegate, oldDelegate));
			}
			remove
			{
				RuntimeLoggerShow oldDelegate, newDelegate, comparand;
				do
				{
					comparand=_RuntimeLoggerShowEvent;
					oldDelegate=comparand;
					newDelegate=(RuntimeLoggerShow)System.Delegate.Remove(oldDelegate, value);
				}while(comparand!=System.Threading.Interlocked.CompareExchange<RuntimeLoggerShow>(ref _RuntimeLoggerShowEvent, newDelegate, oldDelegate));
			}
		}

		/// <summary>
		/// Returns the combined handler list as it stands, or null when nothing is attached;
		/// callers must check for null before invoking.
		/// </summary>
		public static RuntimeLoggerShow RuntimeLoggerShowCallback
		{
			get
			{
				return _RuntimeLoggerShowEvent;
			}
		}
	
		public delegate void OutputMessage(MessageData msg);
		private static OutputMessage _OutputMessageEvent;
		/// <summary>
		/// This event is private, so outside code attaches only through RegisterOnOutputMessage and
		/// UnregisterOnOutputMessage.
		/// </summary>
		private static event OutputMessage OutputMessageEvent
		{
			add
			{
				OutputMessage newDelegate;
				OutputMessage oldDelegate;
				do
				{
					oldDelegate=_OutputMessageEvent;
					newDelegate=(OutputMessage)System.Delegate.Combine(oldDelegate, value);
				}while(oldDelegate!=System.Threading.Interlocked.CompareExchange<OutputMessage>(ref _OutputMessageEvent, newDelegate, oldDelegate));
			}
			remove
			{
				OutputMessage oldDelegate, newDelegate, comparand;
				do
				{
					comparand=_OutputMessageEvent;
					oldDelegate=comparand;
					newDelegate=(OutputMessage)System.Delegate.Remove(oldDelegate, value);
				}while(comparand!=System.Threading.Interlocked.CompareExchange<OutputMessage>(ref _OutputMessageEvent, newDelegate, oldDelegate));
			}
		}
		/// <summary>
		/// Re-registering removes any entry with the same target and method before adding. If
		/// handler A is attached and A is registered again, Unregister removes A and the add puts
		/// it back, leaving one A.
		/// </summary>
		public static void RegisterOnOutputMessage(OutputMessage handler)
		{
			if (_OutputMessageEvent == null)
			{	
				OutputMessageEvent+=handler;
			}
			else
			{
				UnregisterOnOutputMessage(handler);
				OutputMessageEvent+=handler;
			}
		}
		/// <summary>
		/// handler is dereferenced for Target and Method, so it must not be null once any handler
		/// is attached.
		/// </summary>
		public static void UnregisterOnOutputMessage(OutputMessage handler)
		{
			if (_OutputMessageEvent != null)
			{
				// GetInvocationList returns a snapshot array, so removing handlers inside the loop
				// does not disturb the iteration.
				Delegate[] delegates=_OutputMessageEvent.GetInvocationList();
				for (int i=0; i<delegates.Length; i++ )
				{
					Delegate del=delegates[i];
					// Matching is by target object and method, so two distinct delegate instances
					// wrapping the same method on the same object count as the same handler.
					if (del.Target == handler.Target && del.Method == handler.Method)
					{
						// Each matching entry in the snapshot triggers one removal, so duplicates
						// already in the list are all taken out.
						OutputMessageEvent-=handler;
					}
				}
			}
		}
	
	
	
		/// <summary>
		/// Carries a whole list of messages in one call, as sent by onOutputValidationMessages.
		/// </summary>
		public delegate void OutputMessageList(List<MessageData> msgs);
		private static OutputMessageList _OutputMessageListEvent;
		private static event OutputMessageList OutputMessageListEvent
		{
			add
			{
				OutputMessageList newDelegate;
				OutputMessageList oldDelegate;
				do
				{
					oldDelegate=_OutputMessageListEvent;
					newDelegate=(OutputMessageList)System.Delegate.Combine(oldDelegate, value);
				}while(oldDelegate!=System.Threading.Interlocked.CompareExchange<OutputMessageList>(ref _OutputMessageListEvent, newDelegate, oldDelegate));
			}
			remove
			{
				OutputMessageList oldDelegate, newDelegate, comparand;
				do
				{
					comparand=_OutputMessageListEvent;
					oldDelegate=comparand;
					newDelegate=(OutputMessageList)System.Delegate.Remove(oldDelegate, value);
				}while(comparand!=System.Threading.Interlocked.CompareExchange<OutputMessageList>(ref _OutputMessageListEvent, newDelegate, oldDelegate));
			}
		}
		public static void RegisterOnOutputMessageList(OutputMessageList handler)
		{
			// Any exception during registration is swallowed, so a failure here leaves the list as
			// it was at the point of failure, with no signal to the caller.
			try
			{
				if (_OutputMessageListEvent == null)
				{	
					OutputMessageListEvent+=handler;
				}
				else
				{
					UnregisterOnOutputMessageList(handler);
					OutputMessageListEvent+=handler;
				}
			}
			catch{}
		}
		/// <summary>
		/// Same target-and-method matching as UnregisterOnOutputMessage, but any exception is
		/// swallowed.
		/// </summary>
		public static void UnregisterOnOutputMessageList(OutputMessageList handler)
		{
			try
			{
				if (_OutputMessageListEvent != null)
				{
					Delegate[] delegates=_OutputMessageListEvent.GetInvocationList();
					for (int i=0; i<delegates.Length; i++ )
					{
						Delegate del=delegates[i];
						if (del.Target == handler.Target && del.Method == handler.Method)
						{
							OutputMessageListEvent-=handler;
						}
					}
				}
			}
			catch{}
		}
	


		public delegate void RuntimeMessage(MessageData msg);
		private static RuntimeMessage _RuntimeMessageEvent;
		private static event RuntimeMessage RuntimeMessageEvent
		{
			add
			{
				RuntimeMessage newDelegate;
				RuntimeMessage oldDelegate;
				do
				{
					oldDelegate=_RuntimeMessageEvent;
					newDelegate=(RuntimeMessage)System.Delegate.Combine(oldDelegate, value);
				}while(oldDelegate!=System.Threading.Interlocked.CompareExchange<RuntimeMessage>(ref _RuntimeMessageEvent, newDelegate, oldDelegate));
			}
			remove
			{
				RuntimeMessage oldDelegate, newDelegate, comparand;
				do
				{
					comparand=_RuntimeMessageEvent;
					oldDelegate=comparand;
					newDelegate=(RuntimeMessage)System.Delegate.Remove(oldDelegate, value);
				}while(comparand!=System.Threading.Interlocked.CompareExchange<RuntimeMessage>(ref _RuntimeMessageEvent, newDelegate, oldDelegate));
			}
		}

		/// <summary>
		/// Returns the current runtime-message handlers, or null when none are attached.
		/// </summary>
		public static RuntimeMessage RuntimeMessageCallback
		{
			get
			{
				return _RuntimeMessageEvent;
			}
		}

		/// <summary>
		/// Unlike the unregister method it calls, this method does not catch exceptions.
		/// </summary>
		public static void RegisterOnRuntimeMessage(RuntimeMessage handler)
		{
			if (_RuntimeMessageEvent == null)
			{	
				RuntimeMessageEvent+=handler;
			}
			else
			{
				UnregisterOnRuntimeMessage(handler);
				RuntimeMessageEvent+=handler;
			}
		}

		/// <summary>
		/// Swallows every exception, so a null handler or any failure leaves the subscriptions as
		/// they were.
		/// </summary>
		public static void UnregisterOnRuntimeMessage(RuntimeMessage handler)
		{
			try
			{
				if (_RuntimeMessageEvent != null)
				{
					Delegate[] delegates=_RuntimeMessageEvent.GetInvocationList();
					for (int i=0; i<delegates.Length; i++ )
					{
						Delegate del=delegates[i];
						if (del.Target == handler.Target && del.Method == handler.Method)
						{
							RuntimeMessageEvent-=handler;
						}
					}
				}
			}
			catch{}
		}
		
		
		/// <summary>
		/// Fired only by onBuildMessage, after the build message handlers.
		/// </summary>
		public delegate void BuildOutputShow();
		private static BuildOutputShow _BuildOutputShowEvent;
		public static event BuildOutputShow BuildOutputShowEvent
		{
			add
			{
				BuildOutputShow newDelegate;
				BuildOutputShow oldDelegate;
				do
				{
					oldDelegate=_BuildOutputShowEvent;
					newDelegate=(BuildOutputShow)System.Delegate.Combine(oldDelegate, value);
				}while(oldDelegate!=System.Threading.Interlocked.CompareExchange<BuildOutputShow>(ref _BuildOutputShowEvent, newDelegate, oldDelegate));
			}
			remove
			{
				BuildOutputShow oldDelegate, newDelegate, comparand;
				do
				{
					comparand=_BuildOutputShowEvent;
					oldDelegate=comparand;
					newDelegate=(BuildOutputShow)System.Delegate.Remove(oldDelegate, value);
				}while(comparand!=System.Threading.Interlocked.CompareExchange<BuildOutputShow>(ref _BuildOutputShowEvent, newDelegate, oldDelegate));
			}
		}

		/// <summary>
		/// Private, so reached only through RegisterBuildOutputMessageEvent and
		/// UnregisterBuildOutputMessageEvent.
		/// </summary>
		public delegate void BuildOutputMessage(MessageData msg);
		private static BuildOutputMessage _BuildOutputMessageEvent;
		private static event BuildOutputMessage BuildOutputMessageEvent
		{
			add
			{
				BuildOutputMessage newDelegate;
				BuildOutputMessage oldDelegate;
				do
				{
					oldDelegate=_BuildOutputMessageEvent;
					newDelegate=(BuildOutputMessage)System.Delegate.Combine(oldDelegate, value);
				}while(oldDelegate!=System.Threading.Interlocked.CompareExchange<BuildOutputMessage>(ref _BuildOutputMessageEvent, newDelegate, oldDelegate));
			}
			remove
			{
				BuildOutputMessage oldDelegate, newDelegate, comparand;
				do
				{
					comparand=_BuildOutputMessageEvent;
					oldDelegate=comparand;
					newDelegate=(BuildOutputMessage)System.Delegate.Remove(oldDelegate, value);
				}while(comparand!=System.Threading.Interlocked.CompareExchange<BuildOutputMessage>(ref _BuildOutputMessageEvent, newDelegate, oldDelegate));
			}
		}

		/// <summary>
		/// Private, so reached only through RegisterOnBuildOutputMessageList and
		/// UnregisterOnBuildOutputMessageList.
		/// </summary>
		public delegate void BuildOutputMessageList(List<MessageData> msgs);
		private static BuildOutputMessageList _BuildOutputMessageListEvent;
		private static event BuildOutputMessageList BuildOutputMessageListEvent
		{
			add
			{
				BuildOutputMessageList newDelegate;
				BuildOutputMessageList oldDelegate;
				do
				{
					oldDelegate=_BuildOutputMessageListEvent;
					newDelegate=(BuildOutputMessageList)System.Delegate.Combine(oldDelegate, value);
				}while(oldDelegate!=System.Threading.Interlocked.CompareExchange<BuildOutputMessageList>(ref _BuildOutputMessageListEvent, newDelegate, oldDelegate));
			}
			remove
			{
				BuildOutputMessageList oldDelegate, newDelegate, comparand;
				do
				{
					comparand=_BuildOutputMessageListEvent;
					oldDelegate=comparand;
					newDelegate=(BuildOutputMessageList)System.Delegate.Remove(oldDelegate, value);
				}while(comparand!=System.Threading.Interlocked.CompareExchange<BuildOutputMessageList>(ref _BuildOutputMessageListEvent, newDelegate, oldDelegate));
			}
		}
		/// <summary>
		/// Same replace-then-add rule as RegisterOnOutputMessage, keeping one entry per target and
		/// method.
		/// </summary>
		public static void RegisterOnBuildOutputMessageList(BuildOutputMessageList handler)
		{
			if (_BuildOutputMessageListEvent == null)
			{	
				BuildOutputMessageListEvent+=handler;
			}
			else
			{
				UnregisterOnBuildOutputMessageList(handler);
				BuildOutputMessageListEvent+=handler;
			}
		}
		public static void UnregisterOnBuildOutputMessageList(BuildOutputMessageList handler)
		{
			if (_BuildOutputMessageListEvent != null)
			{
				Delegate[] delegates=_BuildOutputMessageListEvent.GetInvocationList();
				for (int i=0; i<delegates.Length; i++ )
				{
					Delegate del=delegates[i];
					if (del.Target == handler.Target && del.Method == handler.Method)
					{
						BuildOutputMessageListEvent-=handler;
					}
				}
			}
		}
		
		/// <summary>
		/// Removes an existing subscription with the same target and method before adding, so a
		/// second registration does not double-deliver.
		/// </summary>
		public static void RegisterBuildOutputMessageEvent(BuildOutputMessage handler)
		{
			if (_BuildOutputMessageEvent == null)
			{	
				BuildOutputMessageEvent+=handler;
			}
			else
			{
				UnregisterBuildOutputMessageEvent(handler);
				BuildOutputMessageEvent+=handler;
			}
		}
		public static void UnregisterBuildOutputMessageEvent(BuildOutputMessage handler)
		{
			if (_BuildOutputMessageEvent != null)
			{
				Delegate[] delegates=_BuildOutputMessageEvent.GetInvocationList();
				for (int i=0; i<delegates.Length; i++ )
				{
					Delegate del=delegates[i];
					if (del.Target == handler.Target && del.Method == handler.Method)
					{
						BuildOutputMessageEvent-=handler;
					}
				}
			}

		}
		
		/// <summary>
		/// Passes the list to the build list handlers, then fires the output-show event, not the
		/// build-show event. Nothing is delivered while LogHelper.PauseOutPut is true.
		/// </summary>
		public static void onBuildOutputValidationMessages(List<MessageData> msgs)
		{
			if (LogHelper.PauseOutPut==false)
			{
				if (_BuildOutputMessageListEvent != null)
					_BuildOutputMessageListEvent(msgs);
			
				if (_OutputShowEvent != null)
					_OutputShowEvent();
			}
		}
		/// <summary>
		/// Not gated by either pause flag, so build messages are delivered even while output or
		/// logging is paused.
		/// </summary>
		public static void onBuildMessage(MessageData msg)
		{
			if (_BuildOutputMessageEvent != null)
				_BuildOutputMessageEvent(msg);
			
			if (_BuildOutputShowEvent != null)
				_BuildOutputShowEvent();
		}

		/// <summary>
		/// A public event, so handlers attach with += directly, with no register helper to prevent
		/// duplicates.
		/// </summary>
		public delegate void FindTagMessage(MessageData msg);
		private static FindTagMessage _FindTagMessageEvent;
		public static event FindTagMessage FindTagMessageEvent
		{
			add
			{
				FindTagMessage newDelegate;
				FindTagMessage oldDelegate;
				do
				{
					oldDelegate=_FindTagMessageEvent;
					newDelegate=(FindTagMessage)System.Delegate.Combine(oldDelegate, value);
				}while(oldDelegate!=System.Threading.Interlocked.CompareExchange<FindTagMessage>(ref _FindTagMessageEvent, newDelegate, oldDelegate));
			}
			remove
			{
				FindTagMessage oldDelegate, newDelegate, comparand;
				do
				{
					comparand=_FindTagMessageEvent;
					oldDelegate=comparand;
					newDelegate=(FindTagMessage)System.Delegate.Remove(oldDelegate, value);
				}while(comparand!=System.Threading.Interlocked.CompareExchange<FindTagMessage>(ref _FindTagMessageEvent, newDelegate, oldDelegate));
			}
		}

		/// <summary>
		/// Public like FindTagMessageEvent; attaching the same handler twice makes it run twice.
		/// </summary>
		public delegate void FindAllRefMessage(MessageData msg);
		private static FindAllRefMessage _FindAllRefMessageEvent;
		public static event FindAllRefMessage FindAllRefMessageEvent
		{
			add
			{
				FindAllRefMessage newDelegate;
				FindAllRefMessage oldDelegate;
				do
				{
					oldDelegate=_FindAllRefMessageEvent;
					newDelegate=(FindAllRefMessage)System.Delegate.Combine(oldDelegate, value);
				}while(oldDelegate!=System.Threading.Interlocked.CompareExchange<FindAllRefMessage>(ref _FindAllRefMessageEvent, newDelegate, oldDelegate));
			}
			remove
			{
				FindAllRefMessage oldDelegate, newDelegate, comparand;
				do
				{
					comparand=_FindAllRefMessageEvent;
					oldDelegate=comparand;
					newDelegate=(FindAllRefMessage)System.Delegate.Remove(oldDelegate, value);
				}while(comparand!=System.Threading.Interlocked.CompareExchange<FindAllRefMessage>(ref _FindAllRefMessageEvent, newDelegate, oldDelegate));
			}
		}


		/// <summary>
		/// Carries no data; it only tells listeners to clear their find results, through
		/// onClearFindDataSet.
		/// </summary>
		public delegate void ClearFindDataSet();
		private static ClearFindDataSet _ClearFindDataSetEvent;
		public static event ClearFindDataSet ClearFindDataSetEvent
		{
			add
			{
				ClearFindDataSet newDelegate;
				ClearFindDataSet oldDelegate;
				do
				{
					oldDelegate=_ClearFindDataSetEvent;
					newDelegate=(ClearFindDataSet)System.Delegate.Combine(oldDelegate, value);
				}while(oldDelegate!=System.Threading.Interlocked.CompareExchange<ClearFindDataSet>(ref _ClearFindDataSetEvent, newDelegate, oldDelegate));
			}
			remove
			{
				ClearFindDataSet oldDelegate, newDelegate, comparand;
				do
				{
					comparand=_ClearFindDataSetEvent;
					oldDelegate=comparand;
					newDelegate=(ClearFindDataSet)System.Delegate.Remove(oldDelegate, value);
				}while(comparand!=System.Threading.Interlocked.CompareExchange<ClearFindDataSet>(ref _ClearFindDataSetEvent, newDelegate, oldDelegate));
			}
		}


		/// <summary>
		/// Delivery depends on LogHelper.PauseOutPut. While it is true, the message handlers and
		/// the show handlers are both skipped, and the message is not queued.
		/// </summary>
		public static void onOutputMessage(MessageData msg)
		{
			if (LogHelper.PauseOutPut==false)
			{
					if (_OutputMessageEvent != null)
						_OutputMessageEvent(msg);
			
					if (_OutputShowEvent != null)
						_OutputShowEvent();
			}
		}
		/// <summary>
		/// The list form of onOutputMessage, with the same pause check and the show event fired
		/// after the list handlers.
		/// </summary>
		public static void onOutputValidationMessages(List<MessageData> msgs)
		{
			if (LogHelper.PauseOutPut==false)
			{
				if (_OutputMessageListEvent != null)
					_OutputMessageListEvent(msgs);
			
				if (_OutputShowEvent != null)
					_OutputShowEvent();
			}
		}
		/// <summary>
		/// The whole body is wrapped in a catch-all, so an exception thrown by a handler stops the
		/// remaining handlers without reaching the caller.
		/// </summary>
		public static void onRuntimeMessage(MessageData msg)
		{
			try
			{
                // Checks PauseLog, not the PauseOutPut flag the output methods use.
                if (LogHelper.PauseLog == false)
                {
				    if (_RuntimeMessageEvent != null)
				    {
					    // A null message skips the message handlers, but the show handlers below
					    // still fire.
					    if (msg != null)
						    _RuntimeMessageEvent(msg);
				    }
				    if (_RuntimeLoggerShowEvent != null)
				    {
					    _RuntimeLoggerShowEvent();
				    }
                }
			}catch{}
		}
		/// <summary>
		/// Not gated by any pause flag; it fires only when at least one handler is attached.
		/// </summary>
		public static void onFindTagMessage(MessageData msg)
		{
			if (_FindTagMessageEvent != null)
				_FindTagMessageEvent(msg);
		}
		public static void onFindAllRefMessage(MessageData msg)
		{
			if (_FindAllRefMessageEvent != null)
				_FindAllRefMessageEvent(msg);
		}
		/// <summary>
		/// Fires the clear signal with no pause check.
		/// </summary>
		public static void onClearFindDataSet()
		{
			if (_ClearFindDataSetEvent != null)
				_ClearFindDataSetEvent();
		}
		#endregion Events

		#region Data

		/// <summary>
		/// The DataMember names give the serialized element names, so renaming a field does not
		/// change the stored format, but changing a Name does.
		/// </summary>
		[DataMember(Name = "MessageDate")]
		/// <summary>
		/// MessageDate
		/// </summary>
		public  DateTime m_dtMessageDate;

		/// <summary>
		/// May hold a keyword suffix or a "prefix -- " form added by the constructors, and may be
		/// null.
		/// </summary>
		[DataMember(Name = "Message")]
		/// <summary>
		/// Message
		/// </summary>
		public  string m_sMessage;

		/// <summary>
		/// No shown constructor assigns this, so it keeps the default enum value unless set
		/// afterwards.
		/// </summary>
		[DataMember(Name = "Type")]
		/// <summary>
		/// Type
		/// </summary>
		public  MessageType m_Type;

		/// <summary>
		/// Set to an empty string by the exception-only constructor.
		/// </summary>
		[DataMember(Name = "File")]
		/// <summary>
		/// File
		/// </summary>
		public  string m_sFile;

        /// <summary>
        /// Filled only by the constructors that take sFilePath; otherwise null.
        /// </summary>
        [DataMember(Name = "FilePath")]
        
        /// <summary>
        /// FilePath
        /// </summary>
        public string m_sFilePath;

		/// <summary>
		/// Takes part in CompareTo through EditorReference.Equals.
		/// </summary>
		[DataMember(Name = "Reference")]
		/// <summary>
		/// Reference
		/// </summary>
		public  EditorReference m_Reference;

		/// <summary>
		/// Every constructor sets this to Error.
		/// </summary>
		[DataMember(Name = "Severity")]
		/// <summary>
		/// Severity
		/// </summary>
		public  ConfigSuite.ProjectSettings.LogLevel.MessageSeverity m_Severity;

		/// <summary>
		/// Null unless a constructor taking a line is used.
		/// </summary>
		[DataMember(Name = "Line")]
		/// <summary>
		/// Line
		/// </summary>
		public  string m_sLine;

		/// <summary>
		/// Holds the outermost exception's text only; inner exception texts go into the stack-trace
		/// field.
		/// </summary>
		[DataMember(Name = "ExceptionMessage")]
		/// <summary>
		/// ExceptionMessage
		/// </summary>
		public  string m_sExceptionMessage;

		/// <summary>
		/// The outer trace followed by each inner exception's message and trace, separated by
		/// newlines.
		/// </summary>
		[DataMember(Name = "ExceptionStackTrace")]
		/// <summary>
		/// ExceptionStackTrace
		/// </summary>
		public  string m_sExceptionStackTrace;

		#endregion Data
		#region IComparable

		/// <summary>
		/// Only returns 0 or 1: 0 when message, file, line, reference and severity all match, and 1
		/// otherwise, including for null or non-MessageData input. It therefore works as an
		/// equality test, not as an ordering. Date, file path, type and exception texts are
		/// ignored.
		/// </summary>
		public int CompareTo(object obj)
		{
			MessageData m = obj as MessageData;
			if (m == null) return 1;

			// The message is compared with string.Equals, so a null message matches only a null
			// message on the other side.
			if (!string.Equals(m_sMessage, m.m_sMessage))
				return 1;
			// Two null files count as equal; a null on one side only counts as a mismatch. The
			// same rule applies to line and reference below.
			if (m_sFile != null)
			{
				if (!m_sFile.Equals(m.m_sFile))
					return 1;
			}
			else if (m.m_sFile != null) return 1;
			if (m_sLine != null)
			{
				if (!m_sLine.Equals(m.m_sLine))
					return 1;
			}
			else if (m.m_sLine != null) return 1;
			if (m_Reference != null)
			{
				if (!m_Reference.Equals(m.m_Reference))
					return 1;
			}
			else if (m.m_Reference != null) return 1;

			// Severity is compared last, so entries with identical text and location still differ
			// if their severities differ.
			if (!m_Severity.Equals(m.m_Severity)) return 1;

			return 0;
		}

		#endregion IComparable

		#region IDisposable Members

		/// <summary>
		/// Passes true, so the text fields below are cleared.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// The clearing in Dispose(bool) happens only while this is false.
		/// </summary>
		private bool disposed=false;
		/// <summary>
		/// Releases the message texts held by this instance.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if(disposed==false)
			{
				if (disposing)
				{
					// Only the exception texts, file and line are cleared; message, file path,
					// reference, date and severity stay readable after Dispose.
					m_sExceptionMessage=null;
					m_sExceptionStackTrace=null;
					m_sFile=null;
					m_sLine=null;
				}
			}
		}

		#endregion
	}
}
