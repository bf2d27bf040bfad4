using System;
using System.ComponentModel;
using System.Threading;

using Kernel.Helpers;

using WPFHelpers.Controls;
using WPFHelpers.Guide;

namespace Editors;

public partial class AbstractPropertyContainer : IPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, IHelpIndex, IDisposable, IGuide
{
    public event PropertyChangedEventHandler PropertyChanged
    {
        // Lock-free add: retries the combine until no other thread has replaced the delegate
        // between the read and the exchange.
        add
        {
            PropertyChangedEventHandler propertyChangedEventHandler = _propertyChanged;
            PropertyChangedEventHandler propertyChangedEventHandler2;
            do
            {
                propertyChangedEventHandler2 = propertyChangedEventHandler;
                PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
                propertyChangedEventHandler = Interlocked.CompareExchange(ref _propertyChanged, value2, propertyChangedEventHandler2);
            }
            while (propertyChangedEventHandler != propertyChangedEventHandler2);
        }
        // Same retry loop as add; removing a handler that is not attached leaves the list
        // unchanged.
        remove
        {
            PropertyChangedEventHandler propertyChangedEventHandler = _propertyChanged;
            PropertyChangedEventHandler propertyChangedEventHandler2;
            do
            {
                propertyChangedEventHandler2 = propertyChangedEventHandler;
                PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
                propertyChangedEventHandler = Interlocked.CompareExchange(ref _propertyChanged, value2, propertyChangedEventHandler2);
            }
            while (propertyChangedEventHandler != propertyChangedEventHandler2);
        }
    }

    public void SetChanged(string name)
	{
		if (_propertyChanged != null)
		{
			_propertyChanged(this, new PropertyChangedEventArgs(name));
		}
	}

    /// <summary>
    /// Forwards the child's event args unchanged, so listeners receive the child's own args with
    /// this object as the sender.
    /// </summary>
    protected void SetChildChanged(PHIPropertyChangedEventArgs e)
    {
        if (_propertyChanged != null)
        {
            _propertyChanged(this, e);
        }
    }
	
	/// <summary>
	/// Skipped entirely while the application is being validated, so no listener is attached then.
	/// Any earlier handler with the same method and target is removed first, so the same handler
	/// never ends up in the list twice.
	/// </summary>
	public virtual void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
	{
		if(Kernel.Logic.LogicalCompiler.ValidatingApplication)
			return;
		if (_propertyChanged != null)
		{
			// In case it already exists, make sure we don't create holes, do this first:
			UnregisterOnPropertyChanged(handler);
		}
		PropertyChanged += handler;
	}

	public virtual void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
	{
		if(_propertyChanged == null)
			return;
        foreach (PropertyChangedEventHandler item in _propertyChanged.GetInvocationList())
        {
            // Matches on both the target method and the target object, so only handlers bound to
            // the same instance are removed.
            if (item.Method == handler.Method && item.Target == handler.Target)
            {
                PropertyChanged -= item;
            }
        }
	}
	
	
	
	public event PropertyChangingEventHandler PropertyChanging
	{
		add
		{
			PropertyChangingEventHandler propertyChangingEventHandler = _propertyChanging;
			PropertyChangingEventHandler propertyChangingEventHandler2;
			do
			{
				propertyChangingEventHandler2 = propertyChangingEventHandler;
				PropertyChangingEventHandler value2 = (PropertyChangingEventHandler)Delegate.Combine(propertyChangingEventHandler2, value);
				propertyChangingEventHandler = Interlocked.CompareExchange(ref _propertyChanging, value2, propertyChangingEventHandler2);
			}
			while (propertyChangingEventHandler != propertyChangingEventHandler2);
		}
		remove
		{
			PropertyChangingEventHandler propertyChangingEventHandler = _propertyChanging;
			PropertyChangingEventHandler propertyChangingEventHandler2;
			do
			{
				propertyChangingEventHandler2 = propertyChangingEventHandler;
				PropertyChangingEventHandler value2 = (PropertyChangingEventHandler)Delegate.Remove(propertyChangingEventHandler2, value);
				propertyChangingEventHandler = Interlocked.CompareExchange(ref _propertyChanging, value2, propertyChangingEventHandler2);
			}
			while (propertyChangingEventHandler != propertyChangingEventHandler2);
		}
	}

