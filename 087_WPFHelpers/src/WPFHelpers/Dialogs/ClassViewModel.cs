/*
 * Represents one node in a tree of classes and functions for a dialog. Each node holds a name, an
 * optional summary, a parent link and its children, and builds its label and tooltip from whether
 * it is a class or an imported function. Nodes compare equal by name alone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WPFHelpers.Dialogs
{
  public class ClassViewModel : ViewModels.ViewModelBase
  {
    public ClassViewModel(string name, bool isClass)
    {
      _name = name;
      _isClasse = isClass;
    }
    public ClassViewModel(string name, bool isClass, ClassViewModel oParent, string oSummary)
    {
      _name = name;
      _isClasse = isClass;
      _parent = oParent;
      _summary = oSummary;
    }
    public ClassViewModel(string name, string importDiretive, bool isClass, ClassViewModel oParent, string oSummary)
    {
      _name = name;
      _importDiretive = importDiretive;
      // IsImported is worked out only here, as true when the directive is non-empty; setting
      // ImportDiretive later leaves it unchanged, and the other constructors leave it false.
      _isImported = !String.IsNullOrEmpty(_importDiretive);
      _isClasse = isClass;
      _parent = oParent;
      _summary = oSummary;
    }

    #region Properties
    private string _name = string.Empty;
    public string Name
    {
      get { return _name; }
      set { _name = value; }
    }

    private string _importDiretive = "";
    public string ImportDiretive
    {
      get { return _importDiretive; }
      set { _importDiretive = value; }
    }
    private bool _isImported = false;
    public bool IsImported
    {
      get { return _isImported; }
    }
    private bool _isClasse = true;
    public bool IsClass
    {
      get { return _isClasse; }
    }
    private ClassViewModel _parent = null;
    public ClassViewModel Parent
    {
      get { return _parent; }
    }

    private string _summary;
    public string Summary
    {
      get { return _summary; }
      set { _summary = value; }
    }

    private ObservableCollection<ClassViewModel> _children = new ObservableCollection<ClassViewModel>();
    public ObservableCollection<ClassViewModel> Children
    {
      get
      {
        // Rebuilds the collection if it is null, so callers always get a collection they can bind
        // to or add to.
        if (_children == null)
          _children = new ObservableCollection<ClassViewModel>();
        return _children;
      }
    }

    #endregion Properties
    #region overloading

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;
      if (GetType() != obj.GetType())
        return false;
      // Only Name is compared, so a class and a function with the same name, or nodes under
      // different parents, count as equal.
      return (this.Name.Equals(((ClassViewModel)obj).Name));
    }
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
    public override string ToString()
    {
      return this.Name + " (ToString)";
    }

    #endregion overloading

    public string DisplayName
    {
      get
      {
        // The class check comes first, so a class is labelled "(Class)" even if it was given an
        // import directive. For example, an imported function Foo shows as "Foo (Function -
        // Imported)".
        if (_isClasse)
          return string.Format("{0} {1}", _name, "(Class)");
        else
          if (_isImported)
          return string.Format("{0} {1}", _name, "(Function - Imported)");
        return string.Format("{0} {1}", _name, "(Function)");

      }
    }
    List<string> _aliasList = new List<string>();

    public string ItemTooltip
    {
      get
      {
        if (_isClasse)
          return string.Format("Class: {0}", _name);
        if (_isImported)
          return string.Format("Imported Function: {0}\r\n{1}", _name, _importDiretive);
        return string.Format("Function: {0}", _name);

      }
    }
  }
}
