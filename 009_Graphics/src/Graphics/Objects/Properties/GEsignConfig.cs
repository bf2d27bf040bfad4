/*
 * Holds an e-signature setting, made of a flag and a message template, as a property container
 * whose setters report changes through SetChanging and SetChanged. GetMessage fills the "{value}"
 * placeholder from ValueParam, which has no DataMember attribute and is not copied by Clone.
 * CompareTo returns 0 only when both fields match and 1 otherwise, so it works as an equality test
 * rather than an ordering.
 */
using System;
using System.Collections.Generic;

namespace Graphics.Objects.Properties
{
	[Serializable]
	public class GEsignConfig : Editors.AbstractPropertyContainer, ICloneable , IComparable, IGraphicProperty, Kernel.Helpers.ICommonProperty
	{
		[System.Runtime.Serialization.DataMember(Name = "HasEsign")]
		private bool m_HasEsign = true;		
		public bool HasEsign
		{
			get { return m_HasEsign; }
			set
			{
				// Assigning an equal value raises no change notifications at all.
				if (m_HasEsign != value)
				{
					// During undo/redo the value is stored without SetChanging, but SetChanged
					// below still fires.
					if (InUndoRedo)
					{						
						m_HasEsign = value;					
					}
					else
					{
						SetChanging("HasEsign");
						m_HasEsign = value;					
					}
					SetChanged("HasEsign");
				}
			}			
		}

		[System.Runtime.Serialization.DataMember(Name = "Message")]
		private string m_Message = "";
		public string Message
		{
			get { return m_Message; }
			set
			{
				if (m_Message != value)
				{
					if (InUndoRedo)
					{						
						m_Message = value;					
					}
					else
					{
						SetChanging("Message");
						m_Message = value;					
					}
					SetChanged("Message");
				}
			}			
		}

		private string _valueParam = "";
		public string ValueParam
		{
			get { return _valueParam; }
			set
			{
				_valueParam = value;
			}
		}

		public string GetMessage()
		{
			// m_Message is set to null by Dispose, so this returns "" in that case instead of
			// null.
			if (m_Message != null)
			{
				if (m_Message.Contains("{value}"))
				{
					// Every occurrence is replaced, e.g. "Limit {value}" with ValueParam "5" gives
					// "Limit 5".
					return m_Message.Replace("{value}", _valueParam);
				}
				else
				{
					return m_Message;
				}
			}
			else
			{
				return "";
			}
		}	

		public virtual object Clone()
		{
			// Creating the runtime type lets derived classes clone as themselves; it requires a
			// public parameterless constructor.
			GEsignConfig GEsignConfig = (GEsignConfig)Activator.CreateInstance(this.GetType());

			GEsignConfig.HasEsign = this.HasEsign;
			GEsignConfig.Message = this.Message;
			return GEsignConfig;
		}

		public virtual object Clone(object obj)
		{
			// This overload copies from the argument rather than from this instance, and returns
			// null for any other type.
			if(!(obj is GEsignConfig))
			{
				return null;
			}

			GEsignConfig GEsignConfig = (GEsignConfig)Activator.CreateInstance(this.GetType());

			GEsignConfig.HasEsign = ((GEsignConfig)obj).HasEsign;
			GEsignConfig.Message = ((GEsignConfig)obj).Message;
			return GEsignConfig;
		}

		//comparable implementation

		public int CompareTo(object obj)
		{
			GEsignConfig GEsignConfigObj = obj as GEsignConfig;

			// No path returns -1, so sorting with this comparison gives no meaningful order.
			if(GEsignConfigObj == null) 
				return 1;

			if(GEsignConfigObj.HasEsign.Equals(this.m_HasEsign))
			{				
				if(string.Equals(GEsignConfigObj.Message, this.m_Message))
				{				
					return 0;
				}
				else
				{
					return 1;
				}
			}
			else
			{
				return 1;
			}
		}

		public void SetValue(object newValue, string propertyName)
		{
			GEsignConfig value = newValue as GEsignConfig;
			// A propertyName other than the two handled names does nothing.
			if(value==null) 
				return;	

			if (propertyName == "HasEsign")
			{
				HasEsign = value.HasEsign;				
				// This raises SetChanged even when the setter saw no change and raised none
				// itself.
				SetChanged("HasEsign");
			}
			else if (propertyName == "Message")
			{
				Message = value.Message;				
				SetChanged("Message");
			}
		}

		protected bool m_bIsCommonPropertyEqual = true;
		[System.ComponentModel.Browsable(false)]
		public virtual bool IsCommonPropertyEqual
		{
			get => m_bIsCommonPropertyEqual; set
			{
				if (m_bIsCommonPropertyEqual != value)
				{
					m_bIsCommonPropertyEqual = value;
					SetChanged("IsCommonPropertyEqual");
				}
			}
		}

		public virtual void CloneValidationEvents(object oTargetObject)
		{
			
		}

		[System.Runtime.Serialization.OnSerializing]
		private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
		{

		}

		[System.Runtime.Serialization.DataMember(Name = "HasError")]
		protected bool m_bHasError = false;

		[System.ComponentModel.Browsable(false)]
		public bool HasError { get { return m_bHasError; } }
		public virtual bool Validate(string text, ref List<Kernel.Messages.MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
		{
			return true;
		}

		bool m_bIsDisposed = false;
		protected override void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls do nothing.
			if (m_bIsDisposed)
				return;
			if (disposing)
			{
				m_Message = null;				
			}
			base.Dispose(disposing);
			m_bIsDisposed = true;
		}
	}
}
