using System;
using System.Collections.Generic;
using System.Linq;
using DynamicExpresso;
using Newtonsoft.Json;
using System.Windows;
using Kernel.Tag;
using Kernel.Messages;
using ConfigSuite.AttributeHelper;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        #region overrides

            /// <summary>
            /// Retorna o HTML referente as lógicas do elemento na WEB. A lógica do elemento são 
            /// seus eventos, como o 'onChange', 'onClick', 'onCharge', etc.
            /// Este método tem um objetivo específico de equalização de DataSource que difere para os diferentes 
            /// tipos de DataSource, como "Booleano", "Enumerado': Tags Normais, Direcionadas ou de tópico:
            /// Ex.: '@PLC/TAG@', '#TAG#' e '#1/PLC/TAG@'.
            /// Para mais informações sobre cada DataSource, leia o nosso help.
            /// </summary>
            /// <returns>Retorna o HTML referente as lógicas do elemento na WEB</returns>
            public override string HTMLLogics
            {
                get
                {
                    string script = base.HTMLLogics;

                    string Name_Exp = Name.Text;
                    string funcName = "Expr_" + Name_Exp + "_Text";

                    // These calls run in the window load handler, after the page has finished
                    // loading.
                    script += "\t\t\t$(window).load(function(){\n";

                    string source;
                    if (hasIndexedPath)
                    {
                        // TrimStart removes every leading '#', and a single '#' is then appended.
                        // For example, "##PLC/TAG@" becomes "PLC/TAG@", and the page receives
                        // GetTagFromScreenTag('PLC/TAG@#').
                        string screenTagSemPrefixo = DataSource.Tag.TrimStart('#'); //##PLC/TAG@ => PLC/TAG@'
                        source = "GetTagFromScreenTag('" + screenTagSemPrefixo + "#')";
                    }
                    else
                    {
                        // A plain source only has its leading '@' characters removed. For example,
                        // "@PLC/TAG@" becomes the literal 'PLC/TAG@'.
                        string screenTagSemPrefixo = DataSource.Tag.TrimStart('@');
                        source = "'" + screenTagSemPrefixo + "'";
                    }
                    script += "\t\t\t\t" + Name.Text + ".ChangeDataSource(" + source + ");\n";

                    // Only expressions with no '@' or '#' are written as initial values. Any
                    // expression containing either character is left out of the load script, and
                    // so is an empty or blank one.
                    if (!string.IsNullOrWhiteSpace(rowIndex.Expression) && !rowIndex.Expression.Contains('@') && !rowIndex.Expression.Contains('#'))
                        script += "\t\t\t\t" + Name.Text + ".set_RowIndex(" + rowIndex.Expression + ");\n";

                    if (!string.IsNullOrWhiteSpace(columnIndex.Expression) && !columnIndex.Expression.Contains('@') && !columnIndex.Expression.Contains('#'))
                        script += "\t\t\t\t" + Name.Text + ".set_ColumnIndex(" + columnIndex.Expression + ");\n";

                    // This expression sets the depth. Validate reports its errors under the name
                    // "DepthIndex".
                    if (!string.IsNullOrWhiteSpace(depthIndex.Expression) && !depthIndex.Expression.Contains('@') && !depthIndex.Expression.Contains('#'))
                        script += "\t\t\t\t" + Name.Text + ".set_DepthIndex(" + depthIndex.Expression + ");\n";

                    // The control is refreshed only after the data source and any starting row,
                    // column and depth have been applied.
                    script += "\t\t\t\t" + Name.Text + ".UpdateDivControl();\n";
                    script += "\t\t\t});\n";

                    // The argument has the form "line/col". For example, "3/5" gives line 3 and
                    // column 5. Note that UpdateColumnValue takes the column first and the line
                    // second.
                    script += "\t\t\tfunction " + funcName + "(lineCol){\n";
                    script += "\t\t\t\tvar splitted = lineCol.split('/');\n";
                    script += "\t\t\t\tvar line = splitted[0];\n";
                    script += "\t\t\t\tvar col = splitted[1];\n";
                    script += "\t\t\t\t" + Name_Exp + ".UpdateColumnValue(col, line);\n";
                    script += "\t\t\t}\n";

                    // The handler is delegated from the surrounding div, so cell inputs that are
                    // rebuilt after binding still raise it.
                    script += "\t\t\t$('#div" + Name_Exp + "').on('change', '#tbl" + Name_Exp + " > tbody > tr > td > div > input', function(e)\n";
                    script += "\t\t\t{\n";
                    script += "\t\t\t\t" + Name_Exp + ".currentCell = this;\n";

                    // With an electronic signature configured, the name of the CellChange function
                    // is passed as the callback for the signature window. Without one, the write
                    // goes ahead directly with canWrite set to true.
                    if (Esign.HasEsign)
                        script += "\t\t\t\tShowEsignWindow('" + ParentName + "','" + Name_Exp + "', '" + Name_Exp + "_CellChange');\n";
                    else
                        script += "\t\t\t\t" + Name_Exp + "_CellChange(true);\n";

                    script += "\t\t\t});\n";

                    script += "\n\t\t\tfunction " + Name_Exp + "_CellChange(canWrite) {\n";

                    script += "\t\t\t\tvar cell = " + Name_Exp + ".currentCell;\n";
                    // The tag attribute is read from two levels above the input (the td that holds
                    // the div). Its value is split on ';' into two parts that go to
                    // DirectWriteTag.
                    script += "\t\t\t\tvar tag = cell.parentNode.parentNode.getAttribute('tag');\n";
                    script += "\t\t\t\tif(canWrite) {\n";
                    script += "\t\t\t\t\t" + Name_Exp + ".set_SelectedValue($(cell).val());\n";
                    script += "\t\t\t\t\tvar tagAttr = tag.split(';');\n";
                    script += "\t\t\t\t\tDirectWriteTag(tagAttr[0], tagAttr[1], cell.value);\n";
                    script += "\t\t\t\t\tif(" + Name.Text + ".SelectedValueTag != '' && " + Name.Text + ".SelectedValueTag != undefined) {\n";
                    script += "\t\t\t\t\t\tvar selValueTagAttr = " + Name.Text + ".SelectedValueTag.split(';');\n";
                    script += "\t\t\t\t\t\tDirectWriteTag(selValueTagAttr[0], selValueTagAttr[1], cell.value);\n";
                    script += "\t\t\t\t\t}\n";
                    script += "\t\t\t\t}\n";
                    // When the write is refused, the cell is restored to the value held in
                    // ScriptTagValues for its tag, so the screen does not keep an edit that was
                    // never written.
                    script += "\t\t\t\telse {\n";
                    script += "\t\t\t\t\tcell.value = ScriptTagValues[GetKey(tag)];\n";
                    script += "\t\t\t\t}\n";
                    // currentCell is cleared after each attempt, whether the write was accepted or
                    // refused.
                    script += "\t\t\t\t" + Name_Exp + ".currentCell = undefined\n";
                    script += "\t\t\t}\n";

                    script += "\n\t\t\t$('#div" + Name.Text + "').on('keypress', '#tbl" + Name.Text + " > tbody > tr > td > div > input', function(e)\n";
                    script += "\t\t\t{\n";
                    // Key code 13 is Enter. Returning false from a jQuery handler prevents the
                    // default action and stops the event from bubbling.
                    script += "\t\t\t\tif (e.keyCode == 13) {\n";
                    script += "\t\t\t\t" + Name_Exp + ".currentCell = this;\n";

                    if (Esign.HasEsign)
                        script += "\t\t\t\t\tShowEsignWindow('" + ParentName + "','" + Name_Exp + "', '" + Name_Exp + "_CellChange');\n";
                    else
                        script += "\t\t\t\t\t" + Name_Exp + "_CellChange(true);\n";

                    script += "\t\t\t\t\treturn false;\n";
                    script += "\t\t\t\t}\n";
                    script += "\t\t\t});\n";

                    script += "\t\t\tfunction " + Name.Text + "_Changing(canWrite) {\n";
                    script += "\t\t\t\t\n";
                    script += "\t\t\t}\n";

                    // The depth buttons share one delegated handler pattern. preventDefault keeps
                    // a button click from triggering the button's default action. Each button's
                    // name attribute must match the string passed to ChangeDepthButtons, including
                    // 'foward'.
                    script += "\t\t\t$('#control" + Name.Text + "').on('click', 'button[name=\"begin\"]', function(e)\n";
                    script += "\t\t\t{\n";
                    script += "\t\t\t\te.preventDefault();\n";
                    script += "\t\t\t\t" + Name.Text + ".ChangeDepthButtons('begin');\n";
                    script += "\t\t\t});\n";

                    script += "\t\t\t$('#control" + Name.Text + "').on('click', 'button[name=\"back\"]', function(e)\n";
                    script += "\t\t\t{\n";
                    script += "\t\t\t\te.preventDefault();\n";
                    script += "\t\t\t\t" + Name.Text + ".ChangeDepthButtons('back');\n";
                    script += "\t\t\t});\n";

                    script += "\t\t\t$('#control" + Name.Text + "').on('click', 'button[name=\"foward\"]', function(e)\n";
                    script += "\t\t\t{\n";
                    script += "\t\t\t\te.preventDefault();\n";
                    script += "\t\t\t\t" + Name.Text + ".ChangeDepthButtons('foward');\n";
                    script += "\t\t\t});\n";

                    script += "\t\t\t$('#control" + Name.Text + "').on('click', 'button[name=\"end\"]', function(e)\n";
                    script += "\t\t\t{\n";
                    script += "\t\t\t\te.preventDefault();\n";
                    script += "\t\t\t\t" + Name.Text + ".ChangeDepthButtons('end');\n";
                    script += "\t\t\t});\n";

                    // The index input changes depth both on change and on Enter, so typing a value
                    // and pressing Enter takes effect without leaving the field.
                    script += "\t\t\t$('#control" + Name.Text + "').on('change', 'input[name=\"index\"]', function(e)\n";
                    script += "\t\t\t{\n";
                    script += "\t\t\t\t" + Name.Text + ".ChangeDepth(this.value);\n";
                    script += "\t\t\t});\n";

                    script += "\t\t\t$('#control" + Name.Text + "').on('keypress', 'input[name=\"index\"]', function(e)\n";
                    script += "\t\t\t{\n";
                    script += "\t\t\t\tif (e.keyCode == 13) {\n";
                    script += "\t\t\t\t\t" + Name.Text + ".ChangeDepth(this.value);\n";
                    script += "\t\t\t\t\treturn false;\n";
                    script += "\t\t\t\t}\n";
                    script += "\t\t\t});\n";

                    return script;
                }
            }

            /// <summary>
            /// Retorna o HTML referente a atualização das tags dinâmicas do objeto na WEB. Este método deverá conter
            /// apenas linhas de script que realizará a atualização das tags do objeto e suas animações.
            /// Este método tem um objetivo específico de equalização de DataSource que difere para os diferentes 
            /// tipos de DataSource, como "Booleano", "Enumerado': Tags Normais, Direcionadas ou de tópico:
            /// Ex.: '@PLC/TAG@', '#TAG#' e '#1/PLC/TAG@'.
            /// </summary>
            public override string HTMLReloadCode
            {
                get
                {
                    var script = base.HTMLReloadCode;

                    // On reload, an indexed source is resolved again from the screen tag, using
                    // the same trimming as the load script. A dynamic vector only asks the grid to
                    // reload itself. Any other source adds nothing beyond the base script.
                    if (hasIndexedPath)
                    {
                        string screenTagSemPrefixo = DataSource.Tag.TrimStart('#');//##PLC/TAG@ => PLC/TAG@'
                        string script_scrTag = "GetTagFromScreenTag('" + screenTagSemPrefixo + "#')";
                        string source = script_scrTag;
                        script += "\t\t\t\t" + Name.Text + ".ChangeDataSource(" + source + ");\n";
                    }
                    else if (isDynamicVector)
                    {
                        script += "\t\t\t\t" + Name.Text + ".ReloadDynamic();\n";
                    }

                    return script;
                }
            }

            /// <summary>
            /// Este método faz a validação do estado das propriedades do objeto no momento da compilação do projeto.
            /// Ele garante que propriedades vazias ou em um estado inválido não estão sendo utilizadas, buscando 
            /// reportar os erros o mais cedo possível para o designer.
            /// </summary>
            /// <param name="errors">Lista com os erros encontrados</param>
            /// <param name="fileName">Caminho para o arquivo em que todos os objetos estão presentes até este momento</param>
            /// <param name="filePath">Caminho para o arquivo de tela</param>
            /// <returns></returns>
            public override bool Validate(ref List<MessageData> errors, string fileName = "", string filePath = "")
            {
                // The operands are joined with a non-short-circuit '&', so every validator runs
                // and adds its errors to the list even after an earlier one has failed. Switching
                // to '&&' would stop at the first failure and report only part of the problems.
                return
                    base.Validate(ref errors, fileName, filePath) &
                    dataSource.Validate(dataSource.Expression, ref errors, "DataSource", Name.Text, fileName, "") &
                    columnIndex.Validate(columnIndex.Expression, ref errors, "ColumnIndex", Name.Text, fileName, "") &
                    rowIndex.Validate(rowIndex.Expression, ref errors, "RowIndex", Name.Text, fileName, "") &
                    depthIndex.Validate(depthIndex.Expression, ref errors, "DepthIndex", Name.Text, fileName, "") &
                    selectedValue.Validate(selectedValue.Expression, ref errors, "SelectedValue", Name.Text, fileName, "") &
                    columnHeaderBackground.Validate("", ref errors, "ColumnHeaderBackground", Name.Text, fileName, "") &
                    columnHeaderFgd.Validate("", ref errors, "ColumnHeaderForeground", Name.Text, fileName, "") &
                    rowHeaderBackground.Validate("", ref errors, "RowHeaderBackground", Name.Text, fileName, "") &
                    rowHeaderForeground.Validate("", ref errors, "RowHeaderForeground", Name.Text, fileName, "") &
                    background.Validate("", ref errors, "Background", Name.Text, fileName, "") &
                    foreground.Validate("", ref errors, "Foreground", Name.Text, fileName, "") &
                    lineColor.Validate("", ref errors, "LineColor", Name.Text, fileName, "") &
                    alternatedLineColor.Validate("", ref errors, "AltLineColor", Name.Text, fileName, "") &
                    selectedLine.Validate("", ref errors, "SelectedLineColor", Name.Text, fileName, "");
            }

            /// <summary>
            /// Indica se para este objeto a configuração de assinatura de operações está habilitada
            /// </summary>
            /// <returns></returns>
            public bool HasEsign()
            {
                // When there is no e-signature configuration, the object reports that it has no
                // signature.
                return esignConfig?.HasEsign ?? false;
            }

            /// <summary>
            /// Obtem a concatenação das informações que serão contidas na mensagem gerada pela
            /// assinatura de operação realizada sobre este objeto
            /// </summary>
            /// <returns>Retorna uma string com as informações que serão contidas na mensagem gerada</returns>
            public override string GetAuditMessage()
            {
                // When there is no e-signature configuration, the audit message is an empty string
                // rather than null.
                return esignConfig != null ? esignConfig.GetMessage() : "";
            }

        #endregion overrides
    }
}
