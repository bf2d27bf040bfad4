namespace Graphics.Objects.Properties
{
	using Editors;

	using Kernel.Engine;
	using Kernel.Helpers;
	using Kernel.Tag;

	using ServiceCommonTypes.Tags;

	using System;
	using System.Linq;

	using WPFHelpers.Controls;

	public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
	{
#if false // repeat of gpropbrush.6.cs
		public void SetNotificationChanges(bool subscribed)
		{
			base.IsSubscribed = subscribed;
			// Edit-time handlers for changing values are added only when not subscribed and
			// outside runtime, so the colour table can be tracked during design.
			if (!base.IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
			{
				this.dynamicColorColumns.RegisterOnPropertyChanging(this.OnDynamicColorsChanging);
			}
			this.dynamicColorColumns.RegisterOnCollectionChanged(this.OnDynamicColorsCollectionChanged);
			foreach (DynamicColorColumns column in this.dynamicColorColumns)
			{
				// The "_default_" column gets no property handlers, so changes to it raise no
				// column notifications.
				if (column.Value != "_default_")
				{
					column.RegisterOnPropertyChanged(this.OnDynamicColorsPropertyChanged);
					if (!base.IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
					{
						column.RegisterOnPropertyChanging(this.OnDynamicColorsPropertyChanging);
					}
				}
			}
		}

		public void ForceSubscribeDynamic(IEngine e, bool activate, IEventHandler handler, GDocument gDocument, IDocumentLogic CompiledObject)
		{
			if (!this._isDynamic)
			{
				return;
			}
			if (this._expression == null || string.IsNullOrEmpty(this._expression.Expression))
			{
				return;
			}
			string s = this._expression.Expression;
			// A leading "@" is dropped before the "#" check, so "@#x" is also resolved relative to
			// the screen.
			if (s.StartsWith("@"))
			{
				s = s.Substring(1);
			}
			if (s.StartsWith("#"))
			{
				s = this.GetScreenTagName(s, gDocument, CompiledObject);
			}
			s = TagKey.FormatTagName(s);
			ITagProperty tagProperty = ViewerTagManager.GetTagProperty(s, 0, true);
			if (tagProperty == null)
			{
				return;
			}
			if (activate)
			{
				this.ExpressionEvent = e.CreateEvent(EngEventType.Tag, TagEventType.ValueChanged);
				this.ExpressionEvent.Aux = s;
				this.ExpressionEvent.Info = tagProperty;
				this.ExpressionEvent.Handler = handler;
			}
			tagProperty.Subscribe(this.ExpressionEvent, activate, false);
		}

		public void SubscribeDynamicFill(IEngine e, bool activate, IEventHandler handler, GDocument gDocument, IDocumentLogic CompiledObject)
		{
			if (!this._isFillDynamic)
			{
				return;
			}
			if (string.IsNullOrEmpty(this.dynamicFillTag))
			{
				return;
			}

			string text = this.dynamicFillTag;
			if (text.StartsWith("@"))
			{
				text = text.Substring(1);
			}
			if (text.StartsWith("#"))
			{
				text = this.GetScreenTagName(text, gDocument, CompiledObject);
			}
			text = TagKey.FormatTagName(text);

			if (activate)
			{
				this.SavedTagName = text;
			}
			else
			{
				// On deactivation the name saved at activation is used instead of the one just
				// resolved, so the unsubscribe reaches the same tag even if screen-relative
				// resolution now gives a different name.
				text = this.SavedTagName;
			}

			this.SubscribeTagEvent(text, 0, ref this.BaseTagEvent, e, handler, activate);

			// With tag limits, the value's own fields 9 and 10 supply minimum and maximum, and the
			// explicit min/max settings are ignored.
			if (this.dynamicFillUseTagLimits.Value)
			{
				// MinTagEvent and FillTagEvent are reused as the limit events; when activate is
				// false they must still hold the events created at activation.
				this.SubscribeTagEvent(text, 9, ref this.MinTagEvent, e, handler, activate);
				this.SubscribeTagEvent(text, 10, ref this.FillTagEvent, e, handler, activate);
				return;
			}

			string min = this.dynamicFillMinValue;
			string max = this.dynamicFillMaxValue;

			if (!string.IsNullOrEmpty(min) && (min.StartsWith('@') || min.StartsWith('#')))
			{
				min = this.GetTagName(min, gDocument, CompiledObject);
				if (!string.IsNullOrEmpty(min))
				{
					int minpos = this.ParsePropArrayId(ref min);
					this.SubscribeTagEvent(min, minpos, ref this.MinTagEvent, e, handler, activate);
				}
			}

			if (!string.IsNullOrEmpty(max) && (max.StartsWith('@') || max.StartsWith('#')))
			{
				max = this.GetTagName(max, gDocument, CompiledObject);
				if (!string.IsNullOrEmpty(max))
				{
					int maxpos = this.ParsePropArrayId(ref max);
					this.SubscribeTagEvent(max, maxpos, ref this.FillTagEvent, e, handler, activate);
				}
			}
		}
#endif

		private int ParsePropArrayId(ref string tag)
		{
			return (int)this.SplitPropArrayName(ref tag);
		}

		/// <summary>
		/// Splits a trailing member off a dotted name and returns it as PropArrayNames. "A.B.Max"
		/// gives tag "A.B" when "Max" parses. An unparsable last part is kept in the name and the
		/// default is returned.
		/// </summary>
		private PropArrayNames SplitPropArrayName(ref string tag)
		{
			if (string.IsNullOrEmpty(tag))
			{
				return default(PropArrayNames);
			}
			// Names without a dot keep their full text and map to the default member.
			if (!tag.Contains('.'))
			{
				return default(PropArrayNames);
			}
			string[] array = tag.Split('.');
			if (array.Length != 0)
			{
				string text = array[array.Length - 1];
				if (Enum.TryParse<PropArrayNames>(text, ignoreCase: true, out PropArrayNames result))
				{
					tag = string.Join(".", array.Take(array.Length - 1));
					return result;
				}
			}
			return default(PropArrayNames);
		}

#if false // repeat of gpropbrush.6.cs
		/// <summary>
		/// A new event is created only when activating; deactivation passes the stored event so the
		/// same subscription is removed. If no property is found, the event is left as it was.
		/// </summary>
		private void SubscribeTagEvent(string tag, int type, ref IEvent ievent, IEngine e, IEventHandler handler, bool activate)
		{
			ITagProperty tagProperty = ViewerTagManager.GetTagProperty(tag, type, true);
			if (tagProperty == null)
			{
				return;
			}
			if (activate)
			{
				ievent = e.CreateEvent(EngEventType.Tag, TagEventType.ValueChanged);
				ievent.Handler = handler;
			}
			tagProperty.Subscribe(ievent, activate, false);
		}
#endif
	}
}
