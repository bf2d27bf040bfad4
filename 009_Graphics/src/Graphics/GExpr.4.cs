/*
 * Prepares the logical compiler with the container's document unit, decides whether a text should
 * be treated as an expression, and builds the logical expression object with screen-tag callbacks
 * attached. IsExpression stores each verdict in m_bIsExpression. At runtime or while loading, it
 * returns that stored verdict instead of parsing the text again. createExpr keeps _id and the
 * logical expression's Id in step, and AssignValueToFirstTag forwards its value to an existing
 * _lexpr.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel; // INotifyPropertyChanged

using ConfigSuite;

using Editors;

using Kernel;
using Kernel.Logic;
using Kernel.Helpers;
using Kernel.Tag;

using Graphics.Objects;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;

namespace Graphics {
  /// <summary>
  ///  It represents a Graphic Expression Object.
  /// </summary>
  public partial class GExpr: IGraphicProperty, ICloneable {

    /// <summary>
    /// Returns the compiler loaded with only the container's document unit. It returns null when
    /// the container is neither an AbstractGObject nor a GViewElement, or when it yields no
    /// document unit.
    /// </summary>
    protected Kernel.Logic.ILogicalCompiler configureCompiler() {

      Kernel.Logic.ILogicalCompiler ret_cmp = this.Compiler;
      AbstractGObject elem = this.Container as AbstractGObject;
      GViewElement elem_ = this.Container as GViewElement;

      // Clearing first means a unit added by an earlier call does not stay registered alongside
      // the current one.
      ret_cmp.Units.Clear();
      Kernel.Logic.ILogicalUnit document_unit = null;

      if (elem != null) {
        document_unit = elem.DocumentUnit;
        if (document_unit != null) {
          ret_cmp.Units.Add(document_unit);
          return ret_cmp;
        } else
          return null;
      } else if (elem_ != null) {
        document_unit = elem_.GetDocumentUnit();
        if (document_unit != null) {
          ret_cmp.Units.Add(document_unit);
          return ret_cmp;
        }
      }

      return null;

    }

    #region Compiler

    /// <summary>
    /// Built lazily, and only when no compiler exists and compilerCreated is false. If
    /// compilerCreated is true while the field is null, the getter returns null.
    /// </summary>
    protected Kernel.Logic.ILogicalCompiler Compiler {
      get {
        if (s_oLogicalCompiler == null && !compilerCreated) 
          s_oLogicalCompiler = GDocument.BuildCompilerScript();

        return s_oLogicalCompiler;
      }

      private set {
        s_oLogicalCompiler = value;
      }
    }

    public bool DisabledLanguageAlwaysExpression { get { return disabledLanguageAlwaysExpression; } set { disabledLanguageAlwaysExpression = value; } }

    public virtual bool IsExpression(string text) {
      if (string.IsNullOrEmpty(text))
        return false;
      // Unless this is disabled, a text with language enabled always counts as an expression, and
      // no parsing is done.
      if (!this.DisabledLanguageAlwaysExpression) {
        if (this.HasLanguage) {
          if (LanguageHelper.IsLanguageEnabled) {
            m_bIsExpression = true;
            return m_bIsExpression;
          }
        }
      }
      // During runtime or loading, the stored verdict is reused, except while migrating, cloning
      // or generating HTML, where the text is checked again.
      if (RuntimeConfiguration.Program.IsRuntime || this._isLoading) {
        if (!GEditor.IsMigrating && !this.m_bIsClonning && !GEditor.IsGeneratingHTML)
          return m_bIsExpression;
      }
      // A text matching the numeric syntax is treated as a literal, not an expression.
      if (this.AcceptNumericConstants) {
        if (Kernel.Helpers.RegularExpressions.NumericSintax.IsMatch(text)) {
          m_bIsExpression = false;
          return m_bIsExpression;
        }
      }
      Dictionary<string, string> dicScreenTags = null;
      if (this._container is AbstractGObject && ((AbstractGObject)this._container).ParentDocument != null) {
        dicScreenTags = ((AbstractGObject)this.Container).ParentDocument.ScreenTags.Dic;
      } else if (this._container is AbstractItemGraphicObject && ((AbstractItemGraphicObject)this._container).ParentDocument != null) {
        dicScreenTags = ((AbstractItemGraphicObject)this.Container).ParentDocument.ScreenTags.Dic;
      }
      Kernel.Tag.VectorTagEnumerator enumTags = new Kernel.Tag.VectorTagEnumerator(text, dicScreenTags);
      enumTags.AllowTagInIndex = true;
      string screenTagValue = "";
      GDocument gDocument = null;
      if (this._container is AbstractGObject) {
        gDocument = ((AbstractGObject)this._container).ParentDocument;
      } else if (this._container is AbstractItemGraphicObject) {
        gDocument = ((AbstractItemGraphicObject)this._container).ParentDocument;
      } else if (this._container is GViewElement) {
        gDocument = ((GViewElement)this._container).ParentDocument;
      }
      // Looks up the screen-tag name: a leading '#' is dropped and the text is cut at the first
      // '.'. For example, "#Pump.Speed" becomes "Pump", whose entry in the document's screen tags
      // becomes screenTagValue.
      if (gDocument != null) {
        string s = text;
        if (s.StartsWith("#"))
          s = s.Remove(0, 1);
        if (s.Contains('.'))
          s = s.Substring(0, s.IndexOf('.'));
        if (gDocument.ScreenTags.Dic.ContainsKey(s))
          screenTagValue = gDocument.ScreenTags.Dic[s];
      }
      string sExpression = text;
      // Trailing semicolons are stripped, so "A;;" becomes "A". Only the screen-tag enumerator
      // sees the stripped text; the tag enumerator was built from the original.
      while (sExpression.EndsWith(";"))
        sExpression = sExpression.Remove(sExpression.Length - 1, 1);
      // A tag found without an error makes the text an expression. If no tag is found, or the
      // first one has an error, the result falls back to whether the screen-tag enumerator finds a
      // match.
      m_bIsExpression = enumTags.MoveNext();
      ScreenTagEnumerator _enumScreenTag = new ScreenTagEnumerator(sExpression, screenTagValue, false);
      if (m_bIsExpression) {
        Kernel.Tag.EnumTagStringErrors error = enumTags.Current.ErrorCode.Key;
        if (error != EnumTagStringErrors.NoError)
          m_bIsExpression = _enumScreenTag.MoveNext();
      } else
        m_bIsExpression = _enumScreenTag.MoveNext();
      _enumScreenTag.Dispose();
      return m_bIsExpression;
    }



    #endregion

    [System.ComponentModel.Browsable(false)]
    public bool HasError {
      get {
        return m_bHasError;
      }
    }

    [System.ComponentModel.Browsable(false)]
    public bool Validated {
      get {
        return m_bValidated;
      }
    }

    /// <summary>
    /// The base implementation returns false for any input; overrides decide otherwise.
    /// </summary>
    public virtual bool checkParameters ( string expression ) {
      
      return false;
    }

    /// <summary>
    /// Creates the logical expression, named after the container when it is an AbstractGObject or
    /// IGraphicObject, and an empty name otherwise.
    /// </summary>
    protected virtual Kernel.Logic.ILogicalExpr createExpr() {
      string name = "";
      Kernel.Logic.ILogicalExpr logicalExpr = null;
      if (this._container is AbstractGObject) {
        name = ((AbstractGObject)this._container).Name.Text;
      } else if (this._container is IGraphicObject) {
        name = ((IGraphicObject)this._container).Name.Text;
      }
      logicalExpr = _fact.CreateGExpr(name);
      logicalExpr.HasLanguage = this.HasLanguage;

      // Property-change notifications from the logical expression reach ProcessPropertyChanged
      // only at runtime.
      if (RuntimeConfiguration.Program.IsRuntime) {
        logicalExpr.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
      }

      // Keeps the id stable: an existing _id is pushed into the new expression, otherwise the
      // expression's own Id is adopted.
      if (this._id != null) {
                logicalExpr.Id = this._id;
      } else
        this._id = logicalExpr.Id;

      // Only expressions that are GLogicalUnit instances get the screen-tag enumeration and
      // matching callbacks.
      Kernel.Logic.GLogicalUnit gExpr = logicalExpr as Kernel.Logic.GLogicalUnit;
      if (gExpr != null) {
                gExpr.RegisterScreenTagExprCall(new Kernel.Logic.LogicalUnit.ScreenTagExprCallHandler(GetScreenTagEnumerators));
                gExpr.RegisterIsScreenTagExprCall(new Kernel.Logic.LogicalUnit.IsScreenTagExprCallHandler(MatchesScreenTag));
      }

      if (logicalExpr != null) {
        m_sFunctionName = logicalExpr.FunctionName;
      }
      return logicalExpr;
    }

    /// <summary>
    /// The setter also forwards the value to _lexpr when it exists, so an already created
    /// expression stays in sync.
    /// </summary>
    public bool AssignValueToFirstTag { get { return _assignValueToFirstTag; } set { this._assignValueToFirstTag = value; if (this._lexpr != null) this._lexpr.AssignValueToFirstTag = value; } }
  }
}
