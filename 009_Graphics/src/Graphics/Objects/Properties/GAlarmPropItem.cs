using Kernel;
using Kernel.Alarm;
using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using Kernel.Logic;
using System.Runtime.Serialization;
using ConfigSuite.Internationalization;

namespace Graphics.Objects.Properties
{
	/// <summary>
	/// Item in <see cref="GAlarmPropEdit"/> list describing each column.
	/// </summary>
	[DataContract(Name = "GAlarmPropItem")]
	public class GAlarmPropItem : ICloneable, IComparable, INotifyPropertyChanged, INotifyPropertyChanging, IDisposable
	{
		/// <summary>
		/// Binding path name equal on <see cref="IGObjectProp.Path"/>field
		/// </summary>
		[DataMember(Name = "Path")]
		string path;

		/// <summary>
		/// Column header name
		/// </summary>
		[DataMember(Name = "Header")]
		string header;
		/// <summary>
		/// Column width
		/// </summary>
		[DataMember(Name = "Width")]
		Nullable<int> width;
		/// <summary>
		/// Element alignment in list column
		/// </summary>
		[DataMember(Name = "Alignment")]
		int align;
        /// <summary>
        /// Alarm column type.
        /// </summary>
        [DataMember(Name = "Type")]
		AlarmTypes type;
		
		/// <summary>
		/// True while an undo/redo operation is in progress.
		/// </summary>
		private bool serializing;

		/// <summary>
		/// Notify when the property change.
		/// </summary>
		private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        ///  Notify when the property changing.
        /// </summary>
        private PropertyChangingEventHandler propertyChanging;

		/// <summary>
		/// Controla se ja foi disposed.
		/// </summary>
		bool disposed;

		#region Get PropertyParam
		/// <summary>
		/// Procura nas propriedades do tipo de alarme a que corresponde a este objeto. Se achar retorna.
		/// </summary>
		public PropertyDescriptor Prop
		{
			get
			{
				// Starts empty so that an AlarmTypes value not handled below finds no property and
				// the getter returns null.
				PropertyDescriptorCollection props = new PropertyDescriptorCollection(null, false);

				//Eventos com histórico usam as propriedades de <see cref="IAlarmEvent"/>.
				if (Type == AlarmTypes.EventAndHistory)
				{
					props = TypeDescriptor.GetProperties(typeof(IAlarmEvent), new Attribute[] { BrowsableAttribute.Yes });
				} 
				else if (Type==AlarmTypes.Event)
				{
					props = TypeDescriptor.GetProperties(typeof(IUserEvent), new Attribute[] { BrowsableAttribute.Yes });
				}
				else if (Type == AlarmTypes.Online || Type == AlarmTypes.History)
				{
					props = TypeDescriptor.GetProperties(typeof(IAlarm), new Attribute[] { BrowsableAttribute.Yes });
				}
				//Varre todas as propriedades.
				for (int i = 0; i < props.Count; i++)
				{
					//verifica se a propriedade e a do atributo.
					if (props[i].Name.ToUpper() == path)
					{
						//retorna a propriedade encontrada.
						return props[i];
					}
				}
				return null;
			}
		}
		#endregion

		#region	Construtores
		/// <summary>
		/// Inicializa uma nova instância da classe <see cref="GAlarmPropItem"/> .
		/// </summary>
		public GAlarmPropItem()
		{
			path = "";
			header = "";
		}

		/// <summary>
		/// Inicializa uma nova instância da classe <see cref="GAlarmPropItem"/>.
		/// </summary>
		/// <param name="path">Caminho da propriedade. Exemplo:"isenabled", "isfrozen".</param>
		/// <param name="type">Must be a valid type </param>
		public GAlarmPropItem(string path, AlarmTypes type)
		{
			// Spaces are removed and the path uppercased so it matches the AlarmTypesPaths keys
			// and the uppercased property names in Prop, e.g. "Tag Name" becomes "TAGNAME". The
			// resource key below uses the path as passed, not the normalized one.
			this.path = path.Replace(" ", "").ToUpper();
			if (!GAlarmPropEdit.AlarmTypesPaths.ContainsKey(this.path))
				header = StringTable.ResourceManager.GetString("DisplayName_Alarm" + path);
			else
				header = GAlarmPropEdit.AlarmTypesPaths[this.path];
			
			align = 0;
			this.type = type;
		}
		#endregion

		#region Propriedades
		/// <summary>
		/// Boleano especifica se a propriedade está ou não em edição.
		/// <para>Se verdadeiro, não dispara o <see cref="PropertyChanging"/>.</para>
		/// </summary>
		/// <value><c>true</c> if [in undo redo]; otherwise, <c>false</c>.</value>
		public bool InUndoRedo
		{
			get
			{
				return serializing;
			}
			set
			{
				serializing = value;
			}
		}


