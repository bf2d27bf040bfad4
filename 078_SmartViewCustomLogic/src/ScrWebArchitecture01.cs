using System;
using System.Linq;
using Graphics;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;

namespace SmartView.CustomLogic
{
    /// <summary>
    /// Custom Logic Class of 'Scr_Web_Architecture_01'
    /// Main Scope of this Class is to
    /// Generate instance of UI 'Scr_Web_Architecture_01' 
    /// read and write screentags to your UI ('Scr_Web_Architecture_01')
    /// Instantiate UI object of Project
    /// </summary>
    public class ScrWebArchitecture01:IDocumentLogic, IDisposable
    {
        #region Document
        // ReSharper disable once FieldCanBeMadeReadOnly.Local
        private IGWindow m_oWindow;
        /// <summary>
        /// This flag is static, so it is shared by every instance of this screen.
        /// </summary>
        private static bool IsRunningWeb=false;
        private IBitmap m_Image20;
        private ILabel m_Label38;
        private IBitmap m_Image1;
        private ILabel m_Label1;
        private ILabel m_Label2;
        private ILabel m_Label3;
        private IBitmap m_Image2;
        private ILabel m_Label4;
        private ILabel m_Label5;
        private ILabel m_Label6;
        private ILabel m_Label7;
        private IBitmap m_Image3;
        private ILabel m_Label8;
        private ILabel m_Label9;
        private ILine m_Line1;
        private ILine m_Line2;
        private IBitmap m_Image4;
        private ILabel m_Label10;
        private ILabel m_Label11;
        private ILabel m_Label12;
        private IBitmap m_Image5;
        private ILabel m_Label13;
        // ReSharper disable all InconsistentNaming
        public IGDocumentWrapper Document
        {
            set
            {
                // Each screen instance keeps its own window for the window helpers below.
                m_oWindow = value.getWindow();
                // Each object is looked up by its name in the screen and cast to the expected
                // kind; a name whose object has another kind makes the cast throw and stops the
                // remaining bindings.
                m_Image20=(IBitmap)value.getScriptGraphicObjectByName("Image20");
                m_Label38=(ILabel)value.getScriptGraphicObjectByName("Label38");
                m_Image1=(IBitmap)value.getScriptGraphicObjectByName("Image1");
                m_Label1=(ILabel)value.getScriptGraphicObjectByName("Label1");
                m_Label2=(ILabel)value.getScriptGraphicObjectByName("Label2");
                m_Label3=(ILabel)value.getScriptGraphicObjectByName("Label3");
                m_Image2=(IBitmap)value.getScriptGraphicObjectByName("Image2");
                m_Label4=(ILabel)value.getScriptGraphicObjectByName("Label4");
                m_Label5=(ILabel)value.getScriptGraphicObjectByName("Label5");
                m_Label6=(ILabel)value.getScriptGraphicObjectByName("Label6");
                m_Label7=(ILabel)value.getScriptGraphicObjectByName("Label7");
                m_Image3=(IBitmap)value.getScriptGraphicObjectByName("Image3");
                m_Label8=(ILabel)value.getScriptGraphicObjectByName("Label8");
                m_Label9=(ILabel)value.getScriptGraphicObjectByName("Label9");
                m_Line1=(ILine)value.getScriptGraphicObjectByName("Line1");
                m_Line2=(ILine)value.getScriptGraphicObjectByName("Line2");
                m_Image4=(IBitmap)value.getScriptGraphicObjectByName("Image4");
                m_Label10=(ILabel)value.getScriptGraphicObjectByName("Label10");
                m_Label11=(ILabel)value.getScriptGraphicObjectByName("Label11");
                m_Label12=(ILabel)value.getScriptGraphicObjectByName("Label12");
                m_Image5=(IBitmap)value.getScriptGraphicObjectByName("Image5");
                m_Label13=(ILabel)value.getScriptGraphicObjectByName("Label13");
            }
        }
        #endregion
        #region Window
        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once MemberCanBePrivate.Local
        private IGWindow Window => m_oWindow;

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once PossibleNullReferenceException
        private double Width { get => m_oWindow.Width; set => m_oWindow.Width = value; }
        
        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once PossibleNullReferenceException
        private double Height { get => m_oWindow.Height; set => m_oWindow.Height = value; }
        
        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once PossibleNullReferenceException
        private double Left { get => m_oWindow.Left; set => m_oWindow.Left = value; }
        
        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once PossibleNullReferenceException
        private double Top { get => m_oWindow.Top; set => m_oWindow.Top = value; }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once PossibleNullReferenceException
        private string Title { get => m_oWindow.Title; set => m_oWindow.Title = value; }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once PossibleNullReferenceException
        private void Maximize() { m_oWindow.Maximize(); }
        
        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once PossibleNullReferenceException
        private void Minimize() { m_oWindow.Minimize(); }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once PossibleNullReferenceException
        private void Restore() { m_oWindow.Restore(); }
        
        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once PossibleNullReferenceException
        private void Close() { m_oWindow.Close(); }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once PossibleNullReferenceException
        private void Print(string title) { m_oWindow.Print(title); }
        
        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once PossibleNullReferenceException
        private void PrintTo(string printerName) { m_oWindow.PrintTo(printerName); }
        #endregion
        #region Properties
        /// <summary>
        /// The properties below read the bound fields and are null before the document is set and
        /// after Dispose.
        /// </summary>
        private IBitmap Image20 => m_Image20;

