/*
 * Holds one double thickness for a graphic object and reports edits to it through the base
 * container's SetChanging and SetChanged notifications. Cloning, comparison and SetValue all go
 * through the Thickness property, while the validation members report no error for any input.
 */
using System;
using System.Collections.Generic;
using Graphics.Utils.Convertors;
using System.ComponentModel;
using Editors;
using WPFHelpers.Controls;
using WPFHelpers.InteractionHelpers;
using Graphics.Localization;
using Graphics.PropertiesEditors;
using Kernel.EventInteractions;

namespace Graphics.Objects.Properties
{
	/// <summary>
	/// Описывает толщину среза объекта
	/// </summary>
	public class GThickness : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, Kernel.Helpers.ICommonProperty
	{
		private double threskhold;

		public double Thickness
		{
			get { return this.threskhold; }
			set
			{
				// Assigning an equal value returns early, so no notification is raised. While
				// InUndoRedo is set, SetChanging is skipped but SetChanged still fires.
				if (threskhold == value) return;
				if (!InUndoRedo) SetChanging("Thickness");
				threskhold = value;
				SetChanged("Thickness");
			}
		}

		public new object Clone()
		{
			GThickness result = new GThickness();
            result.Thickness = Thickness;
			return result;
		}

		/// <summary>
		/// Returns 0 only for a GThickness with the same Thickness; null, other types and different
		/// values all give 1.
		/// </summary>
		public new int CompareTo(object obj)
		{
			GThickness test = obj as GThickness;

			if (test == null)
				return 1;
			if (test.Thickness == this.Thickness)
				return 0;

			return 1;
		}

		#region Реализация интерфейса IValuePropertyContainer

		/// <summary>
		/// Only a GThickness argument is used, and propertyName is ignored. SetChanged is raised
		/// again even when the thickness did not change.
		/// </summary>
		public void SetValue(object newValue, string propertyName)
		{
			GThickness test = newValue as GThickness;

			if (test != null)
			{
				this.Thickness = test.Thickness;
				this.SetChanged("Thickness");
				return;
			}
		}

		/// <summary>
		/// Starts as true. A notification is raised only when the flag actually flips.
		/// </summary>
		private bool isEqual = true;

		[Browsable(false)]
		public bool IsCommonPropertyEqual
		{
			get { return isEqual; }
			set
			{
				if (isEqual == value) return;
				isEqual = value;
				SetChanged("IsCommonPropertyEqual");
			}
		}

		#endregion

		#region ICloneModificationEvents

		public virtual void CloneValidationEvents(object oTargetObject)
		{
		}
		#endregion

		#region ICommonProperty

		[Browsable(false)]
		public bool HasError { get { return false; } }

		/// <summary>
		/// Returns true for any text and leaves errors untouched.
		/// </summary>
		public bool Validate(string text, ref List<Kernel.Messages.MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
		{
			return true;
		}

		#endregion
	}
}