		/// <summary>
		/// Nome da propriedade. Exemplo: "IsFrozen".
		/// </summary>
		/// <value>The path.</value>
		public string Path
		{
			get
			{
				// Returns the display name mapped from the stored key, or the key itself when it is
				// not in AlarmTypesPaths. RealPath returns the key.
				return GAlarmPropEdit.AlarmTypesPaths.ContainsKey(path) ? GAlarmPropEdit.AlarmTypesPaths[path] : path;
			}
			set
			{
				// Stored as given, without normalization; callers such as Clone normalize first.
				path = value;
			}
		}

		/// <summary>
		/// Caminho real setado no construtor.
		/// </summary>
		/// <value>The real path.</value>
		public string RealPath
		{
			get
			{
				return path;
			}
		}

		/// <summary>
		/// Cabeçalho da propriedade que é exibido no filtro.
		/// </summary>
		/// <value>The header.</value>
		public string Header
		{
			get
			{
				// An empty header, or one equal to the mapped display name, yields the mapped
				// name, so the header follows the mapped text instead of a stored copy.
				if (GAlarmPropEdit.AlarmTypesPaths.ContainsKey(path))
				{
					if (header == null || header == "")
					{
						return GAlarmPropEdit.AlarmTypesPaths[path];
					}
					else if (GAlarmPropEdit.AlarmTypesPaths[path].Equals(header))
					{
						return GAlarmPropEdit.AlarmTypesPaths[path];
					}
				}

				if (header == null)
				{
					return "";
				}
				else
				{
					return header;
				}
			}
			set
			{
				if (header != value)
				{
					// InUndoRedo suppresses only PropertyChanging. PropertyChanged is still raised
					// below.
					if (!InUndoRedo)
					{
						OnPropertyChanging("Header");
					}

					header = value;
					SetChanged("Header");
				}
			}
		}

		/// <summary>
		/// Largura da coluna na lista do filtro.
		/// </summary>
		/// <value>The width.</value>
		public int Width
		{
			get
			{
				if (!width.HasValue)
				{
					// The default is computed once on first read and cached. Later changes to Type
					// do not recompute it, and caching raises no notifications.
					width = GetDefAlarmWidth();
				}

				return width.Value;
			}
			set
			{
				// While width is still unset, a value equal to the default still counts as a
				// change and raises both events.
				if (width.HasValue && width.Value == value)
				{
					return;
				}

				if (!InUndoRedo)
				{
					OnPropertyChanging("Width");
				}

				width = value;

				SetChanged("Width");
			}
		}

		///<summary>
		/// Gets or sets the Alarm Column type.
		///</summary>
		public AlarmTypes Type
		{
			get{ return type; }
			// No notification is raised, and a width already cached is kept.
			set{ type = value; }
		}

		/// <summary>
		/// Gets the align converted in the corresponding <see cref="HorizontalAlignment"/>.
		/// </summary>
		/// <value>The horizontal align.</value>
		public HorizontalAlignment HorizontalAlign
		{
			get
			{
				AlignTypes align = (AlignTypes)Enum.ToObject(typeof(AlignTypes), this.align);

				// Matches enum member names as text, covering both the Portuguese and English
				// names. An index with no named member gives a numeric name and falls back to
				// Left.
				if (align.ToString() == "Centralizado" || align.ToString() == "Center")
				{
					return HorizontalAlignment.Center;
				}

				if (align.ToString() == "Direita" || align.ToString() == "Right")
				{
					return HorizontalAlignment.Right;
				}

				return HorizontalAlignment.Left;
			}
		}
		#endregion

