/*
 * Restores a document's state after deserialization and keeps its name-to-object lookup in step
 * with its object list. The deserialization hook fills in fields that are missing from the stored
 * data and turns a plain title into an expression. It also connects each object's change and name
 * handlers and indexes object names, including those of children nested in groups.
 * UpdateObjectsMap rebuilds that index from scratch, UpdateGrouping walks group children
 * recursively, and RemoveNameUngrouping drops a single name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using WPFHelpers.Compilers;
using Scripts;
using Graphics.Dialogs.Devices;
using Graphics.Dialogs.Designers;
using Graphics.Objects.Properties;
using System.Windows.Controls;
using System.Windows;
using ConfigSuite.Security;
using Graphics.Objects;
using Kernel.Logic;
using Kernel.Tag;
using Editors;
using Graphics.Shortcuts;
using Graphics.Dialogs.Tools;
using Graphics.Objects.ScriptObjects;
using System.Windows.Media.Media3D;
using Graphics.Objects.ChartObjects;
using Graphics.Dialogs.Tools.UserForms;
using ServiceCommonTypes;

namespace Graphics {
	/// <summary>
	/// Objekat koji predstavlja grafički editor, grupe grafičkih objekata i korisničke objekte.
	/// </summary>
    public partial class GDocument : AbstractDocument, IGDocumentWrapper ,IGraphicSecurity, IEventHandler
	{
		/// <summary>
		/// Runs after the serializer has set the fields, so each null check supplies a default for
		/// stored data that lacks that field.
		/// </summary>
		[OnDeserialized()]
        private void RestoreAfterDeserialize(StreamingContext sc)
        {
			if (objectsByName==null)
				objectsByName = new Dictionary<string, IGraphicObject>();
			if (titleExpr == null)
			{
				// Clearing title after the move means a later pass finds titleExpr set and does
				// not convert again.
				titleExpr = new GExpr { Expression = title };
				title = null;
			}

			if (IsUserObject)
			{
				if (objectGuid == System.Guid.Empty)
				{
					// A user object stored without an identity gets a new one and is left
					// unlocked.
					objectGuid = System.Guid.NewGuid();
					locked = false;
				}
				if (serialNumber == null)
					serialNumber = Kernel.ProjectInfo.LicenseInfo.LicenseSerialNumber;

				if (templateSecurityItems == null)
					templateSecurityItems = new List<GTemplateSecurityItem>();
			}

			if (propCache == null)
				propCache = new GPropCache();

			if (graphicObjects != null)
			{
				foreach (IGraphicObject obj in graphicObjects)
				{
					obj.RegisterOnPropertyChanged(HandlePropertyChanged);
					if (obj.Name != null)
					{
						obj.RegisterAcceptGraphicObjectNameHandler(AcceptGraphicObjectName);
						// The first object with a given name wins; a later object named "A" is not
						// indexed while an earlier "A" is present.
						if (!objectsByName.ContainsKey(obj.Name.Text))
							objectsByName.Add(obj.Name.Text, obj);
						if (obj is GGrouping)
							UpdateGrouping(obj);
						if (obj is GViewElement)
							viewElement = (GViewElement)obj;
					}

					((IObjectSecurity)obj).ParentSecurity = this;
				}
			}

			InitializeSecurity();

            WindowType = WindowType.WithTag; //force window type to configure tags
            screenTags.RegisterOnPropertyChanged(HandlePropertyChanged);

            screenTags.ScriptVisibility = userObjectFlag ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            if(RuntimeViewObjectsOrder == null)
            {
                RuntimeViewObjectsOrder = new List<string>();
                // Fills the order list from the names of Items, one FillObjectList call per
                // object.
                foreach (IGraphicObject obj in Items)
                    FillObjectList(obj.Name.Text);
            }

			if (csToJsCompiler == null)
				csToJsCompiler = new CsToJs();
        }
		/// <summary>
		/// Ažurira mapu grafičkih objekata koji su prikazani na dokumentu.
		/// </summary>
		public void UpdateObjectsMap()
		{
			// Clearing first drops names of removed or renamed objects; viewElement is not
			// reassigned here.
			objectsByName.Clear();
			foreach (IGraphicObject obj in graphicObjects)
			{
                if (obj.Name != null)
                { 
                    obj.RegisterAcceptGraphicObjectNameHandler(AcceptGraphicObjectName);
                    if (!objectsByName.ContainsKey(obj.Name.Text))
                        objectsByName.Add(obj.Name.Text, obj);
                    if (obj is GGrouping)
                        UpdateGrouping(obj);
                }

                ((IObjectSecurity)obj).ParentSecurity = this;
			}
		}
		/// <summary>
		/// Ažurira mapu grafičkih objekata ukoliko se u grupi promene objekti.
		/// </summary>
		/// <param name="obj">Grafički objekat koji predstavlja novu grupu grafičkih objekata.</param>
		public void UpdateGrouping (IGraphicObject obj)
		{
			foreach (IGraphicObject go in ((GGrouping)obj).Children)
			{
				// Skipping a name also skips recursion, so a nested group whose name is already
				// indexed does not have its children indexed.
				if (objectsByName.ContainsKey(go.Name.Text))
					continue;
				objectsByName.Add(go.Name.Text, go);
				if (go is GGrouping)
					UpdateGrouping(go);
			}
		}

        public void RemoveNameUngrouping(IGraphicObject obj)
        {
            // Removes only this object's own name, not the names of any children; a name that is
            // not present leaves the map unchanged.
            objectsByName.Remove(obj.Name.Text);
        }
	}
}