        private ILabel Label38 => m_Label38;

        private IBitmap Image1 => m_Image1;

        private ILabel Label1 => m_Label1;

        private ILabel Label2 => m_Label2;

        private ILabel Label3 => m_Label3;

        private IBitmap Image2 => m_Image2;

        private ILabel Label4 => m_Label4;

        private ILabel Label5 => m_Label5;

        private ILabel Label6 => m_Label6;

        private ILabel Label7 => m_Label7;

        private IBitmap Image3 => m_Image3;

        private ILabel Label8 => m_Label8;

        private ILabel Label9 => m_Label9;

        private ILine Line1 => m_Line1;

        private ILine Line2 => m_Line2;

        private IBitmap Image4 => m_Image4;

        private ILabel Label10 => m_Label10;

        private ILabel Label11 => m_Label11;

        private ILabel Label12 => m_Label12;

        private IBitmap Image5 => m_Image5;

        private ILabel Label13 => m_Label13;

        #endregion
        #region Tag
        /// <summary>
        /// The custom logic could implement this method to set a tag value from out of the UI
        /// The name of the variable is the same as you defined in the property "TagValueName" of 
        /// the screen tag.
        ///
        /// </summary>
        /// <param name="varName">Name of the variable that isn't fully qualified: it's the same name
        /// you used defining the property "TagValueName" but with all dots replaced with underscores</param>
        /// <param name="tag">The name of the variable the value should be put in to</param>
        /// <returns>Nothing</returns>
        /// Code example:
        /// <code>
        /// <![CDATA[
        /// setScreenTag ( "GlobalCustomLogic_Dinc_Aa_Bb_Cc__Sys_Node_Wtg_x_StartCnt_x_StartCable", tag);
        /// ]]>
        /// </code>
        public void setScreenTag(string varName, ScriptTagWrapper tag)
        {

        }

        /// <summary>
        /// The custom logic could implement this method to get a tag value from out of the UI
        /// The name of the variable is the same as you defined in the property "TagValueName" of 
        /// the screen tag.
        /// </summary>
        /// <param name="varName">Name of the variable that isn't fully qualified: it's the same name
        /// you used defining the property "TagValueName" but with all dots replaced with underscores</param>
        /// <returns>Value of the variable we want to read from (cfr previous method of this class)</returns>
        /// Code example:
        /// <code>
        /// <![CDATA[
        /// ScriptTagWrapper tag=getScreenTag ( "GlobalCustomLogic_Dinc_Aa_Bb_Cc__Sys_Node_Wtg_x_StartCnt_x_StartCable");
        /// ]]>
        /// </code>
        public ScriptTagWrapper getScreenTag(string varName)
        {
            // With no tag returned, getScreenTagValue fails on the name lookup and returns null
            // for every expression.
            return null;
        }

