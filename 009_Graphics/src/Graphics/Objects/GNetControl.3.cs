/*
 * Renders a hosted Windows Forms control for the web client and adapts it inside the desktop
 * editor and runtime. The four type names in WebSupported decide what IsSupported returns, and
 * that in turn chooses the inline style that GetStyle returns and whether HTMLHeadCode adds its
 * stylesheet. FormsResize finds the NetControlWrapper that hosts the control and changes one
 * dimension per call. The script members and LoadComponentData use Config: when the control has
 * custom properties or methods, a generated script type is compiled and cached at design time, and
 * a generated script object is created by reflection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using ConfigSuite;
using Editors;
using Graphics.Dialogs;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;
using NetControlScripts;

namespace Graphics.Objects
{
	public partial class GNetControl : AbstractGObjectNetControls, ICloneable, IEventHandler
	{
        [Browsable(false), Editors.HideProperty]
        public bool IsSupported
        {
            // List<string>.Contains uses exact, case-sensitive string equality, so the type name
            // has to match one of the WebSupported entries character for character.
            get { return GNetControl.WebSupported.Contains(this.controlTypeName); }
        }

        /// <summary>
        /// relação de controles que são suportados no cliente web
        /// </summary>
        public static List<string> WebSupported
        {
            get
            {
                // A new list is built on every access, so callers can't change the shared set. The
                // cost is that each IsSupported check allocates a new list.
                List<string> list = new List<string>();

                list.Add("System.Windows.Forms.DateTimePicker");
                list.Add("System.Windows.Forms.ListBox");
                list.Add("System.Windows.Forms.ListView");
                list.Add("System.Windows.Forms.TrackBar");

                return list;
            }
        }

        /// <summary>
        /// Retorno da string que informa o estilo do componente no WEB
        /// </summary>
        public override string GetStyle
        {
            get
            {
                // Unsupported controls have no web counterpart. They are drawn as a white box with
                // black centred text, so this style carries colour, font and alignment as well as
                // position.
                if (!IsSupported)
                {
                    // Width and height are rounded before the cast, so 79.6 becomes "80". Top,
                    // left and line-height are cast directly, which truncates, so 79.6 becomes
                    // "79".
                    return " style=\"position:absolute; top:" + ((int)Location.Top.Value.Value).ToString().Replace(',', '.') +
                        "px; left:" + ((int)Location.Left.Value.Value).ToString().Replace(',', '.') +
                        "px; width:" + ((int)Math.Round((decimal)Size.Width.Value.Value, 0)).ToString().Replace(',', '.') +
                        "px; height:" + ((int)Math.Round((decimal)Size.Height.Value.Value, 0)).ToString().Replace(',', '.') +
                        "px; Color:#000000; background-color:#FFFFFF; font-size:" +
                        (Size.Width.Value < 80 || Size.Height.Value <= 20 ? "8" : "12") +
                        "px; font-family:'Segoe UI', sans; line-height:" + ((int)Size.Height.Value.Value).ToString().Replace(',', '.') +
                        "px; text-align:Center; word-wrap:break-word; overflow:hidden; z-index:" + this.ZIndex.ToString() +
                        ";";
                }

                // Supported controls only need position, size and stacking order, because the web
                // client draws them itself.
                return " style=\"position:absolute; top:" + ((int)Location.Top.Value.Value).ToString().Replace(',', '.') +
                    "px; left:" + ((int)Location.Left.Value.Value).ToString().Replace(',', '.') +
                    "px; width:" + ((int)Math.Round((decimal)Size.Width.Value.Value, 0)).ToString().Replace(',', '.') +
                    "px; height:" + ((int)Math.Round((decimal)Size.Height.Value.Value, 0)).ToString().Replace(',', '.') +
                    "px; z-index:" + this.ZIndex.ToString() +
                    ";";
            }
        }

        /// <summary>
        /// Retorna um o código HTML que deve ser posto no HEAD caso exista algum componente
        /// webForms insero nesta página
        /// </summary>
        public override string HTMLHeadCode
        {
            get
            {
                // Unsupported controls add nothing beyond the base head code.
                if (!IsSupported)
                {
                    return base.HTMLHeadCode;
                }

                // Starting from base.HTMLHeadCode keeps whatever the base class emits and puts the
                // list-view stylesheet after it.
                StringBuilder HTMLHead = new StringBuilder(base.HTMLHeadCode);

                HTMLHead.Append("\t\t<style type='text/css'>\n");
                HTMLHead.Append("\t\t\t#lstViewResultado .bDiv {\n");
                HTMLHead.Append("\t\t\tbackground-color: #F0F8FF;\n");
                HTMLHead.Append("\t\t\t}\n\n");

                HTMLHead.Append("\t\t\t#lstViewResultado {\n");
                HTMLHead.Append("\t\t\tborder: 1px solid #39F;\n");
                HTMLHead.Append("\t\t\toverflow-y: auto;\n");
                HTMLHead.Append("\t\t\toverflow-x: auto;\n");
                // The scroll container is limited to the control's designed size, rounded to whole
                // pixels. Anything larger scrolls because of the overflow rules above.
                HTMLHead.Append("\t\t\tmax-height: " + Math.Round((decimal)Size._Height, 0).ToString() + "px;\n");
                HTMLHead.Append("\t\t\tmax-width: " + Math.Round((decimal)Size._Width, 0).ToString() + "px;\n");
                HTMLHead.Append("\t\t\t}\n\n");

                HTMLHead.Append("\t\t\t#lstViewResultado table thead tr th {\n");
                HTMLHead.Append("\t\t\tbackground-color: #B0E0E6;\n");
                HTMLHead.Append("\t\t\tcolor: #FFFFFF;\n");
                HTMLHead.Append("\t\t\theight: 20px !important;\n");
                HTMLHead.Append("\t\t\t}\n\n");

                HTMLHead.Append("\t\t\t#lstViewResultado table tbody tr td,\n");
                HTMLHead.Append("\t\t\t#lstViewResultado table tbody tr td div input[type=text] {\n");
                HTMLHead.Append("\t\t\tbackground: #FFFFFF;\n");
                HTMLHead.Append("\t\t\t}\n\n");

                HTMLHead.Append("\t\t\t#lstViewResultado table tbody tr.erow td,\n");
                HTMLHead.Append("\t\t\t#lstViewResultado table tbody tr.erow td div input[type=text] {\n");
                HTMLHead.Append("\t\t\tbackground: #F0F8FF;\n");
                HTMLHead.Append("\t\t\t}\n\n");

                HTMLHead.Append("\t\t\t#lstViewResultado table tbody tr.highlight td,\n");
                HTMLHead.Append("\t\t\t#lstViewResultado table tbody tr.highlight td div input[type=text] {\n");
                HTMLHead.Append("\t\t\tbackground: #F5F5DC;\n");
                HTMLHead.Append("\t\t\t}\n\n");

                HTMLHead.Append("\t\t\t#lstViewResultado table tbody tr td div input[type=text],\n");
                HTMLHead.Append("\t\t\t#lstViewResultado table tbody tr.erow td div input[type=text],\n");
                HTMLHead.Append("\t\t\t#lstViewResultado table tbody tr.highlight td div input[type=text] {\n");
                HTMLHead.Append("\t\t\tborder: 0;\n");
                HTMLHead.Append("\t\t\t}\n\n");

                HTMLHead.Append("\t\t\t#lstViewResultado table tbody tr td.highlightInput div input[type=text] {\n");
                HTMLHead.Append("\t\t\tbackground: #FFF !important;\n");
                HTMLHead.Append("\t\t\t}\n");
                HTMLHead.Append("\t\t</style>\n");

                return HTMLHead.ToString();
            }
        }


        #region _Resize_
        /// <summary>
        /// Método que faz o Resize para o componente
        /// </summary>
        /// <param name="newSize">New size of Control</param>
        /// <param name="isWidth">Flag to indicate resize by width or height</param>
		public void FormsResize(System.Drawing.Size newSize, bool isWidth)
		{
            // This stays null until one of the branches below finds a wrapper. If none matches,
            // the method returns before the variable is used.
            NetControlWrapper _netControl = null;

            #region runtime properties update

            if (this.Component is NetControlWrapper)
            {
                // When the component is also a ContentControl, the wrapper in its content takes
                // priority over the component itself.
                if (this.Component is System.Windows.Controls.ContentControl)
                {
                    _netControl = this.ContentControlComponent as NetControlWrapper;
                }

                // This falls back to the component itself when the content is not a
                // NetControlWrapper.
                if (_netControl == null)
                {
                    _netControl = this.Component as NetControlWrapper;
                }
            }
            else if ((this.Component is System.Windows.Controls.ContentControl) && (this.ContentControlComponent is NetControlWrapper))
            {
                _netControl = this.ContentControlComponent as NetControlWrapper;
            }
			else
			{
				// Components without a NetControlWrapper in either place are left unchanged.
				return;
			}
			#endregion

            // ListBox.IntegralHeight makes Windows Forms snap the height to whole items. It is
            // switched off so that the height set below is applied as given.
            if ((_netControl.wfHost.Child is System.Windows.Forms.ListBox) && ((System.Windows.Forms.ListBox)_netControl.wfHost.Child).IntegralHeight)
            {
                ((System.Windows.Forms.ListBox)_netControl.wfHost.Child).IntegralHeight = false;
            }
            else if (!isWidth && (_netControl.wfHost.Child is System.Windows.Forms.ComboBox))
            {
                ((System.Windows.Forms.ComboBox)_netControl.wfHost.Child).IntegralHeight = false;
                ((System.Windows.Forms.ComboBox)_netControl.wfHost.Child).DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;

                // The item height is the new height minus 6. For example, 26 gives 20. For heights
                // of 6 or less the ItemHeight setting is skipped.
                if (newSize.Height - 6 > 0)
                {
                    ((System.Windows.Forms.ComboBox)_netControl.wfHost.Child).ItemHeight = newSize.Height - 6;
                }
            }

            // Only the dimension named by isWidth is applied, so a full resize needs two calls.
            if (isWidth)
            {
                // The size is compared before it is assigned, so a call with the current value
                // does not set it again.
                if (_netControl.wfHost.Child.Width != Convert.ToInt32(newSize.Width))
                {
                    _netControl.wfHost.Child.Width = Convert.ToInt32(newSize.Width);
                }
            }
            else
            {
                if (_netControl.wfHost.Child.Height != Convert.ToInt32(newSize.Height))
                {
                    _netControl.wfHost.Child.Height = Convert.ToInt32(newSize.Height);
                }
            }
        }
		#endregion


        public override Type getScriptWrapper()
		{
            // The compiled script type is used only while editing. At runtime this always returns
            // INetControl.
            if (!RuntimeConfiguration.Program.IsRuntime)
            {
                #region Logic Properties Updater
                // A wrapper is compiled only when the control has custom properties or methods.
                // Otherwise the INetControl interface is enough.
                if (this.Config.ControlProperties.Count > 0 || this.Config.ControlMethods.Count > 0)
                {
                    this.Config.ControlType = this.ControlType;

                    // The compiled type is cached in controlBaseType and rebuilt only after
                    // hasChanged is set. Clearing hasChanged afterwards stops the next call from
                    // compiling again.
                    if (this.controlBaseType == null || this.hasChanged)
                    {
                        this.controlBaseType = this.CompileScriptType();
                        this.hasChanged = false;
                    }

                    // If compilation produced no type, execution falls through to INetControl.
                    if (this.controlBaseType != null)
                    {
                        return this.controlBaseType;
                    }
                }
                #endregion
            }

            return typeof(INetControl);
		}

		public override IAbstractGObject getScriptWrapperObject()
		{
            // Creating the generated object needs both custom members and a document logic object,
            // because that object's assembly is where the type is looked up.
            if ((this.Config.ControlProperties.Count > 0 || this.Config.ControlMethods.Count > 0) &&
                (this.ParentDocument != null) && (this.ParentDocument.DocLogic != null))
            {
                // aqui gera classe de programação
                return ParentDocument.DocLogic.GetType().Assembly.CreateInstance(string.Format("Graphics.Objects.ScriptObjects.Script{0}", this.Name.Text), false, BindingFlags.CreateInstance, null, new object[] { this }, null, null) as IAbstractGObject;
            }

            // This is the default script object for controls with no custom members or with no
            // document logic.
            return new NetControlScript(this);
		}

		protected override void LoadComponentData()
		{
            // A control that fails CheckViability loads no data at all, and the base loader is
            // skipped too.
            if (!this.CheckViability())
            {
                return;
            }

            base.LoadComponentData();

            // When IsSubscribed is set, the wrapper is enabled and Config is not rewritten.
            if (this.IsSubscribed)
            {
                if (this.Component is NetControlWrapper)
                {
                    ((NetControlWrapper)this.Component).ControlEnabled = true;
                }
                return;
            }

            #region Logic Properties Updater
            // This copies the control type, the browse flag and any assembly path into Config, so
            // that the design-time script compilation in getScriptWrapper has them.
            this.Config.ControlType = m_tControl;
            this.Config.IsBrowseable = this.IsBrowseable;

            // Envia o caminho da DLL
            if (this.PathBrowse != null)
            {
                this.Config.AssemblyPath = this.PathBrowse;
            }
            #endregion

            // On this path the hosted control is left disabled.
            if (this.Component is NetControlWrapper)
            {
                ((NetControlWrapper)this.Component).ControlEnabled = false;
            }
		}
	}
}
