using System;
using ConfigSuite.Internationalization;
using Editors.Controls.Validation;
using Graphics.Objects;
using Graphics.Objects.ItemObjects;
using Kernel.Logic;

namespace Graphics
{
    public partial class GExpr
    {
        /// <remarks>{ Valida expressão }</remarks>
        public bool ValidateExpression(string expression)
        {
            // Only the editor validates; at runtime nothing is compiled and the result rests
            // solely on the Error already stored.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                var matches_scripting = Kernel.Tag.TagManager.ValidSintaxWithATAT.Matches(expression);
                ILogicalExpr logicalExpr = null;
                try
                {
                    if (matches_scripting.Count > 0)
                        expression = expression.Replace("@@", "");

                    isInitialized = false;
                    if (tagsValidationRules == null)
                        tagsValidationRules = new TagsValidationRules();

                    logicalExpr = createExpr();
                    logicalExpr.SourceCode = expression;

                    // Tag rules run first; only text that passes them is compiled, and a string
                    // constant is never compiled.
                    if (!tagsValidationRules.ValidateScript(expression, false, false, addressesTag))
                    {
                        // The syntax error is recorded only when _lexpr is set; otherwise a failed
                        // tag check leaves Error unchanged.
                        if (_lexpr != null)
                            Error = StringTable.ExpressionSyntaxError;
                    }
                    else if (this.Container != null && !logicalExpr.IsStringConstant)
                    {
                        // Validation compiles in memory only, without emitting an assembly or
                        // logging errors for the user.
                        Compiler.GenerateDll = false;
                        Compiler.CanLogErrors = false;

                        GDocument document = null;
                        if (Container is GViewElement)
                        {
                            document = ((GViewElement)Container).ParentDocument;
                        }
                        else if (Container is AbstractGObject)
                        {
                            document = ((AbstractGObject)Container).ParentDocument;
                        }
                        else if (_container is AbstractItemGraphicObject && ((AbstractItemGraphicObject)_container).ParentDocument != null)
                        {
                            document = ((AbstractItemGraphicObject)_container).ParentDocument;
                        }
                        else if (_container is GViewSelectedItems)
                        {
                            document = ((GViewSelectedItems)_container).GetObjectsParentDocument();
                        }

                        if (document != null)
                        {
                            // The screen's logic unit must be present before the expression unit
                            // so names defined by the screen resolve.
                            Compiler.Units.Add(document.getDocumentUnit());
                            logicalExpr.resetParsedCode();
                            bool success = false;
                            // Control sources from a previous validation are cleared before each
                            // screen item adds its own; the control assembly is loaded only if at
                            // least one item contributed source.
                            document.CleanSourceNetControl((LogicalCompilerScript)Compiler);
                            foreach (IGraphicObject itemObject in document.Items)
                            {
                                if (document.addSourceNetControl(itemObject, (LogicalCompilerScript)Compiler))
                                    success = true;
                            }
                            if (success) document.loadAssemblyNetControl(Compiler);
                            // Screen tags are exposed only when the expression belongs to a
                            // graphic object.
                            if (_container is IGraphicObject)
                                Compiler.ScreenTagsDic = document.ScreenTags.Dic;
                        }

                        try
                        {
                            logicalExpr.AddressesITag = AddressesITag;
                            Compiler.Units.Add(logicalExpr);
                            if (Compiler.Compile(true))
                            {
                                // Compilation ran on the text with every "@@" removed, so the
                                // markers are put back at their recorded match positions; matches
                                // are in ascending order, so each insert restores the offset the
                                // next one expects.
                                foreach (System.Text.RegularExpressions.Match m in matches_scripting)
                                    expression = expression.Insert(m.Index, @"@@");
                            }
                            else
                            {
                                Error = StringTable.ExpressionSyntaxError;
                            }
                        }
                        catch (Exception ex)
                        {
                            Error = ex.Message;
                        }

                        // The compiler is discarded after each validation so document units,
                        // control sources and the expression unit are not carried into the next
                        // check; the Compiler getter builds a new one on demand.
                        if (s_oLogicalCompiler != null)
                        {
                            // remove unit after parse
                            s_oLogicalCompiler.Clear();
                            s_oLogicalCompiler = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Error = ex.Message;
                }
                finally
                {
                    if (logicalExpr != null)
                    {
                        logicalExpr.Dispose();
                        logicalExpr = null;
                    }
                }
            }
            // A null or empty Error means valid, so an error left from an earlier call still makes
            // this return false.
            return string.IsNullOrEmpty(Error);
        }

#if false // repeat of GExpr.4.cs
        protected ILogicalCompiler Compiler
        {
            get 
            {
                // Returns null once disposed, as no new compiler is created then.
                if (s_oLogicalCompiler == null && !isDisposed)
                    s_oLogicalCompiler = GDocument.CreateLogicalCompiler();
                return s_oLogicalCompiler; 
            }
            private set { s_oLogicalCompiler = value; }
        }

        /// <summary>
        /// Returns null when the container is neither kind handled or has no document unit, so
        /// callers must check for null before compiling.
        /// </summary>
        protected ILogicalCompiler configureCompiler()
        {
            // The compiler is reset to hold only the document unit of the container.
            Compiler.Units.Clear();

            ILogicalCompiler compiler = Compiler;
            AbstractGObject obj = Container as AbstractGObject;
            if (obj != null)
            {
                ILogicalUnit logicBase = obj.DocumentUnit;
                if (logicBase != null)
                {
                    compiler.Units.Add(logicBase);
                }
                else
                {
                    return null;
                }
            }
            else if (Container as GViewElement != null)
            {
                ILogicalUnit logicBase = (Container as GViewElement).GetDocumentUnit();
                if (logicBase != null)
                {
                    compiler.Units.Add(logicBase as ILogicalUnit);
                }
                else
                {
                    return null;
                }

            }
            else
            {
                return null;
            }

            return compiler;
        }

        public bool DisabledLanguageAlwaysExpression
        {
            get => disabledLanguageAlwaysExpression;

            set => disabledLanguageAlwaysExpression = value;
        }
#endif
    }
}
