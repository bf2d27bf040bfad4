/*
 * Supplies the parts of a document control that hosts a Windows Forms control: the script
 * interface type and script object used for it, resizing of the hosted control, loading of its
 * assembly configuration, and the inline style and head CSS written when the document is exported
 * to GWeb. Script lookup depends on whether Config holds any control properties or methods; with
 * none, the generic INetControl interface and NetControlScript wrapper are used. Web export
 * depends on IsSupported, which checks the control's type name against a fixed list.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows;
using System.Windows.Forms;
using System.Text;
using System.Windows.Controls;
using Graphics.Dialogs;
using Graphics.Objects.Properties;
using Graphics.Objects.RuntimeWrappers;

using Kernel.DataStructures;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.DisplayObjectInfo;
using ConfigSuite.RuntimeConfiguration;
using ConfigSuite.Serializers;

using Graphics.Objects.Resources;

using Editors;
using Kernel.Tag;

namespace Graphics.Objects
{
	/// <summary>
	/// Classe responsável por cuidar da inserção de Controles no Documento
	/// </summary>
	public partial class GNetControl : AbstractGObjectNetControls, ICloneable, Kernel.Tag.IEventHandler
	{
		/// <summary>
		/// Retorna o tipo do objeto que representa este controle net
		/// </summary>
		/// <returns></returns>
		public override Type getScriptWrapper()
		{
			// At runtime the generic interface is always returned, so neither the cache nor Config
			// is touched.
			if (RuntimeConfiguration.Program.IsRuntime)
				return typeof(Graphics.Objects.ScriptObjects.INetControl);

			// With no configured properties and no configured methods there is nothing specific to
			// expose, so the generic interface is used.
			if ((Config.ControlProperties.Count <= 0) && (Config.ControlMethods.Count <= 0))
				return typeof(Graphics.Objects.ScriptObjects.INetControl);

			// Config is given the current control type before the interface type may be rebuilt
			// below.
			Config.ControlType = ControlType;

			// ControlBaseType acts as a cache: it is rebuilt only when empty or when hasChanged is
			// set. Clearing the flag lets later calls reuse it until the next change.
			if ((ControlBaseType == null) || hasChanged)
			{
				ControlBaseType = GetScriptInterfaceType();

				hasChanged = false;
			}

			// If the lookup yields no type, the generic interface is used instead.
			if (ControlBaseType == null)
				return typeof(Graphics.Objects.ScriptObjects.INetControl);

			return ControlBaseType;
		}

		/// <summary>
		/// Retorna o objeto que encapsula este controle net
		/// </summary>
		/// <returns></returns>
		public override Graphics.Objects.ScriptObjects.IAbstractGObject getScriptWrapperObject()
		{
			// This is the same empty-configuration test as getScriptWrapper, so the type and the
			// object fall back together.
			if ((Config.ControlProperties.Count <= 0) && (Config.ControlMethods.Count <= 0))
				return new NetControlScripts.NetControlScript(this);

			// The class name is built from Name.Text; for example, "Grid1" gives
			// "Graphics.Objects.ScriptObjects.ScriptGrid1". It is looked up in the assembly that
			// defines DocLogic's type, and this control is its one constructor argument.
			// Assembly.CreateInstance returns null for an unknown name, and "as" gives null for a
			// type that is not IAbstractGObject, so the result here can be null.
			if ((ParentDocument != null) && (ParentDocument.DocLogic != null))
				return ParentDocument.DocLogic.GetType().Assembly.CreateInstance(
					String.Format("Graphics.Objects.ScriptObjects.Script{0}", Name.Text), // Nome da Classe
					false,                                                                // Ignorar Case no Nome da Classe
					BindingFlags.CreateInstance,                                          // Resolução por Assinatura
					null,                                                                 // Binder de Argumentos, null para default
					new object[] { this },										          // Argumentos do Construtor
					null, null                                                            // Cultura, Ativação -- Ambos devem ser null
					) as Graphics.Objects.ScriptObjects.IAbstractGObject;

			// This fallback is reached only when there is no parent document or no DocLogic.
			return new NetControlScripts.NetControlScript(this);
		}

		/// <summary>
		/// Resize do form
		/// </summary>
		/// <param name="newSize"></param>
		/// <param name="isWidth"></param>
		public void FormsResize(System.Drawing.Size newSize, bool isWidth)
		{
			// When Component is a WPF ContentControl, the wrapper sits in ContentControlComponent.
			// Otherwise Component itself is expected to be the wrapper.
			NetControlWrapper formControl = null;

			if ((Component is System.Windows.Controls.ContentControl) && (ContentControlComponent is NetControlWrapper))
				formControl = ContentControlComponent as NetControlWrapper;
			else
				formControl = Component as NetControlWrapper;

			// Anything other than a NetControlWrapper is left unsized.
			if (formControl == null)
				return;

			// IntegralHeight is switched off on every call, for width or height, so that the
			// height set below is not snapped to whole items.
			if (formControl.wfHost.Child is System.Windows.Forms.ListBox)
			{
				System.Windows.Forms.ListBox listBox = formControl.wfHost.Child as System.Windows.Forms.ListBox;

				if (listBox.IntegralHeight)
					listBox.IntegralHeight = false;
			}
			else if (!isWidth && (formControl.wfHost.Child is System.Windows.Forms.ComboBox))
			{
				// The combo box is adjusted only on a height resize. Its ItemHeight becomes the
				// new height minus 6; for example, height 26 gives ItemHeight 20.
				System.Windows.Forms.ComboBox comboBox = formControl.wfHost.Child as System.Windows.Forms.ComboBox;
				int itemHeightOffset = 6;

				comboBox.IntegralHeight = false;
				comboBox.DrawMode = DrawMode.OwnerDrawVariable;

				// A height of 6 or less leaves ItemHeight unchanged, so the value is never zero or
				// negative.
				if ((newSize.Height - itemHeightOffset) > 0)
					comboBox.ItemHeight = newSize.Height - itemHeightOffset;
			}

			// Each call applies one dimension: a width call sets only Width and returns, and any
			// other call sets only Height.
			if (isWidth)
			{
				if (formControl.wfHost.Child.Width != Convert.ToInt32(newSize.Width))
					formControl.wfHost.Child.Width = Convert.ToInt32(newSize.Width);

				return;
			}

			if (formControl.wfHost.Child.Height != Convert.ToInt32(newSize.Height))
				formControl.wfHost.Child.Height = Convert.ToInt32(newSize.Height);
		}

		/// <summary>
		/// Loads the asssembly configurations
		/// </summary>
		protected override void LoadComponentData()
		{
			// When CheckViability fails, nothing is loaded, not even the base data.
			if (!CheckViability())
				return;

			/////////////////////////////////////

			base.LoadComponentData();

			/////////////////////////////////////

			if (IsSubscribed)
			{
				// A subscribed control is enabled and returns early, so Config keeps whatever it
				// already holds.
				if (Component is Graphics.Dialogs.NetControlWrapper)
					(Component as Graphics.Dialogs.NetControlWrapper).ControlEnabled = true;

				return;
			}

            // An unsubscribed control copies its type and browse flag into Config and is disabled.
            Config.ControlType = m_tControl;

            Config.IsBrowseable = IsBrowseable;

            // The assembly path is overwritten only when PathBrowse is set, so a null value keeps
            // the existing path.
            if (PathBrowse != null) Config.AssemblyPath = PathBrowse;

			if (Component is Graphics.Dialogs.NetControlWrapper)
				(Component as Graphics.Dialogs.NetControlWrapper).ControlEnabled = false;
		}

		/// <summary>
		/// Parametro que informa se o controle atual é suportado pelo GWeb.
		/// </summary>
		[Editors.HidePropertyAttribute, Browsable(false)]
		public bool IsSupported
		{
			// The match is an exact, case-sensitive comparison of the full type name against
			// WebSupported.
			get { return WebSupported.Contains(controlTypeName); }
		}

		/// <summary>
		/// Lista de controles que o GWeb suporta
		/// </summary>
		public static List<string> WebSupported
		{
			get
            {
                // A new list is built on every access, so changes a caller makes to it never reach
                // other callers.
                return new
                    List<string>
                        {
                            "System.Windows.Forms.DateTimePicker",
                            "System.Windows.Forms.ListBox",
                            "System.Windows.Forms.ListView",
                            "System.Windows.Forms.TrackBar"
                    };
            }
		}

		/// <summary>
		/// Estilo inline do Controle GWeb
		/// </summary>
		/// <returns></returns>
		public override string GetStyle
		{
			get
			{
				// An unsupported control gets a placeholder box with black text on white, centred,
				// whose line-height equals its height. Font size is 8 when width is under 80 or
				// height is at most 20, and 12 otherwise; for example, 70x30 gives 8 and 100x30
				// gives 12. Top and left are truncated, while width and height go through decimal
				// Math.Round, which rounds halves to even: 10.5 becomes 10 and 11.5 becomes 12.
				if (!IsSupported)
					return " style=\"position:absolute; top:" + (int)Location.Top.Value + "px; left:" + (int)Location.Left.Value + "px; width:" + ((int)Math.Round(((decimal)Size.Width.Value), 0)).ToString().Replace(',', '.') + "px; height:" + ((int)Math.Round(((decimal)Size.Height.Value), 0)).ToString().Replace(',', '.') + "px; Color:#000000; background-color:#FFFFFF; font-size:" + ((Size.Width.Value < 80 || Size.Height.Value <= 20) ? ("8") : ("12")) + "px; font-family:'Segoe UI', sans; line-height:" + ((int)Size.Height.Value).ToString().Replace(',', '.') + "px; text-align:Center; word-wrap:break-word; overflow:hidden; z-index:" + ZIndex + ";";
				else
					return " style=\"position:absolute; top:" + (int)Location.Top.Value + "px; left:" + (int)Location.Left.Value + "px; width:" + ((int)Math.Round(((decimal)Size.Width.Value), 0)).ToString().Replace(',', '.') + "px; height:" + ((int)Math.Round(((decimal)Size.Height.Value), 0)).ToString().Replace(',', '.') + "px; z-index:" + ZIndex + ";";
			}
		}

		public override string HTMLHeadCode
		{
			get
			{
				// An unsupported control adds nothing beyond the base head code.
				if (!IsSupported)
					return base.HTMLHeadCode;

				// A supported control appends a style block after the base head code. Its
				// selectors all target the fixed id lstViewResultado, whatever the control type.
				StringBuilder sb = new StringBuilder(base.HTMLHeadCode);

				sb.Append("\t\t<style type='text/css'>\n");
				sb.Append("\t\t\t#lstViewResultado .bDiv {\n");
				sb.Append("\t\t\tbackground-color: #F0F8FF;\n");
				sb.Append("\t\t\t}\n\n");
				sb.Append("\t\t\t#lstViewResultado {\n");
				sb.Append("\t\t\tborder: 1px solid #39F;\n");
				sb.Append("\t\t\toverflow-y: auto;\n");
				sb.Append("\t\t\toverflow-x: auto;\n");
				// The maximum height and width come from Size._Height and Size._Width rather than
				// the Value properties used in GetStyle, and they are rounded to whole pixels.
				sb.Append("\t\t\tmax-height: " + Math.Round((decimal)Size._Height, 0).ToString() + "px;\n");
				sb.Append("\t\t\tmax-width: " + Math.Round((decimal)Size._Width, 0).ToString() + "px;\n");
				sb.Append("\t\t\t}\n\n");
				sb.Append("\t\t\t#lstViewResultado table thead tr th {\n");
				sb.Append("\t\t\tbackground-color: #B0E0E6;\n");
				sb.Append("\t\t\tcolor: #FFFFFF;\n");
				sb.Append("\t\t\theight: 20px !important;\n");
				sb.Append("\t\t\t}\n\n");
				sb.Append("\t\t\t#lstViewResultado table tbody tr td,\n");
				sb.Append("\t\t\t#lstViewResultado table tbody tr td div input[type=text] {\n");
				sb.Append("\t\t\tbackground: #FFFFFF;\n");
				sb.Append("\t\t\t}\n\n");
				sb.Append("\t\t\t#lstViewResultado table tbody tr.erow td,\n");
				sb.Append("\t\t\t#lstViewResultado table tbody tr.erow td div input[type=text] {\n");
				sb.Append("\t\t\tbackground: #F0F8FF;\n");
				sb.Append("\t\t\t}\n\n");
				sb.Append("\t\t\t#lstViewResultado table tbody tr.highlight td,\n");
				sb.Append("\t\t\t#lstViewResultado table tbody tr.highlight td div input[type=text] {\n");
				sb.Append("\t\t\tbackground: #F5F5DC;\n");
				sb.Append("\t\t\t}\n\n");
				sb.Append("\t\t\t#lstViewResultado table tbody tr td div input[type=text],\n");
				sb.Append("\t\t\t#lstViewResultado table tbody tr.erow td div input[type=text],\n");
				sb.Append("\t\t\t#lstViewResultado table tbody tr.highlight td div input[type=text] {\n");
				sb.Append("\t\t\tborder: 0;\n");
				sb.Append("\t\t\t}\n\n");
				sb.Append("\t\t\t#lstViewResultado table tbody tr td.highlightInput div input[type=text] {\n");
				sb.Append("\t\t\tbackground: #FFF !important;\n");
				sb.Append("\t\t\t}\n");
				sb.Append("\t\t</style>\n");

				return sb.ToString();
			}
		}
	}
}
