using ConfigSuite.AttributeHelper;
using Editors;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace TagsEditor.PropertyObjects
{
	/// <inheritdoc />
	public class Templates : ResourceDictionary, IComponentConnector, IStyleConnector
	{
		private bool _contentLoaded;


		/// <summary>
		/// InitializeComponent
		/// </summary>
		[GeneratedCode("PresentationBuildTasks", "9.0.8.0")]
		[DebuggerNonUserCode]
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			Uri resourceLocater = new Uri("/TagsEditor;V4.1.5.0;component/propertyobjects/templates.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocater);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "9.0.8.0")]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			_contentLoaded = true;
		}

		void OnSelected(object sender, RoutedEventArgs e)
		{
		}

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "9.0.8.0")]
		void IStyleConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 1:
					((ComboBox)target).SelectionChanged += OnSelected;
					((ComboBox)target).TargetUpdated += OnTargetUpdated;
					break;
			}
		}

		void OnTargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
		{
		}
	}
}
