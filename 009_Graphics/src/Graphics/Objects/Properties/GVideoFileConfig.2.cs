/*
 * Holds one serialized GVideoBrowser as a video source setting and reports edits to it, or to its
 * nested SourceFile, as changes to SrcFile. SetNotificationChange must run before those reports
 * arrive, because it attaches ProcessPropertyChanging and ProcessPropertyChanged. SetValue,
 * CompareTo and Clone copy, compare or duplicate only that source, and Dispose detaches the
 * handlers and then releases the source.
 */
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Kernel.Helpers;
using Kernel.Logic;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects.Properties;

[DataContract(Name = "GVideoFileConfig", Namespace = "Graphics.Objects.ChartObjects")]
public class GVideoFileConfig : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty
   {
   [DataMember(Name = "SrcFile")]
   GVideoBrowser m_oSrcFile;
   bool m_hasError;
   bool m_bIsCommonPropertyEqual;
   public GVideoFileConfig()
      {
      m_oSrcFile = new();
      m_bIsCommonPropertyEqual = true;
      }

   public bool SetNotificationChange()
      {
      // While the application is being validated, no handlers are attached at all.
      if(!LogicalCompiler.ValidatingApplication)
         {
         if(m_oSrcFile != null)
            {
            m_oSrcFile.RegisterOnPropertyChanged(ProcessPropertyChanged);
            // SourceFile is subscribed only if it exists when this runs.
            if(m_oSrcFile.SourceFile != null)
               {
               m_oSrcFile.SourceFile.RegisterOnPropertyChanged(ProcessPropertyChanged);
               }
            // Changed handlers are attached in every non-validating case, but changing handlers
            // only outside runtime and when not already subscribed.
            if(!IsSubscribed && !Program.IsRuntime)
               {
               // Register for change events
               m_oSrcFile.RegisterOnPropertyChanging(ProcessPropertyChanging);
               if(m_oSrcFile.SourceFile != null)
                  {
                  m_oSrcFile.SourceFile.RegisterOnPropertyChanging(ProcessPropertyChanging);
                  }
               }
            }
         }
      return true;
      }

   protected void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
      {
      // Changing notifications from the nested source file also count as a SrcFile changing.
      if(obj == m_oSrcFile || obj == m_oSrcFile.SourceFile)
         {
         SetChanging(nameof(SrcFile));
         }
      }

   protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
      {
      // Events from any other sender are ignored.
      if(obj == m_oSrcFile || obj == m_oSrcFile.SourceFile)
         {
         SetChanged(nameof(SrcFile));
         }
      }

   public override bool InUndoRedo
    {
        get => m_bInUndoRedo;
        set => m_bInUndoRedo = value;
    }

   public GVideoBrowser SrcFile
      {
      get => m_oSrcFile;
        set
      {
        // A change is raised only when a different value is assigned.
        if(m_oSrcFile != value)
            {
            m_oSrcFile = value;
            SetChanged(nameof(SrcFile));
            }
        }
      }

   public Visibility DynamicVisibility => Visibility.Collapsed;

    public void SetValue(object newValue, string propertyName)
      {
      if(newValue is GVideoFileConfig oNewVideoValue)
         {
         // An empty or null name and the name SrcFile both copy into the existing SrcFile in place
         // rather than replacing it; other names and other value types are ignored.
         if(propertyName == null || propertyName == "")
            {
            SrcFile.SetValue(oNewVideoValue.SrcFile, propertyName);
            }
         else if(propertyName == nameof(SrcFile))
            {
            SrcFile.SetValue(oNewVideoValue.SrcFile, propertyName);
            }
         }
      }

    [System.ComponentModel.Browsable(false)]
    public bool IsCommonPropertyEqual
      {
      get => m_bIsCommonPropertyEqual;
      set
        {
        if(m_bIsCommonPropertyEqual != value)
            {
            m_bIsCommonPropertyEqual = value;
            SetChanged(nameof(IsCommonPropertyEqual));
            }
        }
      }

   public virtual void CloneValidationEvents(object oTargetObject)
      {
      }

   public int CompareTo(object obj)
      {
      // The result is never negative, so this works as an equality test: if SrcFile.CompareTo
      // gives -1, this still returns 1.
      if(obj is not GVideoFileConfig oTempObject)
         {
         return 1;
         }
      if(oTempObject.SrcFile.CompareTo(SrcFile) != 0)
         {
         return 1;
         }
      return 0;
      }

    public object Clone()
      {
      // Only SrcFile is carried over, and IsCommonPropertyEqual starts as true from the
      // constructor.
      GVideoFileConfig newObj = new()
         {
         SrcFile = SrcFile.Clone() as GVideoBrowser
         };
      return newObj;
      }

   protected override void Dispose(bool disposing)
      {
      // The flag is set at the end of the first call, so later calls return here and base.Dispose
      // runs once.
      if(m_hasError)
         {
         return;
         }

      if(disposing)
         {
         if(m_oSrcFile != null)
            {
            m_oSrcFile.UnregisterOnPropertyChanged(ProcessPropertyChanged);
            m_oSrcFile.UnregisterOnPropertyChanging(ProcessPropertyChanging);
            //Dispose the object
            m_oSrcFile.Dispose();
            m_oSrcFile = null;
            }
         }

      base.Dispose(disposing);

      m_hasError = true;
      }
    }