        /// <summary>
        /// Get the value of a screen tag based on a full variable name eg "ScreenTag.SomeVar"
        /// </summary>
        /// <param name="screenTagExpr"></param>
        /// <returns></returns>
        public object getScreenTagValue(string screenTagExpr)
        {
            // Any exception in the lookup, including a null screenTagExpr or getScreenTag
            // returning null, is swallowed and the method returns null.
            try
            {
                // A name without dots stays a single part, so the loop below adds nothing.
                var varNameParts = new string[] { screenTagExpr };
                if(screenTagExpr.Contains('.'))
                {
                    varNameParts = screenTagExpr.Split('.');
                }

                // Only the first dot-separated part names the screen tag, and every '#' in it is
                // removed before lookup. Example: "#Tank.Level" looks up "Tank" and keeps ".Level"
                // as the member path.
                var screenTagName = getScreenTag(varNameParts[0].Replace('#'.ToString(), ""))._Name;
                // An empty or null tag name means the screen tag is not bound, so null is returned
                // without a runtime call.
                if(string.IsNullOrEmpty(screenTagName))
                {
                    return null;
                }

                // Only the text after the last '/' of the tag name is kept. Example: "Area/Tank01"
                // becomes "Tank01", and with the parts above the call receives "Tank01.Level".
                screenTagName = screenTagName.Split('/').Last();

                // Each remaining part is joined back with '.', so the member path after the tag
                // name stays as given.
                if (varNameParts.Length > 1)
                {
                    for (int i = 1; i < varNameParts.Length; i++)
                    {
                        screenTagName += "." + varNameParts[i];
                    }
                }

                // The rebuilt, unqualified expression is resolved at run time; any exception from
                // this call also yields null.
                var result = ScreenTagItem.NormalizeRuntimeCall(screenTagName);
                return result;
            }
            catch
            {
            }

            return null;
        }

        #endregion
        #region Events

        public event ScreenTagChangingHandler ScreenTagChanging;

        /// <summary>
        /// The same handler is registered only once in the ScreenTagChanging event
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            // Registering the same handler twice leaves one copy: any earlier copy with the same
            // method and target is removed first, then the handler is added once.
            if (ScreenTagChanging == null)
            {
                ScreenTagChanging += handler;
            }
            else
            {
                UnregisterOnScreenTagChanging(handler);
                ScreenTagChanging += handler;
            }
        }
        
        /// <summary>
        /// Does nothing when no handler is registered.
        /// </summary>
        public void UnregisterOnScreenTagChanging(ScreenTagChangingHandler handler)
        {
            if (ScreenTagChanging != null)
            {
                // The invocation list is a snapshot array, so removing from the event inside this
                // loop does not disturb the iteration.
                foreach (var @delegate in ScreenTagChanging.GetInvocationList())
                {
                    // Copies are matched by method and target rather than by delegate identity, so
                    // a new delegate built over the same instance method counts as the same
                    // handler.
                    if(@delegate.Method==handler.Method && @delegate.Target==handler.Target)
                    {
                        ScreenTagChanging -= (ScreenTagChangingHandler)@delegate;
                    }
                }
            }
        }

        private void OnScreenTagChanging(string screenTag)
        {
            // Invoking with no subscribers does nothing.
            ScreenTagChanging?.Invoke(screenTag);
        }

        public event ScreenTagChangedHandler ScreenTagChanged;

