using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Windows.Documents;

using RecipeEditor.Objects;
using RecipeEditor.Objects.Properties;

using Kernel;
using Kernel.Engine;
using Kernel.Logic;

namespace RecipeEditor {
	[System.Runtime.Serialization.DataContractAttribute(Name = "RecipeDocument", Namespace = "RecipeEditor")]
	public partial class RecipeDocument : Editors.AbstractDocument, Kernel.Tag.IReferencedObject {
		private FillView? _fillView = null;

		/// <summary>
		/// FillView delegate event to ask for items to
		/// fill the viewport.
		/// </summary>
		public event FillView? FillViewEvent {
			add {
				FillView? fillview;
				FillView? fillview_cmp;
				fillview = _fillView;
				do {
					fillview_cmp = fillview;
					var combined = (FillView?)Delegate.Combine(fillview_cmp, value);
					// CompareExchange stores the combined list only if _fillView still holds the
					// value read; if another thread changed it meanwhile, the loop retries with
					// the newer list, so no subscription is lost.
					fillview = System.Threading.Interlocked.CompareExchange(ref _fillView, combined, fillview_cmp);
				} while (fillview != fillview_cmp);
			}

			remove {
				FillView? fillview;
				FillView? fillview_cmp;
				fillview = _fillView;
				do {
					fillview_cmp = fillview;
					var removed = (FillView?)Delegate.Remove(fillview_cmp, value);
					// Same retry loop as add, so a concurrent add or remove is not overwritten.
					fillview = System.Threading.Interlocked.CompareExchange(ref _fillView, removed, fillview_cmp);
				} while (fillview != fillview_cmp);
			}
		}


		/// <summary>
		/// Registers the <c><see cref="FillView"
		/// >RecipeDocument.FillView</see></c> delegate into the
		/// event, <c><see cref="FillViewEvent">FillViewEvent</see>
		/// </c>.
		/// </summary>
		public void RegisterFillViewEvent(FillView handler) {
			#region Application.Validation

			// While the application is being validated, no view handler is attached.
			if (LogicalCompiler.ValidatingApplication)
				return;

			#endregion

			// Any handler with the same method is removed first, so repeated registration leaves
			// one subscription per method rather than stacking duplicates.
			if (_fillView != null)
				UnregisterFillViewEvent(handler);

			FillViewEvent += handler;
		}

		/// <summary>
		/// Unregisters the <c><see cref="FillView"
		/// >RecipeDocument.FillView</see></c> delegate into the
		/// event. This will remove the delegate from the
		/// <c><see cref="FillViewEvent">FillViewEvent</see></c>,
		/// if it has any invocations of the same delegate.
		/// </summary>
		public void UnregisterFillViewEvent(FillView handler) {
			if (_fillView != null) {
				// The invocation list is a snapshot, so removing entries inside the loop does not
				// disturb the iteration.
				var dels = _fillView.GetInvocationList();

				for (int i = 0; i < dels.Length; ++i) {
					var del = dels[i];

					// Matching is by method only, not by target, so handlers of the same method
					// bound to other instances are removed too.
					if (del.Method == handler.Method)
						FillViewEvent -= (FillView)del;
				}
			}
		}

		private static char[] _nullChars = ['\0',];
		private static char[] _controlChars = ['\0', '\x1',];

		private static UpdateMTVDynamicHandler _updateDynamicHandler = new UpdateMTVDynamicHandler(UpdateDynamic);
		private Kernel.Engine.EngineInfo _engineInfo = null!;

		[System.Runtime.Serialization.DataMemberAttribute(Name = "RecipeItems")]
		private List<RcpItem> _recipeItems = [];
		
		/// <summary>
		/// Represents the collection of recipe items stored in this
		/// instance (see <c><seealso cref="RecipeDocument"/></c>).
		/// </summary>
		public List<RcpItem> RecipeItems
		{
			get => _recipeItems;
			private set => _recipeItems = value;
		}

		[System.Runtime.Serialization.DataMemberAttribute(Name = "RecipePath")]
		private string _recipePath = "";

		/// <summary>
		/// Gets or sets the path location this recipe is saved into.
		/// This is also the path used to load this recipe whenever
		/// this recipe is loaded.
		/// </summary>
		public string RecipePath
		{
			get => _recipePath;

			set {
				#region Changed

				if (_recipePath == value)
					return;

				// Changes made by undo/redo are not announced as changing, so they are not
				// recorded as new undo steps; SetChanged still runs.
				if (!InUndoRedo)
					SetChanging(nameof(RecipePath));

				_recipePath = value;

				SetChanged(nameof(RecipePath));

				#endregion
			}
		}

		[System.Runtime.Serialization.DataMember(Name = "SaveMode")]
		private RecipeSaveMode _saveMode;