	public void SetChanging(string name)
	{
		if (_propertyChanging != null)
		{
			_propertyChanging(this, new PropertyChangingEventArgs(name));
		}
	}

    protected void SetChildChanging(PHIPropertyChangingEventArgs e)
    {
        if (_propertyChanging != null)
        {
            _propertyChanging(this, e);
        }
    }

    /// <summary>
    /// Same rules as RegisterOnPropertyChanged: nothing is attached while validating, and an
    /// existing handler with the same method and target is detached before this one is added.
    /// </summary>
    public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
	{
		if(Kernel.Logic.LogicalCompiler.ValidatingApplication)
			return;
		if (_propertyChanging != null)
		{
			// In case it already exists, make sure we don't create holes, do this first:
			UnregisterOnPropertyChanging(handler);
		}
		PropertyChanging += handler;
	}

	public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
	{
		if (_propertyChanging != null)
		{
		    Delegate[] invocationList = _propertyChanging.GetInvocationList();
		    for (int i = 0; i < invocationList.Length; i++)
		    {
		        // Matches on the method and its target, so only the same instance is detached.
		        if (invocationList[i].Method == handler.Method && invocationList[i].Target == handler.Target)
		        {
		            PropertyChanging -= (PropertyChangingEventHandler)invocationList[i];
		        }
		    }
		}
	}

	/// <summary>
	/// Returns false when no handler is attached, including after the last one has been removed.
	/// </summary>
	public bool IsPropertyChangingEventHandlerRegistered(PropertyChangingEventHandler prospectiveHandler)
	{
		if (_propertyChanging != null)
		{
			foreach (PropertyChangingEventHandler item in _propertyChanging.GetInvocationList())
			{
				// Compares the method and its target, so only the same handler counts as registered.
				if (item.Method == prospectiveHandler.Method && item.Target == prospectiveHandler.Target)
				{
					return true;
				}
			}
			return false;
		}
		return false;
	}

	public bool IsPropertyChangedEventHandlerRegistered(PropertyChangedEventHandler prospectiveHandler)
	{
		if (_propertyChanged != null)
		{
			foreach (PropertyChangedEventHandler item in _propertyChanged.GetInvocationList())
			{
				// Matches by method and target, so only the same handler is treated as registered.
				if (item.Method == prospectiveHandler.Method && item.Target == prospectiveHandler.Target)
				{
					return true;
				}
			}
			return false;
		}
		return false;
	}

    private string UnwrapName(string name)
    {
        if (name.StartsWith("Kernel.Tag.ScriptVar.op_Implicit"))
        {
            var strIndex = name.IndexOf("(", 0);
            // Assumes the name has an opening parenthesis; with none, the index is -1.
            var closingIndex = name.GetClosingCharIndex(strIndex, '(', ')');
            // Keeps only the first comma-separated argument inside the outer parentheses and
            // unwraps again, so nested conversions reduce to the innermost name.
            name = UnwrapName(name.Substring(strIndex + 1, closingIndex - strIndex - 1).Split(new char[] { ',' })[0]);
        }
        return name;
    }
	
	[Browsable(false)]
	public virtual bool InUndoRedo
	{
		get { return m_bInUndoRedo;}
		set { m_bInUndoRedo = value;}
	}
	
	[Browsable(false), HideProperty]
	public virtual bool Changed
	{
		get { return m_bChanged; }
		set { m_bChanged = value; }
	}
	
	/// <summary>
	/// Standard dispose pattern: the finalizer is suppressed because cleanup has already run.
	/// </summary>
	public virtual void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	
	[Browsable(false), HideProperty]
	public bool Disposed { get { return _disposed; } }
}
