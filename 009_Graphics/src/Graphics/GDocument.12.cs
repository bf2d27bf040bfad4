/*
 * Subscribe attaches this graphic document to an engine when activate is true and detaches it when
 * false. Activation prepares the logic compiler, compiling only if its output file is missing. If
 * loading fails, it undoes the base subscription and stops. For user objects it then binds
 * screen-tag change scripts to the document logic and hooks the language-change event;
 * deactivation unsubscribes those units, clears their compiled objects and removes the handlers.
 * If a live view element with the given name exists, window size, location and title handlers are
 * switched and the element is subscribed. Finally title qualities follow the same flag, and a
 * pending on-open title expression is applied once.
 */
#nullable disable
using System;
using System.IO;
using System.Linq;
using System.ComponentModel;
using Kernel.View;
using Kernel.Logic;
using Kernel.Helpers;
using Kernel.Tag.Enums;

using Report;
using Acl.Helper;
using ConfigSuite;
using Kernel.Engine;
using SHMI.Contracts.Repo;
using Graphics.Objects;
using Graphics.Objects.UC;
using Kernel.Common.Enums;
using Graphics.Dialogue;
using Graphics.Utilities;
using Graphics.Objects.UC.Base;
using Graphics.Objects.Chart;
using Graphics.Objects.Shapes;
using Kernel.Common.Interfaces;
using SHMI.Contracts.Enums.Repo;
using Editors.Helpers;
using Editors;
using ConfigSuite.Security;
using Graphics.Properties;
using Graphics.Objects.Security;
using Newtonsoft.Json;
using Graphics.Objects.Properties;
using Kernel.Logic.UnitClasses;
using Kernel.Tag;
using Graphics.Dialogs;
using Graphics.Dialogs.Controls;
using Graphics.Objects.ScriptObjects;
using TagsGroupEditor.ViewModel;
using Kernel.Tag.NValue;
using static Kernel.Common.GInteraction;
using ExecInfoData;
using Kernel.Projects;
using Kernel.Projects.Objects;
using Graphics.Objects.Chart.Factories;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, Kernel.Tag.IEventHandler
    {
        public override void Subscribe(IEngine eng, bool activate)
        {
            // Nothing is touched while the document is being disposed, neither the engine field
            // nor any handler.
            if (isDisposing)
                return;

            // Stored before the base call so the deactivation loop below, which passes this field
            // to each logical unit, uses the incoming engine.
            engine = eng;

            base.Subscribe(eng, activate);

            // Looked up on every call; the field becomes null when no object has that name or the
            // match is not a GViewElement, which skips the window section further down.
            viewElement = graphicObjects.FirstOrDefault(x => x.Name == "hlavicka") as GViewElement;

            if (viewElement != null)
            {
                if (!viewElement.Disposed)
                    LoadContainer();
            }

            if (activate)
            {
                BuildLogicCompiler();

                logicalCompiler.EditorType = "Graphics";
                // Compilation runs only when the script compiler's output file does not exist yet;
                // an existing file is loaded as is.
                if (!File.Exists((logicalCompiler as LogicalCompilerScript).CompilerFile))
                {
                    logicalCompiler.Compile(true);
                }

                // On a failed load the subscription made by the base call above is reversed, and
                // screen tags, language, window and title steps are all skipped.
                if (!logicalCompiler.Load())
                {
                    base.Subscribe(eng, false);
                    return;
                }

                // Each screen tag's change-script unit gets the document logic as its compiled
                // object before the logic's tag-changed and tag-changing callbacks are registered.
                if (IsUserObject && DocLogic != null)
                {
                    using (var iter = screenTags.Items.GetEnumerator())
                    {
                        while (iter.MoveNext())
                        {
                            if (iter.Current.OnChangeScript != null)
                            {
                                if (iter.Current.OnChangeScript.LogicalUnit != null)
                                {
                                    iter.Current.OnChangeScript.LogicalUnit.CompiledObject = DocLogic;
                                }
                            }
                        }
                    }

                    DocLogic.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(CompiledObject_ScreenTagChangedDelegate));
                    DocLogic.RegisterOnScreenTagChanging(new ScreenTagChangingHandler(CompiledObject_ScreenTagChangingDelegate));
                }

                // Language changes are routed through InvokeOnDispatcher only while the document
                // is active.
                LanguageHelper.SetSelectedLanguageEvent += new Kernel.Helpers.LanguageHelper.SetSelectedLanguageHandler(InvokeOnDispatcher);
            }
            else
            {
                if (IsUserObject && DocLogic != null)
                {
                    using (var iter = screenTags.Items.GetEnumerator())
                    {
                        while (iter.MoveNext())
                        {
                            var item = iter.Current;
                            // Items lacking a change script or its logical unit have nothing to
                            // undo and are skipped.
                            if (item.OnChangeScript == null || item.OnChangeScript.LogicalUnit == null)
                                continue;

                            // Only units currently marked subscribed are unsubscribed, using the
                            // id that GetLogicID gives for that unit.
                            if (item.OnChangeScript.LogicalUnit.IsSubscribed)
                            {
                                item.OnChangeScript.LogicalUnit.Subscribe(engine, this, item.GetLogicID(item.OnChangeScript.LogicalUnit), false);
                            }

                            // Clearing the compiled object mirrors the assignment done on
                            // activation.
                            item.OnChangeScript.LogicalUnit.CompiledObject = null;

                            // The tuple's second element is unsubscribed with its first element as
                            // argument, when both the tuple and that element exist.
                            if (item.OnChangeScriptEvent != null && item.OnChangeScriptEvent.Item2 != null)
                            {
                                item.OnChangeScriptEvent.Item2.Subscribe(item.OnChangeScriptEvent.Item1, false, false);
                            }
                        }
                    }

                    DocLogic.UnregisterOnScreenTagChanged(new ScreenTagChangedHandler(CompiledObject_ScreenTagChangedDelegate));
                    DocLogic.UnregisterOnScreenTagChanging(new ScreenTagChangingHandler(CompiledObject_ScreenTagChangingDelegate));

                    RemoveScreenTagsItemsEvents();
                }

                Kernel.Helpers.LanguageHelper.SetSelectedLanguageEvent -= new Kernel.Helpers.LanguageHelper.SetSelectedLanguageHandler(InvokeOnDispatcher);
            }

            // Skipped entirely when no view element was found or it is already disposed.
            if (viewElement != null && !viewElement.Disposed)
            {
                // Notification change is set on size and location in both directions, before their
                // handlers are registered or removed.
                windowSize.SetNotificationChange();
                windowLocation.SetNotificationChange();

                if (activate)
                {
                    windowSize.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubjectPropertyChanged));
                    windowLocation.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubjectPropertyChanged));
                    titleExpr.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubjectPropertyChanged));
                    titleExpr.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(Title_AcceptExpressionValueEvent));
                }
                else
                {
                    windowSize.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubjectPropertyChanged));
                    windowLocation.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubjectPropertyChanged));
                    titleExpr.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubjectPropertyChanged));
                    titleExpr.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(Title_AcceptExpressionValueEvent));
                }

                // The view element follows the same activate flag once its window handlers are in
                // place.
                viewElement.Subscribe(eng, activate);

                if (activate)
                {
                    // Example: an expression of "480" that differs from the default wrapper
                    // value's text parses, so _Height becomes 480; an expression equal to that
                    // default text, or one that is not a number, leaves _Height unchanged.
                    if (WindowSize.DisplayHeightTag.LogicalExpr != null)
                    {
                        if (((ILogicalUnit)WindowSize.DisplayHeightTag.LogicalExpr).HasTagExpression)
                        {
                            var defaultValue = ScriptTagWrapper.Default.Value;
                            var heightExpression = WindowSize.DisplayHeightTag.Expression;
                            if (!defaultValue.ToString().Equals(heightExpression) && double.TryParse(heightExpression, out var height))
                            {
                                WindowSize._Height = height;
                            }
                        }
                    }

                    // Width uses the same rule as height, assigning _Width only for a numeric
                    // expression that differs from the default value's text.
                    if (WindowSize.DisplayWidthTag.LogicalExpr != null)
                    {
                        if (((ILogicalUnit)WindowSize.DisplayWidthTag.LogicalExpr).HasTagExpression)
                        {
                            var defaultValue = ScriptTagWrapper.Default.Value;
                            if (!defaultValue.ToString().Equals(WindowSize.DisplayWidthTag.Expression) && double.TryParse(WindowSize.DisplayWidthTag.Expression, out var width))
                            {
                                WindowSize._Width = width;
                            }
                        }
                    }
                }
            }

            // Reserved words are enabled on every call, whatever the activate flag.
            Title.AcceptReservedWords = true;
            titleExpr.SubscribeQualities(eng, activate);

            // After a deactivation, or when the base subscription did not take, the pending title
            // step is skipped.
            if (!IsSubscribed)
                return;

            // The on-open value is applied once and then cleared, so later subscriptions keep
            // whatever title expression is current.
            if (Title.OnOpenValue != null)
            {
                Title.Expression = Title.OnOpenValue;
                Title.OnOpenValue = null;
            }
        }
    }
}
