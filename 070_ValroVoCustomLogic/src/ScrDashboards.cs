/*
 * Caches a screen document's window and its named graphic objects in typed fields, and gives the
 * class tag lookups, two change events, tag-bound value functions and two service launchers. The
 * Document setter must run first: it stores the window and casts each named object into its field.
 * The window wrappers and object accessors only read those fields, so they see null until then.
 * Dispose releases the cached objects and clears the window. Each group of Func, GetTags and
 * GetScreenTags methods that shares a name suffix pairs one tag looked up by key with a function
 * that returns that tag's script value.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.VisualBasic; 

namespace ValroVo.CustomLogic
{
    /// <summary>
    /// Window state is static while the graphic objects are per instance, so several instances
    /// share one window but each keeps its own object references.
    /// </summary>
    public class ScrDashboards : Graphics.IDocumentLogic, IDisposable 
    {
        /// <summary>
        /// Static, so every instance shares this one reference: the last Document assignment on any
        /// instance sets it, and Dispose on any instance clears it for all of them.
        /// </summary>
        private static Graphics.Objects.ScriptObjects.IGWindow m_oWindow;
        private static bool IsRunningWeb;
        /// <summary>
        /// Every object field stays null until the Document setter runs. The setter and Dispose
        /// both handle the fields in the same sequence, and Dispose checks each field for null
        /// before releasing it.
        /// </summary>
        private Graphics.Objects.ScriptObjects.IRectangle m_Rectangle2=null;
        private Graphics.Objects.ScriptObjects.IRectangle m_Rectangle1=null;
        private Graphics.Objects.ScriptObjects.IUserObject m_UserObject1=null;
        private Graphics.Objects.ScriptObjects.IUserObject m_UserObject2=null;
        private Graphics.Objects.ScriptObjects.IUserObject m_UserObject3=null;
        private Graphics.Objects.ScriptObjects.IUserObject m_UserObject4=null;
        private Graphics.Objects.ScriptObjects.IBitmap m_Image1=null;
        private Graphics.Objects.ScriptObjects.IUserObject m_UserObject6=null;
        private Graphics.Objects.ScriptObjects.IUserObject m_UserObject7=null;
        private Graphics.Objects.ScriptObjects.IUserObject m_UserObject8=null;
        private Graphics.Objects.ScriptObjects.IUserObject m_UserObject5=null;
        private Graphics.Objects.ScriptObjects.IUserObject m_UserObject10=null;
        private Graphics.Objects.ScriptObjects.IUserObject m_UserObject9=null;
        private Graphics.Objects.ScriptObjects.IBitmap m_Bitmap1=null;
        private Graphics.Objects.ScriptObjects.ILabel m_Label1=null;
        private Graphics.Objects.ScriptObjects.ILabel m_Label2=null;
        private Graphics.Objects.ScriptObjects.ILabel m_Label3=null;
        private Graphics.Objects.ScriptObjects.ILabel m_Label4=null;
        private Graphics.Objects.ScriptObjects.IButton m_Button5=null;
        private Graphics.Objects.ScriptObjects.IBitmap m_Image2=null;
        private Graphics.Objects.ScriptObjects.IButton m_Button4=null;
        private Graphics.Objects.ScriptObjects.IBitmap m_Image3=null;
        private Graphics.Objects.ScriptObjects.IButton m_Button1=null;
        private Graphics.Objects.ScriptObjects.IButton m_Button2=null;
        private Graphics.Objects.ScriptObjects.IButton m_Button3=null;
        private Graphics.Objects.ScriptObjects.IButton m_Button6=null;
        private Graphics.Objects.ScriptObjects.IButton m_Button7=null;
        private Graphics.Objects.ScriptObjects.IButton m_Button8=null;
        #region Constructor
        
        /// <summary>
        /// This property is write-only and has no getter. Assigning it is what fills the window
        /// reference and all the object fields that the rest of the class reads.
        /// </summary>
        public Graphics.Objects.ScriptObjects.IGDocumentWrapper Document
        {
            set
            {
                // The window is stored before any lookup, so a failure in a later cast still
                // leaves the new window in place. A null value throws here, before any object
                // field is touched.
                m_oWindow = value.getWindow();
                // These are direct casts. If an object is found under the name but has another
                // type, InvalidCastException stops the setter, and every later field keeps its
                // previous value. A null result from the lookup is stored as null without error.
                m_Rectangle2 = (Graphics.Objects.ScriptObjects.IRectangle)value.getScriptGraphicObjectByName("Rectangle2");
                m_Rectangle1 = (Graphics.Objects.ScriptObjects.IRectangle)value.getScriptGraphicObjectByName("Rectangle1");
                m_UserObject1 = (Graphics.Objects.ScriptObjects.IUserObject)value.getScriptGraphicObjectByName("UserObject1");
                m_UserObject2 = (Graphics.Objects.ScriptObjects.IUserObject)value.getScriptGraphicObjectByName("UserObject2");
                m_UserObject3 = (Graphics.Objects.ScriptObjects.IUserObject)value.getScriptGraphicObjectByName("UserObject3");
                m_UserObject4 = (Graphics.Objects.ScriptObjects.IUserObject)value.getScriptGraphicObjectByName("UserObject4");
                m_Image1 = (Graphics.Objects.ScriptObjects.IBitmap)value.getScriptGraphicObjectByName("Image1");
                m_UserObject6 = (Graphics.Objects.ScriptObjects.IUserObject)value.getScriptGraphicObjectByName("UserObject6");
                m_UserObject7 = (Graphics.Objects.ScriptObjects.IUserObject)value.getScriptGraphicObjectByName("UserObject7");
                m_UserObject8 = (Graphics.Objects.ScriptObjects.IUserObject)value.getScriptGraphicObjectByName("UserObject8");
                m_UserObject5 = (Graphics.Objects.ScriptObjects.IUserObject)value.getScriptGraphicObjectByName("UserObject5");
                m_UserObject10 = (Graphics.Objects.ScriptObjects.IUserObject)value.getScriptGraphicObjectByName("UserObject10");
                m_UserObject9 = (Graphics.Objects.ScriptObjects.IUserObject)value.getScriptGraphicObjectByName("UserObject9");
                m_Bitmap1 = (Graphics.Objects.ScriptObjects.IBitmap)value.getScriptGraphicObjectByName("Bitmap1");
                m_Label1 = (Graphics.Objects.ScriptObjects.ILabel)value.getScriptGraphicObjectByName("Label1");
                m_Label2 = (Graphics.Objects.ScriptObjects.ILabel)value.getScriptGraphicObjectByName("Label2");
                m_Label3 = (Graphics.Objects.ScriptObjects.ILabel)value.getScriptGraphicObjectByName("Label3");
                m_Label4 = (Graphics.Objects.ScriptObjects.ILabel)value.getScriptGraphicObjectByName("Label4");
                m_Button5 = (Graphics.Objects.ScriptObjects.IButton)value.getScriptGraphicObjectByName("Button5");
                m_Image2 = (Graphics.Objects.ScriptObjects.IBitmap)value.getScriptGraphicObjectByName("Image2");
                m_Button4 = (Graphics.Objects.ScriptObjects.IButton)value.getScriptGraphicObjectByName("Button4");
                m_Image3 = (Graphics.Objects.ScriptObjects.IBitmap)value.getScriptGraphicObjectByName("Image3");
                m_Button1 = (Graphics.Objects.ScriptObjects.IButton)value.getScriptGraphicObjectByName("Button1");
                m_Button2 = (Graphics.Objects.ScriptObjects.IButton)value.getScriptGraphicObjectByName("Button2");
                m_Button3 = (Graphics.Objects.ScriptObjects.IButton)value.getScriptGraphicObjectByName("Button3");
                m_Button6 = (Graphics.Objects.ScriptObjects.IButton)value.getScriptGraphicObjectByName("Button6");
                m_Button7 = (Graphics.Objects.ScriptObjects.IButton)value.getScriptGraphicObjectByName("Button7");
                m_Button8 = (Graphics.Objects.ScriptObjects.IButton)value.getScriptGraphicObjectByName("Button8");
            }
        }
        #endregion

        #region Window Methods
        /// <summary>
        /// Static pass-throughs to the shared window. Each one reads m_oWindow at call time, so it
        /// throws NullReferenceException if Document was never set or if Dispose has since cleared
        /// the reference.
        /// </summary>
        private static Graphics.Objects.ScriptObjects.IGWindow Window
        {
            get { return m_oWindow; }
        }
        /// <summary>
        /// The setter writes straight through to the window object, and the getter reads it back
        /// from there; this class keeps no copy of the size.
        /// </summary>
        private static double Width
        {
            get { return m_oWindow.Width; }
            set { m_oWindow.Width = value;}
        }
        private static double Height
        {
            get { return m_oWindow.Height; }
            set { m_oWindow.Height = value; }
        }
        private static double Left
        {
            get { return m_oWindow.Left; }
            set { m_oWindow.Left = value; }
        }
        private static double Top
        {
            get { return m_oWindow.Top; }
            set { m_oWindow.Top = value; }
        }
        private static string Title
        {
            get { return m_oWindow.Title; }
            set { m_oWindow.Title = value; }
        }
        private static void Maximize()
        {
            m_oWindow.Maximize();
        }
        private static void Minimize()
        {
            m_oWindow.Minimize();
        }
        private static void Restore()
        {
            m_oWindow.Restore();
        }
        /// <summary>
        /// Acts on the shared static window, so closing it through one instance affects every
        /// instance that holds the same reference.
        /// </summary>
        private static void Close()
        {
            m_oWindow.Close();
        }
        /// <summary>
        /// Passes the title to the window's Print unchanged; no formatting or null check is done
        /// here.
        /// </summary>
        private static void Print(string title)
        {
            m_oWindow.Print(title);
        }
        #endregion

        #region Graphic Objects
        /// <summary>
        /// Read-only views over the fields the Document setter fills. They return null before that
        /// setter runs, after Dispose, or when the lookup found nothing under the name.
        /// </summary>
        private Graphics.Objects.ScriptObjects.IRectangle Rectangle2
        {
            get { return m_Rectangle2; }
        }
        private Graphics.Objects.ScriptObjects.IRectangle Rectangle1
        {
            get { return m_Rectangle1; }
        }
        private Graphics.Objects.ScriptObjects.IUserObject UserObject1
        {
            get { return m_UserObject1; }
        }
        private Graphics.Objects.ScriptObjects.IUserObject UserObject2
        {
            get { return m_UserObject2; }
        }
        private Graphics.Objects.ScriptObjects.IUserObject UserObject3
        {
            get { return m_UserObject3; }
        }
        private Graphics.Objects.ScriptObjects.IUserObject UserObject4
        {
            get { return m_UserObject4; }
        }
        private Graphics.Objects.ScriptObjects.IBitmap Image1
        {
            get { return m_Image1; }
        }
        private Graphics.Objects.ScriptObjects.IUserObject UserObject6
        {
            get { return m_UserObject6; }
        }
        private Graphics.Objects.ScriptObjects.IUserObject UserObject7
        {
            get { return m_UserObject7; }
        }
        private Graphics.Objects.ScriptObjects.IUserObject UserObject8
        {
            get { return m_UserObject8; }
        }
        private Graphics.Objects.ScriptObjects.IUserObject UserObject5
        {
            get { return m_UserObject5; }
        }
        private Graphics.Objects.ScriptObjects.IUserObject UserObject10
        {
            get { return m_UserObject10; }
        }
        private Graphics.Objects.ScriptObjects.IUserObject UserObject9
        {
            get { return m_UserObject9; }
        }
        private Graphics.Objects.ScriptObjects.IBitmap Bitmap1
        {
            get { return m_Bitmap1; }
        }
        private Graphics.Objects.ScriptObjects.ILabel Label1
        {
            get { return m_Label1; }
        }
        private Graphics.Objects.ScriptObjects.ILabel Label2
        {
            get { return m_Label2; }
        }
        private Graphics.Objects.ScriptObjects.ILabel Label3
        {
            get { return m_Label3; }
        }
        private Graphics.Objects.ScriptObjects.ILabel Label4
        {
            get { return m_Label4; }
        }
        private Graphics.Objects.ScriptObjects.IButton Button5
        {
            get { return m_Button5; }
        }
        private Graphics.Objects.ScriptObjects.IBitmap Image2
        {
            get { return m_Image2; }
        }
        private Graphics.Objects.ScriptObjects.IButton Button4
        {
            get { return m_Button4; }
        }
        private Graphics.Objects.ScriptObjects.IBitmap Image3
        {
            get { return m_Image3; }
        }
        private Graphics.Objects.ScriptObjects.IButton Button1
        {
            get { return m_Button1; }
        }
        private Graphics.Objects.ScriptObjects.IButton Button2
        {
            get { return m_Button2; }
        }
        private Graphics.Objects.ScriptObjects.IButton Button3
        {
            get { return m_Button3; }
        }
        private Graphics.Objects.ScriptObjects.IButton Button6
        {
            get { return m_Button6; }
        }
        private Graphics.Objects.ScriptObjects.IButton Button7
        {
            get { return m_Button7; }
        }
        private Graphics.Objects.ScriptObjects.IButton Button8
        {
            get { return m_Button8; }
        }
        #endregion

        /// <summary>
        /// Both arguments are ignored and nothing is stored, so a tag passed here cannot later be
        /// returned by getScreenTag.
        /// </summary>
        public void setScreenTag(string varName, Kernel.Tag.ScriptTagWrapper tag)
        {
        }
        /// <summary>
        /// Returns null for every name, whatever was passed to setScreenTag.
        /// </summary>
        public Kernel.Tag.ScriptTagWrapper getScreenTag(string varName)
        {
            return null;
        }
        
        /// <summary>
        /// Turns a dotted screen-tag expression into a runtime name. The first component is
        /// resolved to a tag, the remaining components are appended, and the result goes through
        /// NormalizeRuntimeCall. Any exception makes the method return null.
        /// </summary>
        public object getScreenTagValue(string screenTagExpr)
        {
            try
            {
                // Starts with the whole expression as the only component, so an expression with no
                // dot skips the split and takes the same path below.
                string[] components = new string[] { screenTagExpr };
                if (screenTagExpr.Contains('.'))
                {
                    components = screenTagExpr.Split('.');
                }
                // Only the first component names a screen tag. Every '#' in it is removed, not
                // just a leading one. The tag is resolved, and only the last '/'-separated segment
                // of its _Name is kept: a _Name of "A/B/Pump1" yields "Pump1".
                string tagName = getScreenTag(components[0].Replace('#'.ToString(), ""))._Name.Split('/').Last();
                // Re-appends the other components with dots. The loop starts at 1 because
                // component 0 was replaced by the resolved name. So "#T.Value.Raw" with the _Name
                // above becomes "Pump1.Value.Raw".
                if (components.Length > 1)
                {
                    for (int i = 1; i < components.Length; i++)
                    {
                        tagName = tagName + '.' + components[i];
                    }
                }
                // The rebuilt dotted name is the only input to NormalizeRuntimeCall, and its
                // return value becomes the method's result.
                return Kernel.Tag.ScreenTagItem.NormalizeRuntimeCall(tagName);
            }
            catch
            {
            }
            // Reached only when the try block threw, for example on a null screenTagExpr or a tag
            // that did not resolve. The empty catch swallows the error, so a caller cannot tell a
            // failure from a null value.
            return null;
        }
        
        public event Graphics.ScreenTagChangingHandler ScreenTagChanging;
        /// <summary>
        /// Leaves exactly one subscription for the handler's method and target. If the event
        /// already has subscribers, every matching entry is removed before the handler is added
        /// once.
        /// </summary>
        public void RegisterOnScreenTagChanging(Graphics.ScreenTagChangingHandler handler)
        {
            if (ScreenTagChanging == null)
            {
                ScreenTagChanging += handler;
            }
            else
            {
                // Removing first means a handler registered twice still runs once per raise, and
                // it moves to the end of the call order. With [A, B], registering A again gives
                // [B, A].
                UnregisterOnScreenTagChanging(handler);
                ScreenTagChanging += handler;
            }
        }
        /// <summary>
        /// Matches entries by Method and Target rather than by the delegate instance passed in. It
        /// removes every matching entry, so duplicates added directly through the public event are
        /// cleared too.
        /// </summary>
        public void UnregisterOnScreenTagChanging(Graphics.ScreenTagChangingHandler handler)
        {
            if (ScreenTagChanging != null)
            {
                // GetInvocationList returns an array, so removing subscribers from the event
                // inside this loop does not disturb the iteration.
                foreach (Delegate d in ScreenTagChanging.GetInvocationList())
                {
                    if (d.Method == handler.Method && d.Target == handler.Target)
                    {
                        // The cast is needed because the list holds Delegate. Each -= removes one
                        // occurrence, so [A, A] loses both entries over two passes.
                        ScreenTagChanging -= (Graphics.ScreenTagChangingHandler)d;
                    }
                }
            }
        }
        /// <summary>
        /// The null check keeps a raise with no subscribers from throwing NullReferenceException.
        /// Subscribers run in invocation-list order, and that order depends on Register calls.
        /// </summary>
        private void OnScreenTagChanging(string screenTag)
        {
            if (ScreenTagChanging != null)
                ScreenTagChanging(screenTag);
        }

        public event Graphics.ScreenTagChangedHandler ScreenTagChanged;
        /// <summary>
        /// Works the same way as RegisterOnScreenTagChanging, but on the ScreenTagChanged event,
        /// which is separate. Registering with one event does not subscribe to the other.
        /// </summary>
        public void RegisterOnScreenTagChanged(Graphics.ScreenTagChangedHandler handler)
        {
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
        /// <summary>
        /// Uses the same Method and Target matching, and the same removal over a copied invocation
        /// array, as UnregisterOnScreenTagChanging.
        /// </summary>
        public void UnregisterOnScreenTagChanged(Graphics.ScreenTagChangedHandler handler)
        {
            if (ScreenTagChanged != null)
            {
                foreach (Delegate d in ScreenTagChanged.GetInvocationList())
                {
                    if (d.Method == handler.Method && d.Target == handler.Target)
                    {
                        ScreenTagChanged -= (Graphics.ScreenTagChangedHandler)d;
                    }
                }
            }
        }
        /// <summary>
        /// Raises ScreenTagChanged with the tag string unchanged, and skips the call when no
        /// handler is attached.
        /// </summary>
        private void OnScreenTagChanged(string screenTag)
        {
            if (ScreenTagChanged != null)
                ScreenTagChanged(screenTag);
        }

        
        /// <summary>
        /// Releases each cached graphic object and then nulls its field, so a second call skips
        /// every field. The window is only set to null, not disposed, and because it is static this
        /// clears it for every instance.
        /// </summary>
        public void Dispose()
        {
            if (m_Rectangle2 != null)
            {
                m_Rectangle2.Dispose();
                m_Rectangle2 = null;
            }
            if (m_Rectangle1 != null)
            {
                m_Rectangle1.Dispose();
                m_Rectangle1 = null;
            }
            if (m_UserObject1 != null)
            {
                m_UserObject1.Dispose();
                m_UserObject1 = null;
            }
            if (m_UserObject2 != null)
            {
                m_UserObject2.Dispose();
                m_UserObject2 = null;
            }
            if (m_UserObject3 != null)
            {
                m_UserObject3.Dispose();
                m_UserObject3 = null;
            }
            if (m_UserObject4 != null)
            {
                m_UserObject4.Dispose();
                m_UserObject4 = null;
            }
            if (m_Image1 != null)
            {
                m_Image1.Dispose();
                m_Image1 = null;
            }
            if (m_UserObject6 != null)
            {
                m_UserObject6.Dispose();
                m_UserObject6 = null;
            }
            if (m_UserObject7 != null)
            {
                m_UserObject7.Dispose();
                m_UserObject7 = null;
            }
            if (m_UserObject8 != null)
            {
                m_UserObject8.Dispose();
                m_UserObject8 = null;
            }
            if (m_UserObject5 != null)
            {
                m_UserObject5.Dispose();
                m_UserObject5 = null;
            }
            if (m_UserObject10 != null)
            {
                m_UserObject10.Dispose();
                m_UserObject10 = null;
            }
            if (m_UserObject9 != null)
            {
                m_UserObject9.Dispose();
                m_UserObject9 = null;
            }
            if (m_Bitmap1 != null)
            {
                m_Bitmap1.Dispose();
                m_Bitmap1 = null;
            }
            if (m_Label1 != null)
            {
                m_Label1.Dispose();
                m_Label1 = null;
            }
            if (m_Label2 != null)
            {
                m_Label2.Dispose();
                m_Label2 = null;
            }
            if (m_Label3 != null)
            {
                m_Label3.Dispose();
                m_Label3 = null;
            }
            if (m_Label4 != null)
            {
                m_Label4.Dispose();
                m_Label4 = null;
            }
            if (m_Button5 != null)
            {
                m_Button5.Dispose();
                m_Button5 = null;
            }
            if (m_Image2 != null)
            {
                m_Image2.Dispose();
                m_Image2 = null;
            }
            if (m_Button4 != null)
            {
                m_Button4.Dispose();
                m_Button4 = null;
            }
            if (m_Image3 != null)
            {
                m_Image3.Dispose();
                m_Image3 = null;
            }
            if (m_Button1 != null)
            {
                m_Button1.Dispose();
                m_Button1 = null;
            }
            if (m_Button2 != null)
            {
                m_Button2.Dispose();
                m_Button2 = null;
            }
            if (m_Button3 != null)
            {
                m_Button3.Dispose();
                m_Button3 = null;
            }
            if (m_Button6 != null)
            {
                m_Button6.Dispose();
                m_Button6 = null;
            }
            if (m_Button7 != null)
            {
                m_Button7.Dispose();
                m_Button7 = null;
            }
            if (m_Button8 != null)
            {
                m_Button8.Dispose();
                m_Button8 = null;
            }
            // The window is the last thing cleared, so a failing Dispose on an earlier object
            // leaves the shared window reference in place.
            if (m_oWindow != null)
            {
                m_oWindow = null;
            }
        }
            
        
        /// <summary>
        /// Returns the ValueScript of the first tag property. An empty array throws
        /// IndexOutOfRangeException and a null array throws NullReferenceException. The one-element
        /// array built by the GetTags method with the same suffix satisfies the index.
        /// </summary>
        public object Func____cec947d7_8641_4cdd_b52e_fe37c6fd8ecc(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }
        
        public Kernel.Tag.ITagProperty[] GetTagscec947d7_8641_4cdd_b52e_fe37c6fd8ecc()
        {
            // The key is built by concatenation, giving "SVT_TEMPLATE[16];0". Each call builds a
            // new array and calls GetTagProperty again.
            return new Kernel.Tag.ITagProperty[] {Kernel.Tag.ViewerTagManager.GetTagProperty("SVT_TEMPLATE[" +16.ToString()+ "];0", true)};
        }
        
        public Kernel.Tag.ITagProperty[] GetScreenTagscec947d7_8641_4cdd_b52e_fe37c6fd8ecc()
        {
            // Always returns an empty array and never null, so callers can loop over it without a
            // null check.
            return new Kernel.Tag.ITagProperty[]{};
        }
        
        /// <summary>
        /// Same body as the other Func methods: it reads only index 0 and ignores any further
        /// elements.
        /// </summary>
        public object Func____034f7c5d_3bbc_489f_b104_3eae8e67dd9e(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }
        
        public Kernel.Tag.ITagProperty[] GetTags034f7c5d_3bbc_489f_b104_3eae8e67dd9e()
        {
            // Same pattern as above, giving the key "SVT_TEMPLATE[20];0".
            return new Kernel.Tag.ITagProperty[] {Kernel.Tag.ViewerTagManager.GetTagProperty("SVT_TEMPLATE[" +20.ToString()+ "];0", true)};
        }
        
        public Kernel.Tag.ITagProperty[] GetScreenTags034f7c5d_3bbc_489f_b104_3eae8e67dd9e()
        {
            return new Kernel.Tag.ITagProperty[]{};
        }
        
        public object Func____466e1a02_d77d_4647_aa7f_86d2a07437e4(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }
        
        public Kernel.Tag.ITagProperty[] GetTags466e1a02_d77d_4647_aa7f_86d2a07437e4()
        {
            // Same concatenation, giving the key "SVT_TEMPLATE[19];0".
            return new Kernel.Tag.ITagProperty[] {Kernel.Tag.ViewerTagManager.GetTagProperty("SVT_TEMPLATE[" +19.ToString()+ "];0", true)};
        }
        
        public Kernel.Tag.ITagProperty[] GetScreenTags466e1a02_d77d_4647_aa7f_86d2a07437e4()
        {
            return new Kernel.Tag.ITagProperty[]{};
        }
        
        public object Func____848fd9cb_2e93_486a_bcc3_5bc652a463e3(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }
        
        public Kernel.Tag.ITagProperty[] GetTags848fd9cb_2e93_486a_bcc3_5bc652a463e3()
        {
            // Same concatenation, giving the key "SVT_TEMPLATE[18];0".
            return new Kernel.Tag.ITagProperty[] {Kernel.Tag.ViewerTagManager.GetTagProperty("SVT_TEMPLATE[" +18.ToString()+ "];0", true)};
        }
        
        public Kernel.Tag.ITagProperty[] GetScreenTags848fd9cb_2e93_486a_bcc3_5bc652a463e3()
        {
            return new Kernel.Tag.ITagProperty[]{};
        }
        
        public object Func____23f6bae7_d070_4add_a46d_adf9b87d9c60(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }
        
        public Kernel.Tag.ITagProperty[] GetTags23f6bae7_d070_4add_a46d_adf9b87d9c60()
        {
            // Same concatenation, giving the key "SVT_TEMPLATE[17];0".
            return new Kernel.Tag.ITagProperty[] {Kernel.Tag.ViewerTagManager.GetTagProperty("SVT_TEMPLATE[" +17.ToString()+ "];0", true)};
        }
        
        public Kernel.Tag.ITagProperty[] GetScreenTags23f6bae7_d070_4add_a46d_adf9b87d9c60()
        {
            return new Kernel.Tag.ITagProperty[]{};
        }
        
        public object Func____c9aaf029_af9b_41b4_b3ab_3b381120f441(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }
        
        public Kernel.Tag.ITagProperty[] GetTagsc9aaf029_af9b_41b4_b3ab_3b381120f441()
        {
            // Uses the fixed key "DATE;0" instead of an indexed SVT_TEMPLATE key. Its Func partner
            // still reads only index 0 of the array.
            return new Kernel.Tag.ITagProperty[] {Kernel.Tag.ViewerTagManager.GetTagProperty("DATE;0", true)};
        }
        
        public Kernel.Tag.ITagProperty[] GetScreenTagsc9aaf029_af9b_41b4_b3ab_3b381120f441()
        {
            return new Kernel.Tag.ITagProperty[]{};
        }
        
        public object Func____c6f45959_90db_497c_81b7_aa65ac9cebd7(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }
        
        public Kernel.Tag.ITagProperty[] GetTagsc6f45959_90db_497c_81b7_aa65ac9cebd7()
        {
            // Uses the fixed key "TIME;0". Like the DATE pair, its array has one element, which
            // matches the index its Func partner reads.
            return new Kernel.Tag.ITagProperty[] {Kernel.Tag.ViewerTagManager.GetTagProperty("TIME;0", true)};
        }
        
        public Kernel.Tag.ITagProperty[] GetScreenTagsc6f45959_90db_497c_81b7_aa65ac9cebd7()
        {
            return new Kernel.Tag.ITagProperty[]{};
        }
        
        public object Func____2543ac35_0f63_4043_9290_1245b622eeb9(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }
        
        public Kernel.Tag.ITagProperty[] GetTags2543ac35_0f63_4043_9290_1245b622eeb9()
        {
            // Same concatenation, giving the key "SVT_TEMPLATE[21];0".
            return new Kernel.Tag.ITagProperty[] {Kernel.Tag.ViewerTagManager.GetTagProperty("SVT_TEMPLATE[" +21.ToString()+ "];0", true)};
        }
        
        public Kernel.Tag.ITagProperty[] GetScreenTags2543ac35_0f63_4043_9290_1245b622eeb9()
        {
            return new Kernel.Tag.ITagProperty[]{};
        }
        
        /// <summary>
        /// The sender argument is not used. The fixed string "Services1" is the only value passed
        /// to RunServiceClient.
        /// </summary>
        public void Services1(Kernel.Logic.ILogicalUnit sender)
        {
            Kernel.AppClient.RunServiceClientHelper.RunServiceClient("Services1");
        }
        
        /// <summary>
        /// Passes the fixed string "Startup" to RunServiceClient and, like Services1, ignores
        /// sender.
        /// </summary>
        public void Startup(Kernel.Logic.ILogicalUnit sender)
        {
            Kernel.AppClient.RunServiceClientHelper.RunServiceClient("Startup");
        }
        
    }
}
