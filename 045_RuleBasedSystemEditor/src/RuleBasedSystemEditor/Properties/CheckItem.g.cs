using System;
using System.ComponentModel;

using Kernel.Logic;
using Kernel.Collections;

namespace RuleBasedSystemEditor.Properties
{
	[System.Runtime.Serialization.DataContract(Namespace="RuleBasedSystemEditor.Properties", Name="SvConnectorInfo")]
	public class SvConnectorInfo : System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
	{
		#region Properties

		[System.Runtime.Serialization.DataMember(Name="Id")]
		private System.Guid _Id;
		[System.Runtime.Serialization.DataMember(Name="SourceName")]
		private String _SourceName;
		[System.Runtime.Serialization.DataMember(Name="SinkName")]
		private String _SinkName;
		[System.Runtime.Serialization.DataMember(Name="ConnectorValue")]
		private String _ConnectorValue;
		public System.Guid Id
		{
			get
			{
				return _Id;
			}
			set
			{
				if (_Id != value)
				{
					_Id = value;
					
				}
			}
		}
		public String SourceName
		{
			get
			{
				return _SourceName;
			}
			set
			{
				if (_SourceName != value)
				{
					_SourceName = value;
					
				}
			}
		}
		public String SinkName
		{
			get
			{
				return _SinkName;
			}
			set
			{
				if (_SinkName != value)
				{
					_SinkName = value;
					
				}
			}
		}
		public String ConnectorValue
		{
			get
			{
				return string.IsNullOrEmpty(_ConnectorValue) ? "true" : _ConnectorValue;
			}
			set
			{
				if (_ConnectorValue != value)
				{
					SetChanging("SvConnectorInfo");
					_ConnectorValue = value;
					SetChanged("ConnectorValue");
				}
			
			}
		}

		public SvConnectorInfo Clone()
		{
			return new SvConnectorInfo
			{
				Id = Id,
				SourceName = SourceName,
				SinkName = SinkName,
				ConnectorValue = ConnectorValue
			};
		}

		public bool Equals(SvConnectorInfo other)
		{
			if ( other == null) return false;
			if (!(this.Id == other.Id)) return false;
			if (!(this.SourceName == other.SourceName)) return false;
			if (!(this.SinkName == other.SinkName)) return false;
			if (!(this.ConnectorValue == other.ConnectorValue)) return false;
			return true;
		}

		#endregion
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		protected void SetChanged(string prop)
		{
			var h = PropertyChanged;
			if (h == null) return;
			h(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
		}
		public void RegisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
	    {
	        if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
	        {
	            return;
	        }
	        if (PropertyChanged != null)
	        {
	            UnregisterOnPropertyChanged(handler);
	        }
	        PropertyChanged += handler;
	    }
		public void UnregisterOnPropertyChanged(System.ComponentModel.PropertyChangedEventHandler handler)
		{
			if (PropertyChanged != null)
			{
				var invocations = this.PropertyChanged.GetInvocationList();
				for (int i = 0; i < invocations.Length; i++)
				{
					var remove = invocations[i];
					if (remove.Method == handler.Method)
					{
						PropertyChanged -= (System.ComponentModel.PropertyChangedEventHandler)remove;
					}
				}
			}
		}
		public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;
		protected void SetChanging(string name)
		{
			System.ComponentModel.PropertyChangingEventArgs args;
			var h = PropertyChanging;
			if (h == null) return;
			args = new System.ComponentModel.PropertyChangingEventArgs(name);
			h(this, args);
		}
		protected void SetChanging(Kernel.Collections.PHINotifyCollectionChangingEventArgs args)
		{
			var h = PropertyChanging;
			if (h == null) return;
			h(this, args);
		}
		public void RegisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
	    {
	        if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
	        {
	            return;
	        }
	        if (PropertyChanging != null)
	        {
	            UnregisterOnPropertyChanging(handler);
	        }
	        PropertyChanging += handler;        
	    }
		public void UnregisterOnPropertyChanging(System.ComponentModel.PropertyChangingEventHandler handler)
		{
			if (PropertyChanging != null)
			{
				var invocations = this.PropertyChanging.GetInvocationList();
				for (int i = 0; i < invocations.Length; i++)
				{
					var remove = invocations[i];
					if (remove.Method == handler.Method)
					{
						PropertyChanging -= (System.ComponentModel.PropertyChangingEventHandler)remove;
					}
				}
			}
		}
		public SvConnectorInfo()
		{
		}
		static SvConnectorInfo()
		{
		}
	}
}
