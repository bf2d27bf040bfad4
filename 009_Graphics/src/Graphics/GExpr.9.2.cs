/*
 * Validates an expression string typed for a graphic property and reports any problem into a
 * shared list of messages. It first gives a registered handler a chance to set the error text,
 * then checks whether the text is a numeric or string constant. Next it resolves any '@' tag or
 * '#' screen tag against the owning document's screen tags. It accepts the text only when no error
 * text remains and it is a boolean, "val", or passes ValidateExpression. The Error/errorMessage
 * state and AcceptValue persist on the instance between calls, so each call starts from whatever
 * the previous one left.
 */
namespace Graphics
{
    using Graphics.Objects;
    using Graphics.Objects.ItemObjects;
    using Graphics.Objects.Properties;
    using ConfigSuite.Internationalization;
    using Kernel;
    using Kernel.Helpers;
    using Kernel.Tag;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using Kernel.Messages;

    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDataErrorInfo, IDisposable, IEventHandler
    {
        /// <summary>
        /// Chama a função validar para checar se a expressão foi escrita corretamente.
        /// </summary>
        /// <param name="text"> String usada pelo usuário para a validação do sintax da expressão.</param>
        /// <param name="errors"> Lista de erros da expressão.</param>
        /// <param name="propertyName"> Nome da propriedade a ser validada.</param>
        /// <param name="objectName"> Nome do Objeto o qual a expressão faz parte.</param>
        /// <param name="fileName"> Nome do arquivo <background>.Gra</param>
        /// <param name="filePath"> Caminho do arquivo <background>.Gra</param>
        /// <returns> TRUE caso a expressão esteja corretamente escrita FALSE caso contrário.</returns>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "", string objectName = "", string fileName = "", string filePath = "")
        {
            // At runtime every expression is accepted without checks, so none of the state below
            // (errorMessage, AcceptValue, _container) changes.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                return true;
            }

            // Kept so UpdateAcceptValue can tell whether the handler actually changed the error
            // text, and raise a change notification only then.
            string previousError = errorMessage;

            // A MaxLength of 0 turns the length limit off; a null text skips this check.
            if (text != null && MaxLength != 0 && text.Length > MaxLength)
            {
                AcceptValue = false;
                errorMessage = string.Format(StringTable.ExpressionSizeInvalid, MaxLength);
                return AcceptValue;
            }

            // Text that differs from the stored expression is a new edit, so the handler is always
            // called with its last argument set to true. Text equal to _expr uses _isLoading, or
            // false when "@@" is present.
            if (_expr != text)
            {
                if (acceptExpressionHandler != null && CanValidate)
                {
                    // The handler is given the text with every "@@" removed, and the markers are
                    // then put back so the checks further down still see them.
                    if (text != null && text.Contains("@@"))
                    {
                        MatchCollection matches = new Regex("@@").Matches(text);
                        try
                        {
                            if (matches.Count > 0)
                            {
                                // Example: "a@@b@@c" gives matches at 1 and 4 and is passed to the
                                // handler as "abc".
                                text = text.Replace("@@", "");
                            }
                            acceptExpressionHandler(this, cachedExpression, text, ref errorMessage, true);
                            // The matches are reinserted in ascending order, so each original
                            // index is valid again. For "abc", inserting at 1 gives "a@@bc", and
                            // inserting at 4 gives "a@@b@@c".
                            foreach (Match match in matches)
                            {
                                text = text.Insert(match.Index, "@@");
                            }
                            UpdateAcceptValue(previousError);
                        }
                        catch (ThreadAbortException)
                        {
                            // Thread aborts are rethrown, while any other handler failure is
                            // ignored, leaving errorMessage and AcceptValue as they were.
                            throw;
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        try
                        {
                            acceptExpressionHandler(this, cachedExpression, text, ref errorMessage, true);
                            UpdateAcceptValue(previousError);
                        }
                        catch (ThreadAbortException)
                        {
                            throw;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            else if (acceptExpressionHandler != null && CanValidate)
            {
                // For unchanged text, the handler is called with _isLoading as its last argument.
                if (!text.Contains("@@"))
                {
                    try
                    {
                        acceptExpressionHandler(this, cachedExpression, text, ref errorMessage, _isLoading);
                        UpdateAcceptValue(previousError);
                    }
                    catch (ThreadAbortException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // Here "@@" is removed and not put back, so every later check in this call
                    // works on the stripped text. Exceptions from this handler call are not
                    // caught.
                    if (new Regex("@@").Matches(text).Count > 0)
                    {
                        text = text.Replace("@@", "");
                    }
                    acceptExpressionHandler(this, cachedExpression, text, ref errorMessage, false);
                    UpdateAcceptValue(previousError);
                }
            }
            else if (!string.IsNullOrEmpty(errorMessage))
            {
                // With no handler, or when validation is turned off, any earlier error is cleared
                // before the checks below run.
                Error = "";
            }

            // A text that is a numeric constant ends validation here. It fails only if the handler
            // left an error message, in which case that message is added to the errors list.
            if (AcceptNumericConstants && Kernel.Helpers.RegularExpressions.NumericSintax.IsMatch(text))
            {
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, Error, objectName, propertyName), fileName));
                    AcceptValue = false;
                    return AcceptValue;
                }
                AcceptValue = true;
                return AcceptValue;
            }

            // When string constants are not allowed, a GItemExpr text that has no tag marker and
            // looks like a string constant is rejected. The exception is when checkParameters
            // accepts it. An error message already set by the handler is kept in place of the
            // generic syntax error.
            if (!AcceptStringConstants && !string.IsNullOrEmpty(text) && !text.Contains('@') && !text.Contains('#')
                && Kernel.Helpers.RegularExpressions.StringConstantSintax.IsMatch(text)
                && this is GItemExpr && !checkParameters(text))
            {
                if (string.IsNullOrEmpty(errorMessage))
                {
                    Error = StringTable.ExpressionSyntaxError;
                }
                errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, Error, objectName, propertyName), fileName));
                AcceptValue = false;
                return AcceptValue;
            }

