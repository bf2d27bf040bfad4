/*
 * Checks a GExpr's expression text at design time and adds any problem to the caller's error list.
 * Validate stops early in runtime mode or when the text is too long. It then passes the text to
 * the external acceptExpressionHandler, with any "@@" markers removed first, and checks whether
 * numeric or string constants are allowed. If the text holds '@' or '#', it walks tag and
 * screen-tag enumerators over it to set Error. The local functions share the method's locals
 * (text, expr, enumeratorBase and the errorMessage snapshot str), and the tag helpers are only
 * called after enumeratorBase is assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using ConfigSuite.Internationalization;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics
{
    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable,
        IGraphicProperty, ICommonProperty, IDataErrorInfo, IDisposable, IEventHandler
    {
        /// <summary>
        /// Returns true when the text is accepted. On some rejections it appends a MessageData
        /// built from Error, objectName and propertyName to errors. The length rejection adds
        /// nothing.
        /// </summary>
        public virtual bool Validate(string text, ref List<MessageData> errors, string propertyName = "",
            string objectName = "", string fileName = "", string filePath = "")
        {
            Dictionary<string, string> dic = null;
            TagEnumerator enumeratorBase = null;
            ScreenTagEnumerator screenTagEnumerator = null;
            GraphicEditorReference referenceEditor;
            GDocument aux = null;
            string expr = null;
            var screenTagValue = "";
            string str;

            // At runtime every text is accepted, and AcceptValue and errorMessage are left
            // untouched.
            if (Program.IsRuntime)
            {
                return true;
            }

            // Keeps the message from before the handler runs, so RefreshAcceptValue can tell
            // whether the handler changed it.
            str = errorMessage;

            // A MaxLength of 0 means there is no limit. For example, with MaxLength 10 a
            // 12-character text is rejected here with a formatted message, and nothing is added to
            // errors.
            if (text != null && MaxLength != 0 && text.Length > MaxLength)
            {
                AcceptValue = false;
                errorMessage = string.Format(StringTable.ExpressionSizeInvalid, MaxLength);
                return AcceptValue;
            }

            // The text differs from the stored _expr, so the handler is called with true as its
            // last argument.
            if (_expr != text)
            {
                if (acceptExpressionHandler != null && CanValidate)
                {
                    if (text != null && text.Contains("@@"))
                    {
                        // The match positions refer to the original text. They are used to put the
                        // markers back after the handler has seen the stripped text.
                        var matches = new Regex(@"@@").Matches(text);
                        try
                        {
                            if (matches.Count > 0)
                                text = text.Replace("@@", "");
                            acceptExpressionHandler.Invoke(this, this.propertyName, text, ref errorMessage, true);
                            // Inserting in ascending index order rebuilds the original. For
                            // example, "a@@b@@" has matches at 1 and 4 and strips to "ab";
                            // inserting at 1 gives "a@@b", then inserting at 4 gives "a@@b@@".
                            foreach (Match match in matches)
                                text = text.Insert(match.Index, "@@");
                            RefreshAcceptValue();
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
                        try
                        {
                            acceptExpressionHandler.Invoke(this, this.propertyName, text, ref errorMessage, true);
                            RefreshAcceptValue();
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
                // In this branch the "@@" markers are not put back, so the checks below see the
                // stripped text. Handler exceptions here are not caught.
                if (text.Contains("@@"))
                {
                    if (new Regex(@"@@").Matches(text).Count > 0)
                        text = text.Replace("@@", "");
                    acceptExpressionHandler.Invoke(this, this.propertyName, text, ref errorMessage, false);
                    RefreshAcceptValue();
                }
                else
                {
                    try
                    {
                        acceptExpressionHandler.Invoke(this, this.propertyName, text, ref errorMessage, _isLoading);
                        RefreshAcceptValue();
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
            else if (!string.IsNullOrEmpty(errorMessage))
            {
                Error = "";
            }

            // A text matching the numeric syntax is decided here. It is accepted only if the
            // handler left no message; otherwise the handler's message is reported.
            if (AcceptNumericConstants && Kernel.Helpers.RegularExpressions.NumericSintax.IsMatch(text))
            {
                if (string.IsNullOrEmpty(errorMessage))
                {
                    AcceptValue = true;
                    return AcceptValue;
                }

                errors.Add(new MessageData(
                    string.Format(StringTable.GeneralValidation_Error, Error, objectName, propertyName),
                    fileName));
                AcceptValue = false;
                return AcceptValue;
            }

            // For a GItemExpr that rejects string constants, a plain string literal with no tag
            // markers fails unless checkParameters accepts it. The generic syntax message is used
            // only when the handler gave none.
            if (!AcceptStringConstants && !string.IsNullOrEmpty(text) && !text.Contains('@') && !text.Contains('#') &&
                Kernel.Helpers.RegularExpressions.StringConstantSintax.IsMatch(text) && this is GItemExpr &&
                !checkParameters(text))
            {
                if (string.IsNullOrEmpty(errorMessage))
                    Error = StringTable.ExpressionSyntaxError;
                errors.Add(new MessageData(
                    string.Format(StringTable.GeneralValidation_Error, Error, objectName, propertyName),
                    fileName));
                AcceptValue = false;
                return AcceptValue;
            }

            // This compares the propertyName parameter, not the field, and the stored _expr rather
            // than text. An empty stored title is accepted.
            if (propertyName == "Window Title" && string.IsNullOrEmpty(_expr))
            {
                errorMessage = "";
                AcceptValue = true;
                return AcceptValue;
            }

            // The screen-tag dictionary comes from the container's parent document and is given to
            // the tag enumerators.
            if (_container is AbstractGObject graphicObject && graphicObject.ParentDocument != null)
                dic = ((AbstractGObject) Container).ParentDocument.ScreenTags.Dic;
            else if (_container is AbstractItemGraphicObject itemObject && itemObject.ParentDocument != null)
                dic = ((AbstractItemGraphicObject) Container).ParentDocument.ScreenTags.Dic;

            if (text.Contains('@') || text.Contains('#'))
            {
                // Both enumerator kinds get AllowTagInIndex, so a tag used as a vector index does
                // not count as an error.
                if (AddressesITag)
                    enumeratorBase = new VectorTagEnumerator(text.Trim(), dic);
                else
                    enumeratorBase = new VectorGeneralTagEnumerator(text.Trim(), dic);

                if (enumeratorBase is VectorTagEnumerator enumeratorVector)
                    enumeratorVector.AllowTagInIndex = true;
                else
                    ((VectorGeneralTagEnumerator) enumeratorBase).AllowTagInIndex = true;

                // aux is the document used to resolve screen tags. It is taken from whichever
                // container kind is present.
                var knownContainer = true;
                if (_container is AbstractGObject)
                    aux = ((AbstractGObject) _container).ParentDocument;
                else if (_container is AbstractItemGraphicObject)
                    aux = ((AbstractItemGraphicObject) _container).ParentDocument;
                else if (_container is GViewElement)
                    aux = ((GViewElement) _container).ParentDocument;
                else if (_container is GViewSelectedItems)
                    aux = ((GViewSelectedItems) _container).GetObjectsParentDocument();
                else
                    knownContainer = false;

                if (knownContainer)
                {
                    // Gets the screen-tag name by dropping a leading '#' and cutting at the first
                    // '.'. For example, "#Motor.Speed" becomes "Motor", whose value in aux feeds
                    // the ScreenTagEnumerator.
                    var property = text;
                    if (property.StartsWith("#"))
                        property = property.Remove(0, 1);
                    if (property.Contains('.'))
                        property = property.Substring(0, property.IndexOf('.'));
                    if (aux != null && aux.ScreenTags.Dic.ContainsKey(property))
                        screenTagValue = aux.ScreenTags.Dic[property];
                }
                else
                {
                    // For an unknown container, the .gra path is built under the project's
                    // Graphics folder, so fileName "Area/Main" gives ProjectPath +
                    // "Graphics\Area\Main.gra". If there is no container, the item named
                    // objectName becomes _container, and it stays set after this call.
                    var s = Paths.ProjectPath + @"Graphics\" + fileName.Replace("/", @"\") + @".gra";
                    if (_container == null && !string.IsNullOrEmpty(objectName) &&
                        !string.IsNullOrEmpty(fileName) && File.Exists(s))
                    {
                        aux = new GDocument(false).Open(s) as GDocument;
                        if (aux != null)
                        {
                            foreach (var item in aux.Items)
                            {
                                if (item.Name.Text == objectName)
                                {
                                    _container = item;
                                    break;
                                }
                            }
                        }
                    }
                }

                // expr is text with trailing semicolons removed and then cut before the first '.'.
                // For example, "@Tag.Value;;" becomes "@Tag".
                expr = text;
                while (expr.EndsWith(";"))
                    expr = expr.Remove(expr.Length - 1, 1);
                if (expr.Contains("."))
                    expr = expr.Remove(expr.IndexOf("."));

                // Only the first tag the enumerator finds is examined.
                if (enumeratorBase.MoveNext())
                {
                    if (expr.Contains("#"))
                    {
                        // If the screen-tag enumerator finds nothing, or there is no document, the
                        // error is cleared. An invalid screen tag names expr in the message.
                        screenTagEnumerator = new ScreenTagEnumerator(expr, screenTagValue, false);
                        if (!screenTagEnumerator.MoveNext() || aux == null)
                            Error = "";
                        else if (!screenTagEnumerator.Current.IsValid(aux.ScreenTags.Dic))
                            Error = expr + StringTable.tpErrorTagScrenTag;
                        else if (AcceptNumericConstants &&
                                 !Kernel.Helpers.RegularExpressions.NumericSintax.IsMatch(expr) &&
                                 !screenTagEnumerator.Current.IsValid(aux.ScreenTags.Dic))
                            Error = StringTable.ExpressionSyntaxError;
                    }
                    else if (CanAddressVectors &&
                             enumeratorBase.Current.ErrorCode.Key != EnumTagStringErrors.InvalidIndex &&
                             enumeratorBase.Current.ErrorCode.Key != EnumTagStringErrors.NoError &&
                             enumeratorBase.Current.ErrorCode.Key != EnumTagStringErrors.Exception)
                    {
                        var k = enumeratorBase.Current.ErrorCode;
                        switch (k.Key)
                        {
                            case EnumTagStringErrors.InvalidTag:
                                Error = Error + " / " + k.Value + StringTable.tpErrorPath;
                                break;
                            case EnumTagStringErrors.InvalidMember:
                                Error = Error + " / " + k.Value + StringTable.tpErrorMember;
                                break;
                            case EnumTagStringErrors.InvalidProperty:
                                Error = Error + " / " + k.Value + StringTable.tpErrorProperty;
                                break;
                        }
                    }
                    else if (AcceptNumericConstants && !AcceptStringConstants &&
                             !Kernel.Helpers.RegularExpressions.NumericSintax.IsMatch(expr))
                    {
                        var current = enumeratorBase.Current;
                        if (current != null && (current.ErrorCode.Key == EnumTagStringErrors.NoError ||
                                                !(this is GItemExpr) || checkParameters(text)))
                            CheckTag();
                        else if (text.Contains("@@"))
                            Error = StringTable.ExpressionSyntaxError;
                        else if (string.IsNullOrEmpty(errorMessage))
                            CheckConstant();
                    }
                    else
                    {
                        CheckTag();
                    }
                }
                else if (expr.Contains("#"))
                {
                    screenTagEnumerator = new ScreenTagEnumerator(expr, screenTagValue, false);
                    if (screenTagEnumerator.MoveNext() && aux != null)
                    {
                        if (!screenTagEnumerator.Current.IsValid(aux.ScreenTags.Dic))
                        {
                            Error = expr + StringTable.tpErrorTagScrenTag;
                        }
                        else if (AcceptNumericConstants &&
                                 !Kernel.Helpers.RegularExpressions.NumericSintax.IsMatch(expr) &&
                                 !screenTagEnumerator.Current.IsValid(aux.ScreenTags.Dic))
                        {
                            Error = StringTable.ExpressionSyntaxError;
                        }
                        else
                        {
                            var k = screenTagEnumerator.Current.ErrorCode;
                            var tp = @"{0} - {1}";
                            Error = k.Key != EnumTagStringErrors.NoError ? string.Format(tp, k.Value, k.Key) : "";
                        }
                    }
                }
                else if (AcceptNumericConstants)
                {
                    CheckConstant();
                }
                else
                {
                    SetTagError();
                }

                // The enumerators are disposed only here, so every branch above must finish
                // without returning early.
                enumeratorBase.Dispose();
                screenTagEnumerator?.Dispose();
            }

            // dic is emptied once the enumerators have finished with it.
            if (dic != null)
                dic.Clear();

            // Success needs an empty Error plus one of these: a boolean literal in any case, the
            // word "val", or a pass from ValidateExpression.
            if (string.IsNullOrEmpty(Error) &&
                (bool.TryParse(text.ToLower(), out _) || text == "val" || ValidateExpression(text)))
                return true;

            // The editor reference lets the reported message point at objectName.
            referenceEditor = new GraphicEditorReference(objectName, 1, null);
            errors.Add(new MessageData(
                string.Format(StringTable.GeneralValidation_Error, Error, objectName, propertyName),
                fileName, referenceEditor));
            return false;

            // Null and "" count as equal. AcceptValue and the "Error" change notification update
            // only when the message actually changed.
            void RefreshAcceptValue()
            {
                if ((str ?? "") != (errorMessage ?? ""))
                {
                    AcceptValue = string.IsNullOrEmpty(errorMessage);
                    SetChanged("Error");
                }
            }

            // Only an InvalidIndex code produces a message. Every other code clears Error.
            void SetIndexError()
            {
                var current = enumeratorBase.Current;
                if (current != null && current.ErrorCode.Key == EnumTagStringErrors.InvalidIndex)
                    Error = current.ErrorCode.Value + StringTable.tpErrorIndex;
                else
                    Error = "";
            }

            // An Exception code gets the exception message. Every other code falls through to the
            // index check.
            void SetTagError()
            {
                var current = enumeratorBase.Current;
                if (current != null && current.ErrorCode.Key == EnumTagStringErrors.Exception)
                    Error = string.Format(StringTable.TagException_Exception, current.ErrorCode.Value);
                else
                    SetIndexError();
            }

            // Any code other than Exception, or no current tag, is treated like SetIndexError.
            void CheckTag()
            {
                var current = enumeratorBase.Current;
                if (current == null || current.ErrorCode.Key != EnumTagStringErrors.Exception)
                {
                    SetIndexError();
                    return;
                }

                // An exception at an '@' that directly follows a word character is tolerated. For
                // example, in "a@b" the position is 1, text[1] is '@' and 'a' matches \w, so Error
                // is cleared.
                if (current.Position > 0 && text[current.Position].Equals('@') &&
                    new Regex(@"^\w+$").IsMatch(text[current.Position - 1].ToString()))
                    Error = "";
                else
                    Error = string.Format(StringTable.TagException_Exception, current.ErrorCode.Value);
            }

            // When string constants are allowed, only tag errors matter. An empty expr leaves
            // Error as it was.
            void CheckConstant()
            {
                if (AcceptStringConstants)
                {
                    SetTagError();
                    return;
                }

                if (string.IsNullOrEmpty(expr))
                    return;

                var current = enumeratorBase.Current;
                // Numeric text, or a tag that parsed with no error and passes the item parameter
                // rule, goes through the tag-error mapping. Otherwise the syntax error is set when
                // the text has "@@" or the handler gave no message.
                if (Kernel.Helpers.RegularExpressions.NumericSintax.IsMatch(expr) ||
                    current != null && current.ErrorCode.Key == EnumTagStringErrors.NoError &&
                    (!(this is GItemExpr) || checkParameters(text) || string.IsNullOrEmpty(text)))
                    SetTagError();
                else if (text.Contains("@@") || string.IsNullOrEmpty(errorMessage))
                    Error = StringTable.ExpressionSyntaxError;
            }
        }
    }
}
