using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.CSharp;

namespace Kernel.Logic {
    /// <summary>
    /// Compilateur de codes instructionnels client
    /// </summary>
    public class LogicalLibraryCompiler : LogicalCompiler
    {
        #region Champs
        /// <summary>
        /// Délegué pour la compilation de la bibliothèque
        /// </summary>
        /// <param name="library">objet pour lequel la compilation a commencé</param>
        public delegate void MsgHandler(LogicalLibraryCompiler library);

        /// <summary>
        /// Evenement de début de la compilation de la bibliothèque
        /// </summary>
        public static event MsgHandler Compiling
        {
            // Handlers added here are dropped, so subscribing never receives notifications.
            add { }
            remove { }
        }

        /// <summary>
        /// Evenement lancé en fin de la construction du code de la bibliothèque
        /// </summary>
        /// <param name="library"></param>
        public static event MsgHandler Compiled;
        #endregion

        #region Propriétés
        /// <summary>
        /// Entête de manière implicitement donnée
        /// </summary>
        protected override string Header
        {
            get
            {
                StringBuilder buffer = new();
                buffer.AppendLine("using System;");
                buffer.AppendLine("using System.Text;");
                buffer.AppendLine("using Kernel;");
                buffer.AppendLine("using Kernel.Tag;");
                buffer.AppendLine("using System.Linq;");
                // The namespace brace opened here is closed by Footer.
                buffer.AppendLine($"namespace {ThisNamespace}{{");
                return buffer.ToString();
            }
        }

        /// <summary>
        /// Bas de page implicitement donné
        /// </summary>
        protected override string Footer
        {
            get
            {
                return @"}";
            }
        }
        #endregion

        #region Méthodes
        /// <summary>
        /// Construit le code générique de la fonction contenant toutes
        /// les instructions
        /// </summary>
        /// <param name="name">nom de la fonction</param>
        /// <returns></returns>
        protected override string BuildCode(string name, List<ILogicalUnit> errorUnits)
        {
            ThisNamespace = "WPFSCADA.FunctionLibrary";
            _baseFilename = "WPFSCADA.FunctionLibrary." + _name;
            _startLines.Clear();

            StringBuilder buffer = new();
            buffer.Append(Header);
            buffer.AppendLine($"public static class {name}{{");
            int lineCount = GetLineCount(buffer.ToString());
            for (int i = 0; i < _units.Count; i++) {
                try {
                    // Si l'erreur s'est produite précédemment on remplace
                    // le code source par le code par défaut
                    if (errorUnits != null && errorUnits.Contains(_units[i])) {
                        // Units replaced by default code get no start line, so error lines from a
                        // later build do not map to them.
                        buffer.AppendLine(_units[i].DefaultCode);
                    } else {
                        // Records the 1-based line where this unit's code starts, so compiler
                        // error lines can later be mapped back to a unit.
                        _startLines.Add(lineCount + 1);
                        try {
                            // On récupère le code source
                            var code = _units[i].SourceCode;
                            // On stock la ligne d'actuelle dans le tampon
                            lineCount += GetLineCount(code) + 1;
                            // On ajoute le code dans la bibliothèque
                            buffer.AppendLine(code);
                        } catch {
                            // Si la ligne d'erreur est en dehors de la valeur de la dernière ligne
                            // on peut effacer cette ligne elle sera ajoutée dans la prochaine itération
                            // s'il s'agit d'une erreur
                            if (lineCount < _startLines[^1])
                                _startLines.RemoveAt(_startLines.Count - 1);
                            throw;
                        }
                    }
                } catch (ExprException e) {
                    AddErrorUnit(_units[i], e.Line, e.Message, this);
                    Logger.Log(LogLevel.MessageSeverity.Exception, new(e, name, new ScriptEditorReference(e.Line)));
                } catch (ScriptLineException e) {
                    AddErrorUnit(_units[i], e.GetLine(), e.Message, this);
                    Logger.Log(LogLevel.MessageSeverity.Exception, new(e, name, new ScriptEditorReference(e.GetLine())));
                } catch (Exception e) {
                    AddErrorUnit(_units[i], -1, e.Message, this);
                    Logger.Log(LogLevel.MessageSeverity.Exception, new(StringTable.BuildCode_Exception, e, name));
                    // Only non-script exceptions are added to the caller's list, so the caller's
                    // list grows while it is read; with a null list nothing is added.
                    errorUnits?.Add(_units[i]);
                }
            }
            buffer.AppendLine("}");
            buffer.AppendLine(Footer);

            // Raised after every build, including the rebuild with default code.
            Compiled?.Invoke(this);
            return buffer.ToString();
        }

