/*
 * Holds a tag by name and resolves it through TagManager.GetFromFullPath, caching the result with
 * the TagManager.SavedVersion it was resolved at. Reading Tag re-runs the TagName setter when that
 * version has changed or nothing is cached. NeedsSubscription is raised when re-resolving turns a
 * dummy tag into a real one.
 */
using System;

namespace TagReferences
{
	internal class TagReference : Kernel.Tag.ITagReference
	{
		public TagReference(string c)
		{
            this.TagName = c;
		}

		/// <summary>
		/// savedVersion stays at its default 0 here, so the first Tag read re-resolves by name
		/// unless TagManager.SavedVersion is also 0.
		/// </summary>
		public TagReference(Kernel.Tag.ITag c)
		{
            this.tag = c;
            this.tagName = c.Name.ValueString;
		}

		public string TagName
		{
			get
			{
				string result;
				try
				{
					result = (string)this.tagName;
				}
				catch (Exception ex)
				{
					Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, ex);
					result = "";
				}
				return result;
			}
			set
			{
				this.savedVersion = Kernel.Tag.TagManager.SavedVersion;
				bool wasDummy = false;
				if (this.tag != null && Kernel.Tag.TagManager.IsDummyTag((Kernel.Tag.ITypeString)this.tag))
				{
					wasDummy = true;
				}
				this.tag = Kernel.Tag.TagManager.GetFromFullPath(value, false);
				// Only a dummy-to-real change sets the flag; this setter never clears it.
				if (wasDummy && !Kernel.Tag.TagManager.IsDummyTag((Kernel.Tag.ITypeString)this.tag))
				{
					this.needsSubscription = true;
				}
				this.tagName = value;
			}
		}

		public Kernel.Tag.ITag Tag
		{
			get
			{
				if (this.savedVersion != Kernel.Tag.TagManager.SavedVersion || this.tag == null)
				{
					this.TagName = (string)this.tagName;
				}
				return (Kernel.Tag.ITag)this.tag;
			}
		}

		public bool NeedsSubscription
		{
			get
			{
				return this.needsSubscription;
			}
			set
			{
				this.needsSubscription = value;
			}
		}

		public bool NeedsReload
		{
			get
			{
				return this.savedVersion != Kernel.Tag.TagManager.SavedVersion;
			}
		}

		private int savedVersion;
		
		private object tag;
		
		private object tagName;
		
		private bool needsSubscription;
	}
}
