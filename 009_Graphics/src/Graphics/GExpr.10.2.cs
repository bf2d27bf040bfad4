/*
 * Holds the validation state, error reporting and event bookkeeping of an expression object.
 * AcceptValue, Error and the data-error indexer all read or write the shared m_bHasError flag and
 * errorMessage field, so an error text and the accept flag stay in step. Subscriptions to the
 * accept-expression event go through lock-free compare-exchange loops. Before serialization the
 * expression is validated again so the stored accept flag matches its current text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics
{
  /// <summary>
  /// Classe pour les expressions,....
  /// </summary>
  public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty,
                       ICommonProperty, IDataErrorInfo, IDisposable, IEventHandler
  {
    #region Public properties

    /// <summary>
    /// Both accessors snapshot the delegate, build a combined or reduced copy, and publish it only
    /// if the field still holds the snapshot; otherwise they retry, so two threads subscribing at
    /// once cannot overwrite each other's change.
    /// </summary>
    public event AcceptExpressionValueHandler AcceptExpressionValueEvent
    {
      add
      {
        AcceptExpressionValueHandler prevHandler;
        AcceptExpressionValueHandler newHandler;
        do
        {
          prevHandler = acceptExpressionHandler;
          newHandler = (AcceptExpressionValueHandler)Delegate.Combine(prevHandler, value);
        } while(Interlocked.CompareExchange(ref acceptExpressionHandler, newHandler, prevHandler) != prevHandler);
      }
      remove
      {
        AcceptExpressionValueHandler prevHandler;
        AcceptExpressionValueHandler newHandler;
        do
        {
          prevHandler = acceptExpressionHandler;
          newHandler = (AcceptExpressionValueHandler)Delegate.Remove(prevHandler, value);
        } while(Interlocked.CompareExchange(ref acceptExpressionHandler, newHandler, prevHandler) != prevHandler);
      }
    }

    /// <summary>
    ///   Taille maximun d'un dialog box
    /// </summary>
    public int MaxLength
    {
      get
      {
        // The listed names cap input at 129 characters and any other name at 16384; for example,
        // PropertyName "Row Index" gives 129, while "Expression" falls to the default.
        string name = PropertyName;

        switch(name)
        {
          case "Tooltip":
          case "Row Index":
          case "Depth Index":
          case "Column Index":
          case "Selected Text":
          case "Selected Index":
          case "Selected Value":
          case "Selected Grid Index":
          case "Selected Array Index":
            {
              return 129;
            }
          default:
            {
              return 16384;
            }
        }
      }
    }

    public bool AcceptValue
    {
      // Stored inverted: accepting a value clears m_bHasError, and rejecting it sets the flag.
      get { return !m_bHasError; }
      set { m_bHasError = !value; }
    }

    public bool AddressesITag
    {
      get { return addressesTag; }
      set
      {
        if(addressesTag != value)
        {
          addressesTag = value;
          SetChanged("AddressesITag");
        }
      }
    }

    public string Error
    {
      get { return errorMessage; }
      set
      {
        // Null and empty count as the same "no error", so swapping one for the other, or setting
        // an equal text, raises no change notification; clearing the text also sets AcceptValue
        // back to true.
        if((!string.IsNullOrEmpty(errorMessage) || !string.IsNullOrEmpty(value)) && errorMessage != value)
        {
          errorMessage = value;
          AcceptValue = string.IsNullOrEmpty(errorMessage);

          SetChanged("Error");
        }
      }
    }

    public bool CanValidate
    {
      get { return canEvaluate; }
      set { canEvaluate = value; }
    }

    /// <summary>
    /// Only the "Expression" column reports anything, and only while an accept-expression handler
    /// is subscribed and the value is not accepted; every other case, including a null message,
    /// yields an empty string.
    /// </summary>
    public string this[string columnName]
    {
      get
      {
        string result = null;

        if(columnName == "Expression")
        {
          try
          {
            if(acceptExpressionHandler != null)
            {
              if(!AcceptValue)
              {
                result = errorMessage;
              }
            }
          }
          catch(Exception e)
          {
            result = e.Message;
          }
        }

        if(result == null)
        {
          result = "";
        }

        return result;
      }
    }

    #endregion
    #region Members

      /// <summary>
    ///   IsPropertyChangingEventHandlerRegistered
    /// </summary>
    /// <param name="prospectiveHandler"></param>
    /// <returns></returns>
    public bool IsPropertyChangingEventHandlerRegistered(PropertyChangingEventHandler prospectiveHandler)
    {
      if(propertyChangingHandler != null)
      {
        Delegate[] delegs = propertyChangingHandler.GetInvocationList();

        for(int i = 0; i < delegs.Length; i++)
        {
          // Matching is by method name alone, so a handler with the same name on another instance
          // or class counts as already registered.
          if(delegs[i].Method.Name == prospectiveHandler.Method.Name)
          {
            return true;
          }
        }

        return false;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    ///   IsPropertyChangedEventHandlerRegistered
    /// </summary>
    /// <param name="prospectiveHandler"></param>
    /// <returns></returns>
    public bool IsPropertyChangedEventHandlerRegistered(PropertyChangedEventHandler prospectiveHandler)
    {
      if(propertyChanged != null)
      {
        Delegate[] delegs = propertyChanged.GetInvocationList();

        for(int i = 0; i < delegs.Length; i++)
        {
          if(delegs[i].Method.Name == prospectiveHandler.Method.Name)
          {
            return true;
          }
        }

        return false;
      }
      else
      {
        return false;
      }
    }

    public bool IsAcceptExpressionValueEventHandlerRegistered(AcceptExpressionValueHandler prospectiveHandler)
    {
      if(acceptExpressionHandler != null)
      {
        Delegate[] delegs = acceptExpressionHandler.GetInvocationList();

        for(int i = 0; i < delegs.Length; i++)
        {
          if(delegs[i].Method.Name == prospectiveHandler.Method.Name)
          {
            return true;
          }
        }

        return false;
      }
      else
      {
        return false;
      }
    }

    #endregion

    #region Private methods

   
    [OnSerializing]
    private void PrepareForSerialization(StreamingContext sc)
    {
      // Validation runs again unless an error is recorded and CanValidate is false; in that case
      // the flag comes only from whether an error text exists.
      if(!m_bHasError || canEvaluate)
      {
        List<MessageData> error = new List<MessageData>();

        // Validate gets empty strings for its last four arguments; its collected messages are
        // thrown away, and only its boolean result is kept.
        AcceptValue = Validate(_expr, ref error, "", "", "", "");

        error.Clear();
        error = null;
      }
      else
      {
        AcceptValue = string.IsNullOrEmpty(errorMessage);
      }
    }

    /// <summary>
    /// By default quality checks use the raw expression text; derived classes can override this to
    /// supply another string.
    /// </summary>
    protected virtual string GetExpressionForQuality()
    {
      return _expr;
    }
    #endregion
  }
}