        /// <summary>
        /// Compile les instructions
        /// </summary>
        /// <returns></returns>
        public override bool Compile(bool addServiceSignature = true)
        {
            // Liste des méthodes pouvant recevoir un substitut par défaut
            var en = new List<string>();
            CSharpCodeProvider c = new ();
            CompilerParameters p = new ();
            // Première compilation en mémoire pour vérifier le code
            p.GenerateInMemory = true;
            // Charge les librairies nécessaires (ajouter la librairie actuelle)
            foreach (var item in _imps)
                p.ReferencedAssemblies.Add(item);
            // A null name falls back to "Tmp" for the class name; in that case the clean path
            // below never writes the assembly to a file.
            var s = BuildCode(_name ?? "Tmp", null);
            var results = c.CompileAssemblyFromSource(p, s);
            // On veut ensuite l'écrire dans un fichier et non en mémoire
            p.GenerateInMemory = false;
            p.OutputAssembly = CompilerFile;
            if (!results.Errors.HasErrors) {
                if (_name != null)
                    c.CompileAssemblyFromSource(p, s);
                return true;
            }
            IEnumerator errMessages;
            // S'il y a des erreurs on compile les fonctions source avec les méthodes par défaut pour les méthodes non résolues
            if (results.Errors.HasErrors) {
                errMessages = results.Errors.GetEnumerator();
                while (errMessages.MoveNext()) {
                    var message = (CompilerError)errMessages.Current;
                    // Only CS0103 (a name that does not exist in the current context) triggers the
                    // stub pass; other errors fall through to the per-function recording below.
                    if (message.ErrorNumber.CompareTo("CS0103") == 0) {
                        int i;
                        // Récupère la localisation de la fin de la classe
                        i = s.LastIndexOf("}");
                        // The last brace in the text closes the namespace, so the one before it
                        // closes the generated static class; the stubs must be inserted ahead of
                        // it.
                        i = s[..i].LastIndexOf("}");
                        var doc = Paths.ServicePath;
                        GetDocuments(doc, en);

                        int idx = 0;
                        string mth_tpl = "";
                        while (idx < en.Count) {
                            // No stub is emitted for a name equal, ignoring case, to the first
                            // unit's function name, so that name is not declared twice.
                            if (((LogicalUnit)Units[0]).FunctionName.ToUpper().CompareTo(en[idx].ToUpper()) != 0) {
                                mth_tpl += $"public static void {en[idx]}() {{return;}}\n\n";
                            }
                            ++idx;
                        }
                        // Rebuilds the source from the second-last closing brace: the stub methods
                        // go inside the generated class, then the class brace and the namespace
                        // brace are written again.
                        s = s[..i] + $"{mth_tpl}}}\r\n}}\n";
                        // This pass uses the parameters already switched to file output, so a
                        // clean result here is written to CompilerFile and the method returns at
                        // once.
                        results = c.CompileAssemblyFromSource(p, new string[] { s });
                        if (!results.Errors.HasErrors)
                            return true;
                        break;
                    }
                }
            }
            // On sauvegarde les fonctions logicielles en erreur
            var t = new List<ILogicalUnit>();
            errMessages = results.Errors.GetEnumerator();
            while (errMessages.MoveNext()) {

                var error = (CompilerError)errMessages.Current;
                AddError(error.Line, error.ErrorText, this);
                // Several errors in one unit still put that unit in the rebuild list only once.
                var unit = FindUnitByLine(error.Line);
                if (!t.Contains(unit))
                    t.Add(unit);
            }
            // On compile les fonctions source avec les méthodes par défaut
            // pour les méthodes en erreur
            c.CompileAssemblyFromSource(p,
                BuildCode(_name, t));
            return false;
        }

        #endregion
    }
}