            // An empty stored expression for the "Window Title" property is always valid and
            // clears any earlier error.
            if (propertyName == "Window Title" && string.IsNullOrEmpty(_expr))
            {
                errorMessage = "";
                AcceptValue = true;
                return AcceptValue;
            }

            // Screen tags are read only from AbstractGObject or AbstractItemGraphicObject
            // containers that have a parent document. Otherwise screenTags stays null and is
            // passed as null to the enumerators.
            Dictionary<string, string> screenTags = null;
            if (_container is AbstractGObject && ((AbstractGObject)_container).ParentDocument != null)
            {
                screenTags = ((AbstractGObject)Container).ParentDocument.ScreenTags.Dic;
            }
            else if (_container is AbstractItemGraphicObject && ((AbstractItemGraphicObject)_container).ParentDocument != null)
            {
                screenTags = ((AbstractItemGraphicObject)Container).ParentDocument.ScreenTags.Dic;
            }

            // Only texts holding a tag marker ('@') or a screen-tag marker ('#') go through tag
            // resolution; other texts go straight to the final check.
            if (text.Contains('@') || text.Contains('#'))
            {
                TagEnumerator enumerator;
                ScreenTagEnumerator screenEnumerator = null;

                // AddressesITag picks which enumerator parses the text; the text is trimmed first.
                if (AddressesITag)
                {
                    enumerator = new VectorTagEnumerator(text.Trim(), screenTags);
                }
                else
                {
                    enumerator = new VectorGeneralTagEnumerator(text.Trim(), screenTags);
                }

                // Both enumerator types allow a tag inside a vector index.
                if (enumerator is VectorTagEnumerator)
                {
                    ((VectorTagEnumerator)enumerator).AllowTagInIndex = true;
                }
                else
                {
                    ((VectorGeneralTagEnumerator)enumerator).AllowTagInIndex = true;
                }

                // Stays empty unless the screen tag named at the start of the text is found in the
                // resolved document.
                string screenTagValue = "";
                GDocument document = null;

                // The document comes from whichever of these four container types the expression
                // belongs to. GViewSelectedItems asks its selection for the parent document.
                if (_container is AbstractGObject || _container is AbstractItemGraphicObject || _container is GViewElement || _container is GViewSelectedItems)
                {
                    if (_container is AbstractGObject)
                    {
                        document = ((AbstractGObject)_container).ParentDocument;
                    }
                    else if (_container is AbstractItemGraphicObject)
                    {
                        document = ((AbstractItemGraphicObject)_container).ParentDocument;
                    }
                    else if (_container is GViewElement)
                    {
                        document = ((GViewElement)_container).ParentDocument;
                    }
                    else if (_container is GViewSelectedItems)
                    {
                        document = ((GViewSelectedItems)_container).GetObjectsParentDocument();
                    }

                    // The screen tag name is the text without a leading '#' and without anything
                    // from the first '.', so "#Pos.X" looks up "Pos".
                    string tagName = text;
                    if (tagName.StartsWith("#"))
                    {
                        tagName = tagName.Remove(0, 1);
                    }
                    if (tagName.Contains('.'))
                    {
                        tagName = tagName.Substring(0, tagName.IndexOf('.'));
                    }
                    if (document != null && document.ScreenTags.Dic.ContainsKey(tagName))
                    {
                        screenTagValue = document.ScreenTags.Dic[tagName];
                    }
                }
                else
                {
                    // The path is built as ProjectPath + "Graphics\" + fileName with '/' turned
                    // into '\' + ".gra".
                    string documentPath = string.Concat(Paths.ProjectPath, "Graphics\\", fileName.Replace("/", "\\"), ".gra");
                    // With no container, the document file is opened from disk and searched for
                    // the item whose name matches objectName. Any screenTagValue stays empty on
                    // this path.
                    if (_container == null && !string.IsNullOrEmpty(objectName) && !string.IsNullOrEmpty(fileName) && System.IO.File.Exists(documentPath))
                    {
                        document = new GDocument(false).Open(documentPath) as GDocument;
                        if (document != null)
                        {
                            foreach (IGraphicObject item in document.Items)
                            {
                                if (item.Name.Text == objectName)
                                {
                                    // The matching item is stored as the container and stays set
                                    // after this call, so later calls take the container branch
                                    // above.
                                    _container = item;
                                    break;
                                }
                            }
                        }
                    }
                }

                // tagText drops all trailing ';' characters and everything from the first '.'. For
                // example, "#Tag.Member;;" becomes "#Tag".
                string tagText = text;
                while (tagText.EndsWith(";"))
                {
                    tagText = tagText.Remove(tagText.Length - 1, 1);
                }
                if (tagText.Contains("."))
                {
                    tagText = tagText.Remove(tagText.IndexOf("."));
                }

                // The first tag found decides which kind of error, if any, is reported.
                if (enumerator.MoveNext())
                {
                    if (tagText.Contains("#"))
                    {
                        // A screen tag that can't be enumerated, or that has no document to check
                        // against, is not treated as an error.
                        screenEnumerator = new ScreenTagEnumerator(tagText, screenTagValue, false);
                        if (!screenEnumerator.MoveNext() || document == null)
                        {
                            Error = "";
                        }
                        else if (!screenEnumerator.Current.IsValid(document.ScreenTags.Dic))
                        {
                            // The screen tag is checked against the document's screen-tag table,
                            // and the error names the tag text.
                            Error = string.Concat(tagText, StringTable.tpErrorTagScrenTag);
                        }
                        else if (AcceptNumericConstants && !Kernel.Helpers.RegularExpressions.NumericSintax.IsMatch(tagText) && !screenEnumerator.Current.IsValid(document.ScreenTags.Dic))
                        {
                            Error = StringTable.ExpressionSyntaxError;
                        }
                    }
                    else if (CanAddressVectors
                        && enumerator.Current.ErrorCode.Key != EnumTagStringErrors.IndexError
                        && enumerator.Current.ErrorCode.Key != EnumTagStringErrors.NoError
                        && enumerator.Current.ErrorCode.Key != EnumTagStringErrors.TagError)
                    {
                        // These error kinds are appended to the existing Error after " / ", so an
                        // earlier message is kept in front.
                        KeyValuePair<EnumTagStringErrors, string> errorCode = enumerator.Current.ErrorCode;
                        switch (errorCode.Key)
                        {
                            case EnumTagStringErrors.PathError:
                                Error = string.Concat(Error, " / ", errorCode.Value, StringTable.tpErrorPath);
                                break;

                            case EnumTagStringErrors.MemberError:
                                Error = string.Concat(Error, " / ", errorCode.Value, StringTable.tpErrorMember);
                                break;

                            case EnumTagStringErrors.IndexError:
                                Error = string.Concat(Error, " / ", errorCode.Value, StringTable.tpErrorIndex);
                                break;

                            case EnumTagStringErrors.PropertyError:
                                Error = string.Concat(Error, " / ", errorCode.Value, StringTable.tpErrorProperty);
                                break;
                        }
                    }
                    else
                    {
                        // Any other result, including NoError, TagError and IndexError, or vectors
                        // not being addressable, goes through ValidateTagError.
                        ValidateTagError(enumerator, tagText);
                    }
                }
                else if (tagText.Contains("#"))
                {
                    // When the main enumerator finds nothing, a '#' text is still checked as a
                    // screen tag. Nothing is set when no screen tag is found or no document was
                    // resolved.
                    screenEnumerator = new ScreenTagEnumerator(tagText, screenTagValue, false);
                    if (screenEnumerator.MoveNext() && document != null)
                    {
                        if (!screenEnumerator.Current.IsValid(document.ScreenTags.Dic))
                        {
                            Error = string.Concat(tagText, StringTable.tpErrorTagScrenTag);
                        }
                        else if (AcceptNumericConstants && !Kernel.Helpers.RegularExpressions.NumericSintax.IsMatch(tagText) && !screenEnumerator.Current.IsValid(document.ScreenTags.Dic))
                        {
                            Error = StringTable.ExpressionSyntaxError;
                        }
                        else
                        {
                            KeyValuePair<EnumTagStringErrors, string> errorCode = screenEnumerator.Current.ErrorCode;
                            if (errorCode.Key == EnumTagStringErrors.NoError)
                            {
                                Error = "";
                            }
                            else
                            {
                                // An error reported by the screen tag enumerator is shown as its
                                // value followed by its error kind.
                                Error = string.Format("{0} - {1}", errorCode.Value, errorCode.Key);
                            }
                        }
                    }
                }
                else
                {
                    bool checkSyntax = false;
                    // With no tag found, a text that must be numeric but isn't gets a syntax
                    // check. When the current entry reports NoError, the check runs only for a
                    // GItemExpr whose parameters fail checkParameters.
                    if (AcceptNumericConstants && !AcceptStringConstants && !string.IsNullOrEmpty(tagText) && !Kernel.Helpers.RegularExpressions.NumericSintax.IsMatch(tagText))
                    {
                        checkSyntax = true;
                        if (enumerator.Current != null && enumerator.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                        {
                            checkSyntax = this is GItemExpr && !checkParameters(text) && !string.IsNullOrEmpty(text);
                        }
                    }

                    if (checkSyntax)
                    {
                        CheckExpressionSyntax();
                    }
                    else if (enumerator.Current != null && enumerator.Current.ErrorCode.Key == EnumTagStringErrors.TagError)
                    {
                        Error = string.Format(StringTable.TagException_Exception, enumerator.Current.ErrorCode.Value);
                    }
                    else
                    {
                        SetIndexError(enumerator);
                    }
                }

                // Both enumerators are disposed here, but only on this path; an exception thrown
                // earlier skips the disposal.
                enumerator.Dispose();
                if (screenEnumerator != null)
                {
                    screenEnumerator.Dispose();
                }
            }

            // ScreenTags.Dic builds a new dictionary on each read, so clearing it here leaves the
            // document's screen tags as they are.
            if (screenTags != null)
            {
                screenTags.Clear();
                screenTags = null;
            }

            if (string.IsNullOrEmpty(Error))
            {
                // ToLower lets "True" and "FALSE" pass as booleans; "val" is accepted as it
                // stands.
                if (bool.TryParse(text.ToLower(), out _) || text == "val" || ValidateExpression(text))
                {
                    return true;
                }
            }

            // Reached when an error is set, or when an error-free text fails all three final
            // checks. In that case the message is added with an empty error text.
            GraphicEditorReference reference = new GraphicEditorReference(objectName, 1, null);
            errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, Error, objectName, propertyName), fileName, reference));
            return false;

            void UpdateAcceptValue(string previous)
            {
                // Null and empty error messages count as equal, so a change from null to ""
                // neither updates AcceptValue nor raises the Error notification.
                if ((previous ?? "") != (errorMessage ?? ""))
                {
                    AcceptValue = string.IsNullOrEmpty(errorMessage);
                    SetChanged("Error");
                }
            }

            void CheckExpressionSyntax()
            {
                // A message already set by the handler is kept unless the text still holds "@@".
                // In that case it is always replaced by the generic syntax error.
                if (text.Contains("@@") || string.IsNullOrEmpty(errorMessage))
                {
                    Error = StringTable.ExpressionSyntaxError;
                }
            }

            void SetIndexError(TagEnumerator tags)
            {
                // Only an IndexError on the current tag produces an error; anything else,
                // including no current tag, clears Error.
                if (tags.Current != null && tags.Current.ErrorCode.Key == EnumTagStringErrors.IndexError)
                {
                    Error = string.Concat(tags.Current.ErrorCode.Value, StringTable.tpErrorIndex);
                }
                else
                {
                    Error = "";
                }
            }

            void ValidateTagError(TagEnumerator tags, string tagText)
            {
                // For expressions that must be numeric but don't look numeric, there are three
                // cases. A missing tag entry leads to a syntax check. A NoError entry is accepted.
                // Otherwise the syntax check runs only for a GItemExpr that fails checkParameters,
                // and all remaining cases fall through to the checks below.
                if (AcceptNumericConstants && !AcceptStringConstants && !Kernel.Helpers.RegularExpressions.NumericSintax.IsMatch(tagText))
                {
                    bool checkSyntax = tags.Current == null;
                    if (!checkSyntax)
                    {
                        if (tags.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                        {
                            Error = "";
                            return;
                        }
                        checkSyntax = this is GItemExpr && !checkParameters(text);
                    }
                    if (checkSyntax)
                    {
                        CheckExpressionSyntax();
                        return;
                    }
                }

                if (tags.Current != null && tags.Current.ErrorCode.Key == EnumTagStringErrors.TagError)
                {
                    // An allowed "@@" clears the error and skips the position check below.
                    if (text.Contains("@@") && acceptDoubleTagIdentifier)
                    {
                        Error = "";
                        return;
                    }

                    // A '@' directly after a word character is not taken as a tag error. For
                    // example, in "x@y" with position 1, text[1] is '@' and "x" matches \w, so
                    // Error is cleared. The position > 0 test keeps text[position - 1] in range.
                    int position = tags.Current.Position;
                    if (position > 0 && text[position].Equals('@') && new Regex("^\\w+$").IsMatch(text[position - 1].ToString()))
                    {
                        Error = "";
                    }
                    else
                    {
                        Error = string.Format(StringTable.TagException_Exception, tags.Current.ErrorCode.Value);
                    }
                    return;
                }

                // Tags without a TagError are judged only on whether they report an IndexError.
                SetIndexError(tags);
            }
        }
    }
}