		/// <summary>
		/// Retorna a largura padrão da coluna de acordo com a propriedade.
		/// </summary>
		/// <returns>The width</returns>
		int GetDefAlarmWidth()
		{
			PropertyDescriptor descriptor = Prop;
			string prop = descriptor != null ? descriptor.Name : null;
			int width = 40;

			if (prop == null)
			{
				return width;
			}

			#region translate
			char c;
			// Branches first on length, then on the first letter, so that at most one full string
			// comparison runs. For example, "Priority" has length 8 and starts with 'P', giving
			// 45. Any name not listed keeps the default of 40.
			switch (prop.Length)
			{
				#region 4
				case 4:
					if (prop == "Type")
					{
						width = 70;
					}
					break;
				#endregion

				#region 5
				case 5:
					if (prop == "Group")
					{
						width = 100;
					}
					break;
				#endregion

				#region 7
				case 7:
					c = prop[0];
					if (c == 'A')
					{
						if (prop == "AckTime")
						{
							width = 140;
						}
					}
					else if (c == 'M')
					{
						if (prop == "Message")
						{
							width = 130;
						}
					}
					else if (c == 'T')
					{
						if (prop == "TagName")
						{
							width = 100;
						}
					}
					break;
				#endregion

				#region 8
				case 8:
					c = prop[0];
					if (c == 'P')
					{
						if (prop == "Priority")
						{
							width = 45;
						}
					}
					else if (c == 'T')
					{
						if (prop == "TagValue")
						{
							width = 60;
						}
					}
					break;
				#endregion

				#region 9
				case 9:
					c = prop[0];
					if (c == 'E')
					{
						if (prop == "EventTime")
						{
							width = 140;
						}
					}
					else if (c == 'S')
					{
						if (prop == "StartTime")
						{
							width = 140;
						}
					}
					break;
				#endregion

				#region 10
				case 10:
					c = prop[0];
					if (c == 'C')
					{
						if (prop == "Commentary")
						{
							width = 130;
						}
					}
					else if (c == 'R')
					{
						if (prop == "ReturnTime")
						{
							width = 140;
						}
					}
					break;
				#endregion

				#region 14
				case 14:
					if (prop == "TagDescription")
					{
						width = 130;
					}
					break;
				#endregion
			}
			#endregion

			return width;
		}

		/// <summary>
		/// Gets the html alignment (css) corresponding to the <see cref="AlignIndex"/>.
		/// </summary>
		/// <value>The string with corresponding css align.</value>
		public string GetHtmlHorizontalAlign()
		{
			AlignTypes align; 
			#region SWITCH
			switch (align = (AlignTypes)Enum.ToObject(typeof(AlignTypes), this.align))
			{
				default:
				// Indices outside the named members map to "left", the same as HorizontalAlign.
				case AlignTypes.Left:
					return "left";
				case AlignTypes.Center:
					return "center";
				case AlignTypes.Right:
					return "right";
			}
			#endregion
		}

		/// <summary>
		/// Gets or sets the align index.
		/// </summary>
		/// <value>The align index.</value>
		public int AlignIndex
		{
			get
			{
				return align;
			}
			set
			{
				if (align == value)
				{
					return;
				}

				if (!InUndoRedo)
				{
					OnPropertyChanging("AlignIndex");
				}

				align = value;

				SetChanged("AlignIndex");
			}
		}

