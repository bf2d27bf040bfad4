/*
 * Routes change notifications from the grid configuration and its formatting objects back to the
 * component. ProcessPropertyChanging forwards compound-undo markers to the enclosing GView and
 * maps each known sender to a "DG…" property name through SetChanging. SetNotificationChange
 * subscribes those objects to the changing and changed handlers, but only at runtime. It then
 * calls the base and returns true. The file also refreshes column headers on language change,
 * collects logic units from both fonts, and refreshes after cache functions are set up.
 */
using System.ComponentModel;
using Editors;
using Graphics.Objects.Properties;
using WPFHelpers;
using Kernel.Tag;
using Kernel.Helpers;
using Editors.PropertyObjects;
using Kernel.Logic;
using System.Collections.Generic;

namespace Graphics.Objects
{
  public partial class GDataGrid : AbstractGObjectWithoutAction, IEventHandler
  {
    /// <summary>
    /// Compound-do markers are tested by property name before the sender is compared, so they work
    /// whichever object raises them. Senders are matched by reference, and an unmatched sender is
    /// ignored.
    /// </summary>
    protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
    {
      GView gview = null;
      if (e.PropertyName == "BeginCompoundDo")
      {
        // The GView is found by walking up the visual parents of Component. If there is none, the
        // marker has no effect.
        gview = WPFHelper.GetVisualParent<GView>(Component);
        if (gview != null)
          gview.BeginCompoundDo();
      }
      else if (e.PropertyName == "EndCompoundDo")
      {
        GView gViewToLater = WPFHelper.GetVisualParent<GView>(Component);
        if (gViewToLater != null)
          gViewToLater.EndCompoundDo();
      }
      else if (obj == gridConfig)
      {
        SetChanging("DGConfig");
      }
      else if (obj == headerFont)
      {
        SetChanging("DGHeaderFormat");
      }
      else if (obj == cellFont)
      {
        SetChanging("DGCellFormat");
      }
      else if (obj == headerTextAlignment)
      {
        SetChanging("DGHeaderTextAlignment");
      }
      else if (obj == cellTextAlignment)
      {
        SetChanging("DGCellTextAlignment");
      }
      else if (obj == headerHeight)
      {
        SetChanging("DGHeaderHeight");
      }
      else if (obj == cellHeight)
      {
        SetChanging("DGCellHeight");
      }
      else if (obj == loadDataBackground)
      {
        SetChanging("DGLoadDataInBackground");
      }
      else if (obj == textWrapping)
      {
        SetChanging("DGTextWrapping");
      }
      else if (obj == headerWrapping)
      {
        SetChanging("DGHeaderWrapping");
      }
    }

    /// <summary>
    /// Update language for all columns ressources
    /// </summary>
    public override void UpdateLanguageChanged()
    {
      if (LanguageHelper.IsLanguageEnabled)
      {
        // Each header is rebuilt from OriginalHeader, so the translation starts from the
        // untranslated text and not from an earlier translation.
        foreach (DataGridColumn current in gridConfig.Columns)
        {
          var langVal = LanguageHelper.GetLanguageValue(current.OriginalHeader);
          current.Header = langVal;
        }

        // The base update runs only when language support is enabled.
        base.UpdateLanguageChanged();
      }
    }

    public override void UpdateLanguageExpression()
    {
      if (LanguageHelper.IsLanguageEnabled && gridConfig is not null)
      {
        // Empty headers and headers containing '@' or '#' are not added to the language
        // dictionary.
        foreach (DataGridColumn current in gridConfig.Columns)
          if (LanguageHelper.IsLanguageEnabled && !string.IsNullOrEmpty(current.Header.ToString()) &&
              !current.Header.ToString().Contains('@') && !current.Header.ToString().Contains('#'))
            LanguageHelper.UpdateLanguageDictionary(current.Header.ToString());
      }

      // Unlike UpdateLanguageChanged, this calls the base even when language support is disabled.
      base.UpdateLanguageExpression();
    }

    public override bool SetNotificationChange()
    {
      // Returning early when already subscribed keeps handlers from being registered twice.
      if (base.IsSubscribed)
        return false;
      if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
      {
        gridConfig.SetNotificationChanges(true);
        gridConfig.RegisterOnPropertyChanging(ProcessPropertyChanging);
        gridConfig.RegisterOnPropertyChanged(ProcessPropertyChanged);
        gridConfig.RegisterGetScreenTag(GetScreenTags);
        headerFont.RegisterOnPropertyChanged(ProcessPropertyChanged);
        cellFont.RegisterOnPropertyChanged(ProcessPropertyChanged);
        // These objects are subscribed only if present. gridConfig and both fonts are used
        // directly, so they must be non-null at runtime.
        headerTextAlignment?.RegisterOnPropertyChanged(ProcessPropertyChanged);
        cellTextAlignment?.RegisterOnPropertyChanged(ProcessPropertyChanged);
        textWrapping?.RegisterOnPropertyChanged(ProcessPropertyChanged);
        headerWrapping?.RegisterOnPropertyChanged(ProcessPropertyChanged);
        headerHeight?.RegisterOnPropertyChanged(ProcessPropertyChanged);
        cellHeight?.RegisterOnPropertyChanged(ProcessPropertyChanged);
        loadDataBackground?.RegisterOnPropertyChanged(ProcessPropertyChanged);
        headerTextAlignment?.RegisterOnPropertyChanging(ProcessPropertyChanging);
        cellTextAlignment?.RegisterOnPropertyChanging(ProcessPropertyChanging);
        textWrapping?.RegisterOnPropertyChanging(ProcessPropertyChanging);
        headerWrapping?.RegisterOnPropertyChanging(ProcessPropertyChanging);
        headerHeight?.RegisterOnPropertyChanging(ProcessPropertyChanging);
        cellHeight?.RegisterOnPropertyChanging(ProcessPropertyChanging);
        loadDataBackground?.RegisterOnPropertyChanging(ProcessPropertyChanging);

        headerFont.RegisterOnPropertyChanging(ProcessPropertyChanging);
        cellFont.RegisterOnPropertyChanging(ProcessPropertyChanging);
      }
      else
      {
        // Outside runtime, the base subscription runs only during application validation, and no
        // handlers are attached.
        if (!LogicalCompiler.ValidatingApplication)
          return false;
      }

      base.SetNotificationChange();
      return true;
    }

    public override void GetLogics(IList<ILogicalUnit> units)
    {
      base.GetLogics(units);
      // Font logic units are appended after those from the base.
      headerFont.GetLogics(units);
      cellFont.GetLogics(units);
    }

    public override void InitializeCacheFunctions()
    {
      base.InitializeCacheFunctions();

      // Refresh runs only after the base has initialized its cache functions.
      Refresh();
    }
  }
}