        /// <summary>
        /// The same handler is registered only once in the ScreenTagChanged event
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
            // Registering the same handler twice leaves one copy: any earlier copy is removed
            // first, then the handler is added once.
            if (ScreenTagChanged == null)
            {
                ScreenTagChanged += handler;
            }
            else
            {
                UnregisterOnScreenTagChanged(handler);
                ScreenTagChanged += handler;
            }
        }
        

        public void UnregisterOnScreenTagChanged(ScreenTagChangedHandler handler)
        {
            if (ScreenTagChanged != null)
            {
                // The invocation list is a snapshot array, so removing from the event inside this
                // loop does not disturb the iteration.
                foreach (var @delegate in ScreenTagChanged.GetInvocationList())
                {
                    // Copies are matched by method and target, so every copy of the same handler
                    // is removed, not just the last one added.
                    if (@delegate.Method == handler.Method && @delegate.Target == handler.Target)
                    {
                        ScreenTagChanged -= (ScreenTagChangedHandler) @delegate;
                    }
                }
            }
        }

        private void OnScreenTagChanged(string screenTag)
        {
            // Invoking with no subscribers does nothing.
            ScreenTagChanged?.Invoke(screenTag);
        }
        #endregion
        /// <summary>
        /// The method "Dispose()" gets called while the application closes the UI instance
        /// Destroys/disposes Image, Label and Line object instances instantiated on Document open 
        /// (<see cref="Document"/>) 
        /// </summary>
        public void Dispose()
        {
            // Each object is disposed at most once and its field set to null, so calling Dispose
            // again does nothing further.
            if(m_Image20!=null) 
            {
                m_Image20.Dispose();
                m_Image20=null;
            }
            if(m_Label38!=null) 
            {
                m_Label38.Dispose();
                m_Label38=null;
            }
            if(m_Image1!=null) 
            {
                m_Image1.Dispose();
                m_Image1=null;
            }
            if(m_Label1!=null) 
            {
                m_Label1.Dispose();
                m_Label1=null;
            }
            if(m_Label2!=null) 
            {
                m_Label2.Dispose();
                m_Label2=null;
            }
            if(m_Label3!=null) 
            {
                m_Label3.Dispose();
                m_Label3=null;
            }
            if(m_Image2!=null) 
            {
                m_Image2.Dispose();
                m_Image2=null;
            }
            if(m_Label4!=null) 
            {
                m_Label4.Dispose();
                m_Label4=null;
            }
            if(m_Label5!=null) 
            {
                m_Label5.Dispose();
                m_Label5=null;
            }
            if(m_Label6!=null) 
            {
                m_Label6.Dispose();
                m_Label6=null;
            }
            if(m_Label7!=null) 
            {
                m_Label7.Dispose();
                m_Label7=null;
            }
            if(m_Image3!=null) 
            {
                m_Image3.Dispose();
                m_Image3=null;
            }
            if(m_Label8!=null) 
            {
                m_Label8.Dispose();
                m_Label8=null;
            }
            if(m_Label9!=null) 
            {
                m_Label9.Dispose();
                m_Label9=null;
            }
            if(m_Line1!=null) 
            {
                m_Line1.Dispose();
                m_Line1=null;
            }
            if(m_Line2!=null) 
            {
                m_Line2.Dispose();
                m_Line2=null;
            }
            if(m_Image4!=null) 
            {
                m_Image4.Dispose();
                m_Image4=null;
            }
            if(m_Label10!=null) 
            {
                m_Label10.Dispose();
                m_Label10=null;
            }
            if(m_Label11!=null) 
            {
                m_Label11.Dispose();
                m_Label11=null;
            }
            if(m_Label12!=null) 
            {
                m_Label12.Dispose();
                m_Label12=null;
            }
            if(m_Image5!=null) 
            {
                m_Image5.Dispose();
                m_Image5=null;
            }
            if(m_Label13!=null) 
            {
                m_Label13.Dispose();
                m_Label13=null;
            }
            // The window is only released here, not closed or disposed, for this instance only.
            if(m_oWindow != null)
            {
                m_oWindow = null;
            }
        }

        /// <summary>
        /// Starts the client service "Services1"
        /// </summary>
        public void Services1(Kernel.Logic.ILogicalUnit sender)
        {
            // Takes the service name as text; the sender is not used.
            Kernel.AppClient.RunServiceClientHelper.RunServiceClient("Services1");
        }
        /// <summary>
        /// Starts the client service "Startup"; the sender is not used.
        /// </summary>
        public void Startup(Kernel.Logic.ILogicalUnit sender)
        {
            Kernel.AppClient.RunServiceClientHelper.RunServiceClient("Startup");
        }
    }
}