		/// <summary>
		/// Compares this instance to anoter.
		/// </summary>
		/// <param name="item">The another item.</param>
		/// <returns>True if is equal corresponding to header, align and width. Else false.</returns>
		public bool IsEqual(GAlarmPropItem item)
		{
			// Compares the mapped alignment, not AlignIndex, so two indices that resolve to the
			// same alignment count as equal. Path and Type are ignored. Reading Width may cache a
			// default on either item.
			if (this.Header != item.Header)
			{
				return false;
			}
			else if (this.HorizontalAlign != item.HorizontalAlign)
			{
				return false;
			}
			else if (this.Width != item.Width)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		
		/// <summary>
		/// Converts the displayed path into the name of the corresponding alarm property.
		/// </summary>
		/// <returns>The property name, or the displayed path when no property corresponds.</returns>
		public string ParseAlarmProp()
		{
			string parsedStr = Path;

			// Compares the mapped display name with localized strings. TagName and TagDescription
			// map to "Name" and "Description" rather than their own names. A name with no match is
			// returned unchanged.
			if (parsedStr == StringTable.DisplayName_IAlarm_TagName)
			{
				parsedStr = "Name";
			}
			else if (parsedStr == StringTable.DisplayName_IAlarm_TagDescription)
			{
				parsedStr = "Description";
			}
			else if (parsedStr == StringTable.DisplayName_IAlarm_TagValue)
			{
				parsedStr = "TagValue";
			}
			else if (parsedStr == StringTable.DisplayName_Priority)
			{
				parsedStr = "Priority";
			}
			else if (parsedStr == StringTable.DisplayName_Message)
			{
				parsedStr = "Message";
			}
			else if (parsedStr == StringTable.DisplayName_IAlarm_StartTime)
			{
				parsedStr = "StartTime";
			}
			else if (parsedStr == StringTable.DisplayName_IAlarm_ReturnTime)
			{
				parsedStr = "ReturnTime";
			}
			else if (parsedStr == StringTable.DisplayName_IAlarm_AckTime)
			{
				parsedStr = "AckTime";
			}
			else if (parsedStr == StringTable.DisplayName_IAlarm_Type)
			{
				parsedStr = "Type";
			}
			else if (parsedStr == StringTable.DisplayName_IAlarm_Group)
			{
				parsedStr = "Group";
			}
			else if (parsedStr == StringTable.DisplayName_IUserEvent_EventTime)
			{
				parsedStr = "EventTime";
			}
			else if (parsedStr == StringTable.DisplayName_IAlarm_Commentary)
			{
				parsedStr = "Commentary";
			}
			
			return parsedStr;
		}

		/// <summary>
		/// Get the string that should show in the web alarm
		/// </summary>
		/// <returns></returns>
		public string GetWebPath()
		{
			// The titles are fixed English text, independent of localization. An unknown key gives
			// "".
			if (path == "COMMENTARY")
			{
				return "Commentary";
			}

			if (path == "TYPE")
			{
				return "Type";
			}

			if (path == "TAGDESCRIPTION")
			{
				return "Tag Description";
			}

			if (path == "PRIORITY")
			{
				return "Priority";
			}

			if (path == "GROUP")
			{
				return "Group";
			}

			if (path == "MESSAGE")
			{
				return "Message";
			}

			if (path == "STARTTIME")
			{
				return "Start Time";
			}

			if (path == "ACKTIME")
			{
				return "Ack Time";
			}

			if (path == "RETURNTIME")
			{
				return "Return Time";
			}

			if (path == "EVENTTIME")
			{
				return "Event Time";
			}

			if (path == "TAGNAME")
			{
				return "Tag Name";
			}

			if (path == "TAGVALUE")
			{
				return "Tag Value";
			}

			return "";
		}

		#region ICloneable Membros
		/// <summary>
		/// Clona esta instância.
		/// </summary>
		/// <returns>Objeto com todos os valores copiados.</returns>
		public object Clone()
		{
			// Creating the runtime type keeps subclasses intact, which requires a parameterless
			// constructor.
			var clone = Activator.CreateInstance(GetType()) as GAlarmPropItem;
			// Path is set first because the Header getter on the clone reads the stored key. The
			// clone has no subscribers yet, so its setters raise nothing.
			clone.Path = path.Replace(" ", "").ToUpper();
			clone.Header = Header;
			clone.AlignIndex = AlignIndex;
			// Reading Width here may cache the default on this instance as well.
			clone.Width = Width;
			clone.Type = Type;
			return clone;
		}
		#endregion

		#region IComparable Membros
		/// <summary>
		/// Implementação padrão para a instância de <see cref="GAlarmPropItem"/>.
		/// </summary>
		/// <param name="obj">Objeto <see cref="GAlarmPropItem"/> à ser comparado.</param>
		/// <returns>0 se igual, 1 se diferente</returns>
		public int CompareTo(object obj)
		{
			// Returns only 0 or 1, never a negative value, so this works as an equality test and
			// not as a sort order.
			GAlarmPropItem fItem = obj as GAlarmPropItem;
			if (fItem == null)
			{
				return 1;
			}

			// Compares the mapped Path rather than RealPath, and AlignIndex rather than the mapped
			// alignment, unlike IsEqual.
			if (fItem.Path != this.Path)
			{
				return 1;
			}

			if (fItem.Header != this.Header)
			{
				return 1;
			}

			if (fItem.AlignIndex != this.AlignIndex)
			{
				return 1;
			}

			if (fItem.Width != this.Width)
			{
				return 1;
			}

			if (fItem.Type != this.Type)
			{
				return 1;
			}

			return 0;
		}

		#endregion

		#region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when changes occur on property value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = this.propertyChanged;
                PropertyChangedEventHandler a;
                // Lock-free update. If another thread replaced the delegate between the read and
                // CompareExchange, the loop retries with the newer value, so concurrent
                // subscriptions are not lost.
                do
                {
                    a = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, (PropertyChangedEventHandler)Delegate.Combine(a, value), handler);
                } while (handler != a);
            }
            remove
            {
                PropertyChangedEventHandler handler = this.propertyChanged;
                PropertyChangedEventHandler a;
                do
                {
                    a = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanged, (PropertyChangedEventHandler)Delegate.Remove(a, value), handler);
                } while (handler != a);
            }
        }

        /// <summary>
        /// Use this method to dispatch the Changed event 
        /// </summary>
        /// <param name="name">Name that has changed </param>
        protected void SetChanged(string name)
        {
            if (this.propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(name));
            }
		}

        /// <summary>
        /// Register the callback method that should be invoked when a property value changes.
        /// </summary>
        /// <param name="handler">Method to be registered. The method should have the argument 'object sender' and 'EventArgs e'</param>
        /// <remarks>This method prevents the duplication of registered handlers, so the same instance of callback can be called only once</remarks>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While the application is being validated, no handler is registered.
            if (LogicalCompiler.ValidatingApplication)
                return;

            // if the same instance is already registered, unregister it first
            if (propertyChanged != null)
            {
                Delegate[] delegates = propertyChanged.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    Delegate d = delegates[i];
                    // Matches by method only, so handlers of the same method bound to other target
                    // instances are removed too.
                    if (d.Method == handler.Method)
                    {
                        this.PropertyChanged -= d as PropertyChangedEventHandler;
                    }
                }
            }

            // Added after removal, so the handler ends up registered exactly once.
            this.PropertyChanged += handler;
        }

        /// <summary>
        /// Unregister the callback method that should be invoked when a property value changes.
        /// </summary>
        /// <param name="handler">Method to be removed</param>
        /// <remarks>This is the recommended way to unregister events in a script</remarks>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (this.propertyChanged != null)
            {
                Delegate[] delegates = this.propertyChanged.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    Delegate d = delegates[i];
                    // Removes every delegate with the same method, whatever its target.
                    if (d.Method == handler.Method)
                    {
                        this.PropertyChanged -= d as PropertyChangedEventHandler;
                    }
                }
            }
        }

		#endregion
		#region INotifyPropertyChanging Membros
        /// <summary>
        /// Occurs when a changes occur on property value.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler handler = this.propertyChanging;
                PropertyChangingEventHandler a;
                do
                {
                    a = handler;
                    // Same retry loop as PropertyChanged.
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanging, (PropertyChangingEventHandler)Delegate.Combine(a, value), handler);
                } while (handler != a);
            }
            remove
            {
                PropertyChangingEventHandler handler = this.propertyChanging;
                PropertyChangingEventHandler a;
                do
                {
                    a = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref propertyChanging, (PropertyChangingEventHandler)Delegate.Remove(a, value), handler);
                } while (handler != a);
            }
        }

        void OnPropertyChanging(string property)
        {
            if (propertyChanging != null)
            {
                this.propertyChanging(this, new PropertyChangingEventArgs(property));
            }
        }

        /// <summary>
        /// Register the callback method that should be invoked when a property value is changing.
        /// </summary>
        /// <param name="handler">Method to be registered. The method should have the argument 'object sender' and 'EventArgs e'</param>
        /// <remarks>This method prevents the duplication of registered handlers, so the same instance of callback can be called only once</remarks>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Same validation guard and method-only matching as RegisterOnPropertyChanged.
            if (LogicalCompiler.ValidatingApplication)
                return;

            // if the same instance is already registered, unregister it first
            if (propertyChanging != null)
            {
                Delegate[] delegates = propertyChanging.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    Delegate d = delegates[i];
                    if (d.Method == handler.Method)
                    {
                        this.PropertyChanging -= d as PropertyChangingEventHandler;
                    }
                }
            }

            this.PropertyChanging += handler;
        }

        /// <summary>
        /// Unregister the callback method that should be invoked when a property value is changing.
        /// </summary>
        /// <param name="handler">Method to be removed</param>
        /// <remarks>This is the recommended way to unregister events in a script</remarks>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (this.propertyChanging != null)
            {
                Delegate[] delegates = this.propertyChanging.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    Delegate d = delegates[i];
                    if (d.Method == handler.Method)
                    {
                        this.PropertyChanging -= d as PropertyChangingEventHandler;
                    }
                }
            }
        }

		#endregion

		#region Serialization
		/// <summary>
		/// Called when <see cref="GAlarmPropItem"/> is deserialized. Remove whitespaces and uppercase strings.
		/// </summary>
		/// <param name="context">Streaming context deserialization info.</param>
		[OnDeserialized]
		public void Deserialized(StreamingContext context)
		{
			// The data contract serializer does not run constructors, so the key normalization
			// done in the constructor is repeated here.
			this.path = this.path.Replace(" ", "").ToUpper();
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Libera todos as variaveis utilizadas no objeto.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Método privado para liberar os objetos usados.
		/// </summary>
		/// <param name="disposing">.</param>
		protected virtual void Dispose(bool disposing)
		{            
            if (!this.disposed)
            {
                // Set before clearing, so a second Dispose call does nothing.
                this.disposed = true;
				if (disposing)
				{
					// Only managed strings are released; there is nothing unmanaged to free.
					path = null;
					header = null;
				}
            }
			
		}
		#endregion
	}
}
