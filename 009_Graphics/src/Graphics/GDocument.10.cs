/*
 * Restores the document's runtime state after deserialization. It rebuilds the name-to-object map,
 * fills fields the stream left null with defaults, and re-attaches property-change,
 * name-validation and security links on each graphic object. UpdateObjectsMap repeats the map
 * rebuild on demand. UpdateGrouping recurses so that nested group children can also be found by
 * name. When names collide, the first object added keeps the map entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using ConfigSuite.Security;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel;

using ProjectInfo = Kernel.ProjectInfo;

namespace Graphics
{
  public partial class GDocument
  {
    /// <summary>
    /// Runs once all serialized fields are set, so every null check below sees the stream's final
    /// values.
    /// </summary>
    [OnDeserialized]
    void Deserialize(StreamingContext stream)
    {
      #region Object map

      if (objectsByName == null)
      {
        objectsByName = new Dictionary<string, IGraphicObject>();
      }

      #endregion

      #region Project validity

      if (titleExpr == null)
      {
        // A missing expression is built from the plain title, which is then cleared so only
        // titleExpr carries it.
        titleExpr = new GExpr();
        titleExpr.Expression = title;
        title = null;
      }

      if (IsUserObject)
      {
        if (guid == Guid.Empty)
        {
          // A user object without an identity gets a fresh guid and starts unlocked.
          guid = Guid.NewGuid();
          locked = false;
        }
        if (serialNumber == null)
        {
          serialNumber = ProjectInfo.LicenseInfo.LicenseSerialNumber;
        }
        if (templateSecurityItems == null)
        {
          templateSecurityItems = new List<GTemplateSecurityItem>();
        }
      }

      #endregion

      if (propCache == null)
      {
        propCache = new GPropCache();
      }

      if (graphicObjects != null)
      {
        foreach (IGraphicObject graphObj in graphicObjects)
        {
          graphObj.RegisterOnPropertyChanged(OnSubjectPropertyChanged);

          if (graphObj.Name != null)
          {
            graphObj.RegisterAcceptGraphicObjectNameHandler(isValidGraphicObjectName);

            if (!objectsByName.ContainsKey(graphObj.Name.Text))
            {
              objectsByName.Add(graphObj.Name.Text, graphObj);
            }

            // A group's children are added right after the group, so a child can claim a name
            // before a later top-level object with the same name.
            if (graphObj is GGrouping)
            {
              UpdateGrouping(graphObj);
            }

            if (graphObj is GViewElement)
            {
              viewElement = (GViewElement) graphObj;
            }
          }
                    // Set for every object, named or not.
                    graphObj.ParentSecurity = this;
        }
      }

      InitializePermissions();
      WindowType = WindowType.WithTag;

      screenTags.RegisterOnPropertyChanged(OnSubjectPropertyChanged);
      screenTags.ScriptVisibility = isUserObject ? Visibility.Visible : Visibility.Collapsed;

      // init with default values
      if (RuntimeViewObjectsOrder == null)
      {
        // Only seeded when no order was deserialized, one FillObjectList call per item name.
        RuntimeViewObjectsOrder = new List<string>();
        foreach (var obj in Items)
        {
          FillObjectList(obj.Name.Text);
        }
      }

      #region Init/Validate of static

      if (csToJsCompiler == null)
      {
        csToJsCompiler = new WPFHelpers.Compilers.CsToJs();
      }

      #endregion
    }

    public void UpdateObjectsMap()
    {
      // Clearing first drops entries for objects that were removed or renamed.
      objectsByName.Clear();
      foreach (IGraphicObject graphObj in graphicObjects)
      {
        if (graphObj.Name != null)
        {
          graphObj.RegisterAcceptGraphicObjectNameHandler(isValidGraphicObjectName);

          if (!objectsByName.ContainsKey(graphObj.Name.Text))
          {
            objectsByName.Add(graphObj.Name.Text, graphObj);
          }

          if (graphObj is GGrouping)
          {
            UpdateGrouping(graphObj);
          }
        }

                graphObj.ParentSecurity = this;
      }
    }  

    public void UpdateGrouping(IGraphicObject obj)
    {
      // The cast requires obj to be a GGrouping, as both callers check.
      foreach (IGraphicObject child in ((GGrouping)obj).Children)
      {
        if (!objectsByName.ContainsKey(child.Name.Text))
        {
          objectsByName.Add(child.Name.Text, child);
        }

        if (child is GGrouping)
        {
          UpdateGrouping(child);
        }
      }
    }    

    public void RemoveNameUngrouping(IGraphicObject obj)
    {
      // Dictionary.Remove returns false for an unknown name rather than throwing.
      objectsByName.Remove(obj.Name.Text);
    }
  }
}
