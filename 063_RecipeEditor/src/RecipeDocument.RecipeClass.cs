/*
 * Flattens a tree of kernel tags into a recipe's list of items, and gives the recipe document its
 * fill callback and configured tokens. Recipe.AddItems dispatches on the runtime tag type. A
 * single tag becomes one item, while a manager or vector is walked and each child goes back
 * through the dispatcher, so nested groups flatten in visiting order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.MemoryMappedFiles;

using Kernel;
using Kernel.Tag;

using Editors;

using System.Xml.Serialization;
using System.Collections.ObjectModel;

using ConfigSuite.Configuration;
using RecipeEditor.Objects;
using RecipeEditor.Objects.Properties;
using Memento;

namespace RecipeEditor{
	/// <summary>
	/// Recipe document provide interface to aproach binary reciep file.
	/// </summary>
	public partial class RecipeDocument
		: AbstractDocument, IReferencedObject
	{
		#region Kernel.Tag.IReferencedObject
		/// <summary>
		/// invoke all registered delegate handlers
		/// </summary>
		private void OnFill()
		{
			// The fill callback is optional; with none registered, nothing is notified.
			if (_fillView != null){
				_fillView.Invoke(this);
			}
		}
		#endregion Kernel.Tag.IReferencedObject

		#region Static methods and fields
		static RecipeDocument()
		{
			// Runs once, before the type is first used, so every document shares the same
			// configured tokens.
			_nullChars = ConfigHelper.GetSmartRecipeSepTokens();
			_controlChars = ConfigHelper.SmartRecipeTokens;
		}
		#endregion Static methods and fields
	}

	/// <summary>
	/// Class represent recipe objects info from 'RecipeInit' and binary file.
	/// </summary>
	public class Recipe {
		#region Attributes

		/// <summary>
		/// Collection of typed of recipe unit items
		/// </summary>
		[XmlElement("Tag", typeof(RecipeItem))]
		private List<RecipeItem> riedit;
		#endregion Attributes
		#region Properties

		public List<RecipeItem> Items
		{
			get
			{
				return riedit;
			}
		}
		#endregion Properties

		#region Xml serialization and de-serialization methods.
		/// <summary>
		/// Creates an empty recipe.
		/// </summary>
		public Recipe() {
			riedit = new List<RecipeItem>();
		}
		#endregion Xml serialization and de-serialization methods.

		#region Specialized methods
		public void AddItems(Kernel.Tag.ITypeString tag)
		{
			// ITag is tested first, so an object that is also a manager or vector is added as a
			// single item; any other type adds nothing.
			if (tag is Kernel.Tag.ITag) {
				AddItems((Kernel.Tag.ITag)tag);
				return;
			} else if (tag is Kernel.Tag.TagManager) {
				AddItems((Kernel.Tag.TagManager)tag);
				return;
			} else if (tag is Kernel.Tag.AbstractVector) {
				AddItems((Kernel.Tag.AbstractVector)tag);
				return;
			}
			return;
		}
		public void AddItems(Kernel.Tag.ITag tag)
		{
			RecipeItem recipe = new RecipeItem();
			// Keeps only the last path segment, so "Line/Pump/Speed" becomes "Speed"; a name
			// without '/' is kept whole.
			recipe.TagName = tag.Name.ValueString.Split(new char[] { '/' }).Last();
			recipe.Value = tag.Value.Value;
			Items.Add(recipe);
			return;
		}

		public void AddItems(Kernel.Tag.TagManager tag)
		{
			foreach (object o in tag.Tags) {
				AddItems((Kernel.Tag.ITypeString)o);
			}
			return;
		}

		public void AddItems(Kernel.Tag.AbstractVector tag)
		{
			// Rewinding first lets every element be visited even if the vector was enumerated
			// before.
			tag.Reset();
			while (tag.MoveNext()) {
				Kernel.Tag.ITypeString o = tag.Current;
				AddItems(o);
			}
			return;
		}
		#endregion Specialized methods
	}
}