		/// <summary>
		/// Gets or sets the <c><see cref="RecipeSaveMode"/></c> to be
		/// replaced when this recipe must be saved.
		/// </summary>
		public RecipeSaveMode SaveMode
		{
			get => _saveMode;

			set {
				#region Changed

				// Unlike the other setters there is no equality check, so assigning the current
				// mode still records a change.
				if (!InUndoRedo)
					SetChanging(nameof(SaveMode));

				_saveMode = value;

				SetChanged(nameof(SaveMode));

				#endregion
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(Name = "TriggerSave")]
		private string _triggerSave = "";

		/// <summary>
		/// Gets or sets the Path Location used to save the recipe
		/// whenever this recipe is being saved.
		/// </summary>
		public string TriggerSave {
			get => _triggerSave;

			set {
				#region Changed

				if (_triggerSave == value)
					return;

				if (!InUndoRedo)
					SetChanging(nameof(TriggerSave));

				_triggerSave = value;

				SetChanged(nameof(TriggerSave));

				#endregion
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(Name = "TriggerLoad")]
		private string _triggerLoad = "";

		/// <summary>
		/// Gets or sets the Path Location used to load the recipe
		/// whenever this recipe is being loaded.
		/// </summary>
		public string TriggerLoad {
			get => _triggerLoad;

			set {
				#region Changed

				if (_triggerLoad == value)
					return;

				if (!InUndoRedo)
					SetChanging(nameof(TriggerLoad));

				_triggerLoad = value;

				SetChanged(nameof(TriggerLoad));

				#endregion
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(Name = "RelativePath")]
		private bool _isRelativePath = false;

		/// <summary>
		/// Gets or Sets if this recipe's Relative Path Mode is Enabled.
		/// </summary>
		public bool IsRelativePath
		{
			get => _isRelativePath;

			set {
				#region Changing (ignore if same mode)

				if (_isRelativePath == value)
					return;

				// During undo/redo only the flag is restored and RecipePath is not converted; the
				// RecipePath setter records its own change and is not chained from here.
				if (InUndoRedo) {
					_isRelativePath = value;
					SetChanged("RelativePath");
					return;
				}

				// Begin/End bracket the flag change and the RecipePath change it triggers, so they
				// are reported together.
				WPFHelpers.Utils.Events.RaiseBeginPropertiesChanged(true);

				SetChanging("RelativePath");

				#endregion

				// The flag must be set before ChangePathMode, which reads _isRelativePath to
				// choose relative or absolute form against Folder.
				_isRelativePath = value;
				RecipePath = Kernel.Helpers.Paths.ChangePathMode(RecipePath, Folder, _isRelativePath);

				#region Changed

				SetChanged("RelativePath");

				WPFHelpers.Utils.Events.RaiseEndPropertiesChanged(true);

				#endregion
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(Name = "TypeIndex")]
		private int _typeIndex = 0;

		/// <summary>
		/// Gets or sets the type of serialization this instance of
		/// <c><see cref="RecipeDocument"/></c> will use.
		/// </summary>
		public int TypeIndex
		{
			get => _typeIndex;
			set {
				#region Changed

				if (_typeIndex == value)
					return;

				if (!InUndoRedo)
					SetChanging(nameof(TypeIndex));

				_typeIndex = value;

				SetChanged(nameof(TypeIndex));

				#endregion
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute(Name = "SmartConfig")]
		private SmartConfig _smartConfig = null!;

		/// <summary>
		/// Gets or sets the <c><see cref="SmartConfig"/></c> used to
		/// generate this recipe.
		/// </summary>
		public SmartConfig SmartConfig
		{
			get => _smartConfig;

			set {
				#region Changed

				if (_smartConfig == value)
					return;

				if (!InUndoRedo)
					SetChanging(nameof(SmartConfig));

				_smartConfig = value;

				SetChanged(nameof(SmartConfig));

				#endregion
			}
		}

		#region State

		private RichTextBox _richTextBox = null!;
		private WPFHelpers.Collections.PHIObservableCollectionWpf<RcpItem>? _recipeViewItems = null;

		private bool _inUndoRedo = false;
		private List<Block> _blocks = [];
		private bool _documentFlag = false;

		#region Tag and Serialization
		
		/// <summary>
		/// Gets the observable collection of recipe items shown by
		/// this instance of <c><see cref="RecipeDocument"/></c>.
		/// </summary>
		public WPFHelpers.Collections.PHIObservableCollectionWpf<RcpItem> RecipeViewItems
		{
			get {
				// Created on first use over RecipeItems; edits made through the view reach
				// RecipeItems only when Save copies them back.
				return _recipeViewItems ??= new WPFHelpers.Collections.PHIObservableCollectionWpf<RcpItem>(RecipeItems);
			}
		}

		public override void Save()
		{
			// Edits live in the view collection once it exists, so they are copied into the
			// serialized list before base.Save writes it. If the view was never created,
			// RecipeItems is saved as is.
			if (_recipeViewItems != null) {
				RecipeItems = [..RecipeViewItems,];
			}

			base.Save();
		}

		#endregion

		public System.Nullable<bool> LoadResult => _loadResult;
		private System.Nullable<bool> _loadResult = null;

		public System.Nullable<bool> SaveResult => _saveResult;
		private System.Nullable<bool> _saveResult = null;

		#endregion

		public bool InUndoRedo
		{
			get => _inUndoRedo;
			set {
				if (_inUndoRedo != value) {
					_inUndoRedo = value;
				}
			}
		}

		[System.Runtime.Serialization.OnDeserializedAttribute]
		void OnDeserialized(StreamingContext context)
		{
			// DataContract deserialization does not run constructors or field initializers, so
			// members missing from the stored data arrive as null and are given defaults here.
			if (_smartConfig == null)
				_smartConfig = new SmartConfig(true);

			if (_triggerSave == null)
				_triggerSave = "";


			if (_triggerLoad == null)
				_triggerLoad = "";
		}

		public void SaveRecipe()
		{
			// Saves to RecipePath, which may be relative depending on IsRelativePath.
			SaveRecipe(RecipePath);
		}

		protected override string Extension => "rcp";
	}
}
