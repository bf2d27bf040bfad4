/*
 * Holds one reflected method chosen from a type, along with a trigger tag and a return tag, and
 * persists it through a data contract. Only the method's identity is stored: assembly name and
 * path, type name, method name and parameter type names. After deserialization the MethodInfo is
 * rebuilt by loading the assembly and looking up that exact overload. Validate checks the trigger
 * tag and keeps the result in a persisted HasError flag. Subscribe ties an engine tag event on the
 * trigger tag to a handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using Kernel.Engine;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.AppClient;
using ServiceCommonTypes.Tags;
using ConfigSuite.Internationalization;

namespace Graphics.Dialogs.Controls
{
	[DataContract(Name = "MethodsConfiguration", Namespace = "Graphics.Dialogs.Controls")]
	public class MethodsConfiguration : ICloneable, INotifyPropertyChanged,
		IComparable, IDisposable
	{
		/// <summary>
		/// Not data members, so after deserialization these stay null until OnDeserializedMethod
		/// resolves them again.
		/// </summary>
		private MethodInfo _methodInfo = null;
		private Type _type;
		[DataMember(Name = "AssemblyName")]
		private string _assemblyName;
		[DataMember(Name = "AssemblyPath")]
		private string _assemblyPath;
		[DataMember(Name = "IsBrowseable")]
		private bool _isBrowseable;
		[DataMember(Name = "TypeName")]
		private string _typeName;

		[DataMember(Name = "MethodName")]
		private string _methodName;
		[DataMember(Name = "ParamTypes")]
		private List<KeyValuePair<string, string>> _paramTypes = new List<KeyValuePair<string, string>>();
		[DataMember(Name = "TriggerTag")]
		private string _triggerTag;
		[DataMember(Name = "ReturnTag")]
		private string _returnTag;

		private IEvent _event = null;
		private bool _isSelected;
		#region INotifyPropertyChanged
		private PropertyChangedEventHandler _propertyChanged;
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// Lock-free add: if another thread swaps the delegate between the read and the
				// CompareExchange, the loop retries with the newer value.
				PropertyChangedEventHandler p, com, val2;
				p = _propertyChanged;
				do
				{
					com = p;
					val2 = (PropertyChangedEventHandler)Delegate.Combine(com, value);
					p = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref _propertyChanged, val2, com);
				} while (p != com);
			}
			remove
			{
				PropertyChangedEventHandler p, com, val2;
				p = _propertyChanged;
				do
				{
					com = p;
					val2 = (PropertyChangedEventHandler)Delegate.Remove(com, value);
					p = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref _propertyChanged, val2, com);
				} while (p != com);
			}
		}

		protected void SetChanged(string name)
		{
			_propertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
		#endregion

		public MethodsConfiguration() { }

		/// <summary>
		/// Records each parameter type by name here, so the same overload can be found again after
		/// the object has been serialized.
		/// </summary>
		public MethodsConfiguration(Type tipo, MethodInfo info, bool isbrowseable, string assemblyPath)
		{
			Type = tipo;
			MethodInfo = info;
			MethodName = info.Name;
			IsBrowseable = isbrowseable;
			TypeName = tipo.FullName;
			AssemblyName = tipo.Assembly.FullName;
			AssemblyPath = assemblyPath;
			ParameterInfo[] parameters = info.GetParameters();
			for (int i = 0; i < parameters.Length; i++)
			{
				ParameterInfo param = parameters[i];
				ParamTypes.Add(new KeyValuePair<string, string>(param.ParameterType.Assembly.FullName, param.ParameterType.FullName));
			}
		}

		public string MethodName { get => _methodName; private set => _methodName = value; }

		private List<KeyValuePair<string, string>> ParamTypes { get => _paramTypes; set => _paramTypes = value; }

		public string MethodReturn
		{
			// Gives an empty string while the method is unresolved, for example after a failed
			// reload.
			get { return _methodInfo != null ? _methodInfo.ReturnType.Name : ""; }
		}
		public List<string> MethodParams
		{
			// Null, not an empty list, while the method is unresolved.
			get { return _methodInfo != null ? _methodInfo.GetParameters()?.Select(param => param.Name)?.ToList() : null; }
		}

		public MethodInfo MethodInfo { get => _methodInfo; private set => _methodInfo = value; }

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				SetChanged("IsSelected");
			}
		}

		public string QualifiedName
		{
			get
			{
				// Trace for int Add(int a, int b): "Int32 Add(" becomes "Int32 Add(Int32 a, Int32
				// b, ", is cut at the last comma and closed, giving "Int32 Add(Int32 a, Int32 b)".
				// With no parameters there is no comma, so the result is "Void Run()".
				string qname = string.Format("{0} {1}(", MethodReturn, MethodName);
				ParameterInfo[] parameters = _methodInfo?.GetParameters();
				if (parameters != null)
				{
					for (int i = 0; i < parameters.Length; ++i)
					{
						ParameterInfo param = parameters[i];
						qname += string.Format("{0} {1}, ", param.ParameterType.Name, param.Name);
					}
					int idx = qname.LastIndexOf(',');
					if (idx > 0)
						qname = qname.Substring(0, idx);
					qname += ")";
				}
				return qname;
			}
		}

		private string TypeName { get => _typeName; set => _typeName = value; }

		public string AssemblyPath
		{
			// If the stored file is missing, a file with the same name under Paths.NetControlPath
			// is tried. When that file exists it permanently replaces the stored path. Otherwise
			// the old, missing path is still returned.
			get
			{
				string path = null;
				if (!(string.IsNullOrEmpty(_assemblyPath)))
				{
					if (!File.Exists(_assemblyPath))
					{
						path = Path.Combine(Paths.NetControlPath, Path.GetFileName(_assemblyPath));
						if (File.Exists(path))
							_assemblyPath = path;
					}
				}
				return _assemblyPath;
			}
			set { _assemblyPath = value; }
		}
		private string AssemblyName { get => _assemblyName; set => _assemblyName = value; }

		private bool IsBrowseable { get => _isBrowseable; set => _isBrowseable = value; }

		private Type Type { get => _type; set => _type = value; }

		public string TriggerTag { get => _triggerTag; set => _triggerTag = value; }
		public string ReturnTag { get => _returnTag; set => _returnTag = value; }

		/// <summary>
		/// Looser than CompareTo: assembly, type and parameter types are ignored, so two overloads
		/// with the same name and tags count as equal.
		/// </summary>
		public bool IsEqual(MethodsConfiguration m)
		{
		   if (MethodName != m.MethodName) return false;
		   if (ReturnTag != m.ReturnTag) return false;
		   if (TriggerTag != m.TriggerTag) return false;
		   return true;
		}

		#region serialization
		/// <summary>
		/// Re-validates only when the last check failed, so a corrected trigger tag clears the
		/// persisted HasError. The collected messages are thrown away.
		/// </summary>
		[OnSerializing]
		void OnSerializingMethod(StreamingContext streamingContext)
		{
			List<MessageData> messages;
			if (!HasError) return;
			messages = new List<MessageData>();
			Validate("", ref messages, "", "", "", "");
			messages.Clear();
			messages = null;
		}


		[OnDeserialized]
		void OnDeserializedMethod(StreamingContext streamingContext)
		{
			byte[] assembly;
			Assembly ass;
			Stream stream;
			Type type;
			List<Type> types;

			// With neither name nor path there is nothing to resolve, and MethodInfo stays null.
			if (string.IsNullOrEmpty(_assemblyPath) && string.IsNullOrEmpty(_assemblyName))
				return;

			ass = null;
			// Non-browseable assemblies load by name. Browseable ones reuse an already loaded
			// assembly, then load by name if there is no path, and otherwise load raw bytes from
			// the path.
			if (!IsBrowseable)
				ass = Assembly.Load(_assemblyName);
			else if (LogicalHelper.IsAssemblyLoaded(_assemblyName))
			{
				if (!string.IsNullOrEmpty(_assemblyName))
					ass = LogicalHelper.GetLoadedAssembly(_assemblyName);
			}
			else if (string.IsNullOrEmpty(AssemblyPath))
				ass = Assembly.Load(_assemblyName);
			else if (Paths.Exists(AssemblyPath))
			{
				// In remote mode the file is read through RStream rather than the local file
				// system.
				if (!ConfigSuite.RuntimeConfiguration.Program.IsRemote)
					assembly = File.ReadAllBytes(AssemblyPath);
				else
				{
					stream = new RStream(AssemblyPath, null, false);
					assembly = new byte[stream.Length];
					stream.Read(assembly, 0, (int)stream.Length);
					stream.Close();
				}
				ass = Assembly.Load(assembly);
				assembly = null;
			}

			// Each early return leaves MethodInfo null, so the dependent properties fall back to
			// their empty values.
			if (ass == null)
				return;

			type = ass.GetType(TypeName);
			if (type == null)
				return;

			Type = type;
			if (ParamTypes.Count > 0)
			{
				types = new List<Type>();
				foreach (KeyValuePair<string, string> item in ParamTypes)
				{
					Type ptype;
					// Each parameter type is loaded from its own assembly. If one is missing, Type
					// is already set but MethodInfo stays null.
					ptype = Assembly.Load(item.Key).GetType(item.Value);
					if (ptype == null)
						return;
					types.Add(ptype);
				}
				// Matches the exact parameter types; GetMethod yields null if no such overload
				// exists.
				MethodInfo = type.GetMethod(MethodName, types.ToArray());
			}
			else
				MethodInfo = type.GetMethod(MethodName, Type.EmptyTypes);
		}

		#endregion

		#region ICloneable
		public object Clone()
		{
			// An unresolved object copies its raw stored fields, including its own copy of the
			// parameter list. A resolved one goes through the constructor, which rebuilds the list
			// from MethodInfo. IsSelected, HasError and the event are not copied.
			if (_type == null || MethodInfo == null)
				return new MethodsConfiguration() { TriggerTag = TriggerTag, ReturnTag = ReturnTag, _type = _type, _assemblyName = _assemblyName, _assemblyPath = AssemblyPath, _isBrowseable = _isBrowseable, _typeName = _typeName, _methodName = _methodName, _paramTypes = new List<KeyValuePair<string, string>>(_paramTypes) };
			return new MethodsConfiguration(_type, MethodInfo, IsBrowseable, AssemblyPath) { TriggerTag = TriggerTag, ReturnTag = ReturnTag,};
		}
		#endregion

		#region Validation

		public bool HasError { get => _hasError; }

		[DataMember(Name = "HasError")]
		private bool _hasError;

		/// <summary>
		/// Every '@' is stripped and a single one is prefixed, and only the first enumerated tag is
		/// checked. If the enumerator yields nothing, _hasError keeps its previous value. Returns
		/// true when there is no error.
		/// </summary>
		public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
		{
			KeyValuePair<EnumTagStringErrors, string> err;
			TagEnumerator tags;

			if (!string.IsNullOrEmpty(TriggerTag))
			{
				tags = new TagEnumerator("@" + TriggerTag.Replace("@", ""), null);
				if (tags.MoveNext())
				{
					_hasError = false;
					if (tags.Current != null)
					{
						err = tags.Current.ErrorCode;
						if (err.Key != 0)
						{
							// The error code and its text are joined as "code - text" inside the
							// localized validation message.
							errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", err.Key, err.Value), objectName, propertyName), fileName, null, filePath));
							_hasError = true;
						}
					}
				}
				tags.Dispose();
				tags = null;
			}
			else
				_hasError = false;
			return !_hasError;
		}

		#endregion

		/// <summary>
		/// Activating creates a new asynchronous tag event tagged "Meth" and stores it.
		/// Deactivating passes the stored _event, so it needs an earlier activating call on the
		/// same instance. If the tag is unknown, nothing happens.
		/// </summary>
		public void Subscribe(IEngine eng, bool activate, int index, IEventHandler handler)
		{
			string name;
			ITagProperty tag;

			if (string.IsNullOrEmpty(TriggerTag))
				return;

			name = TriggerTag;
			if (name.StartsWith("@"))
				name = name.Substring(1);
			name = TagKey.FormatTagName(name);

			tag = ViewerTagManager.GetTagProperty(name, 0, true);
			if (tag != null)
			{
				if (activate)
				{
					_event = eng.CreateEvent(EngEventType.TAG, TagEventType.Asynchronous);

					_event.Id = index;
					_event.Info = tag;
					_event.Handler = handler;
					_event.Aux = "Meth";
				}

				tag.Subscribe(_event, activate, false);
			}
		}

		#region IComparable

		/// <summary>
		/// Returns only 0 or 1, so it tests for equality rather than ordering. Parameter pairs must
		/// match in order. Reading AssemblyPath here can rewrite either object's stored path.
		/// </summary>
		public int CompareTo(object obj)
		{
			MethodsConfiguration mconf;
			KeyValuePair<string, string> pair1;

			mconf = obj as MethodsConfiguration;
			if (mconf == null)
				return 1;

			if (AssemblyName != mconf.AssemblyName)
				return 1;

			if (TypeName != mconf.TypeName)
				return 1;

			if (AssemblyPath != mconf.AssemblyPath)
				return 1;

			if (IsBrowseable != mconf.IsBrowseable)
				return 1;

			if (ParamTypes != null)
			{
				if (mconf.ParamTypes != null)
				{
					if (ParamTypes.Count != mconf.ParamTypes.Count)
						return 1;

					int i;
					KeyValuePair<string, string> pair2;
					for (i = 0; i < ParamTypes.Count; i++)
					{
						pair1 = ParamTypes[i];
						pair2 = mconf.ParamTypes[i];

						if (pair1.Key != pair2.Key)
							return 1;

						if (pair1.Value != pair2.Value)
							return 1;
					}
				}
				else
					return 1;
			}
			else
			{
				if (mconf.ParamTypes != null)
					return 1;
			}

			if (MethodName != mconf.MethodName || TriggerTag != mconf.TriggerTag || ReturnTag != mconf.ReturnTag)
				return 1;

			return 0;
		}

		#endregion

		#region IDispose

		private bool _isDisposed;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The tags and the parameter list are cleared even when disposing is false. After disposal
		/// ParamTypes is null.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (_isDisposed)
				return;

			if (disposing)
			{
				_methodInfo = null;
				_type = null;
				_assemblyName = null;
				_typeName = null;
				_methodName = null;
			}

			_triggerTag = null;
			_returnTag = null;
			if (_paramTypes != null)
			{
				_paramTypes.Clear();
				_paramTypes = null;
			}

			if (_event != null)
				_event = null;

			_isDisposed = true;
		}
		#endregion
	}

}
