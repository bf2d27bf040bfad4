/*
 * Keeps a GUserObject's layout baselines and template-driven content in step.
 * ResetLayoutInitialValues copies the current size and location into the initial values of the
 * object and of every child, descending through groupings. RebuildTemplateObjects empties the
 * canvas, computes size and location offsets, then adds an optional transparent background and one
 * child per template item. OnCanvasLoaded pushes the object's tag items to the template document's
 * logic as screen tags, then unsubscribes so this happens only on the first load.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using WPFHelpers.Collections;
using System.Windows;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GUserObject
    {

        #region Methods

        #region ResetLayoutInitialValues

        /// <summary>
        /// Takes the current size and location as the initial values, also for all the children.
        /// </summary>
        private void ResetLayoutInitialValues()
        {
            #region Apply to All the Children.

            #region Method.

            // Recurses into a GGrouping's children before resetting the grouping itself, so nested
            // groups at any depth are covered.
            void ResetChildInitialValues(IGraphicObject graphicObject)
            {
                if (graphicObject is GGrouping grouping) foreach (var child in grouping.Children) ResetChildInitialValues(child);

                #region Last Value.

                // Each value is written only when it differs, which skips the assignment when the
                // baseline already matches.
                if (graphicObject.Size.Width.InitialValue != graphicObject.Size.Width.Value) graphicObject.Size.Width.InitialValue = graphicObject.Size.Width.Value;
                if (graphicObject.Size.Height.InitialValue != graphicObject.Size.Height.Value) graphicObject.Size.Height.InitialValue = graphicObject.Size.Height.Value;

                if (graphicObject.Location.Left.InitialValue != graphicObject.Location.Left.Value) graphicObject.Location.Left.InitialValue = graphicObject.Location.Left.Value;
                if (graphicObject.Location.Top.InitialValue != graphicObject.Location.Top.Value) graphicObject.Location.Top.InitialValue = graphicObject.Location.Top.Value;

                #endregion
            }

            #endregion

            #endregion

            if (Size.Width.InitialValue != Size.Width.Value) Size.Width.InitialValue = Size.Width.Value;
            if (Size.Height.InitialValue != Size.Height.Value) Size.Height.InitialValue = Size.Height.Value;

            if (Location.Top.InitialValue != Location.Top.Value) Location.Top.InitialValue = Location.Top.Value;
            if (Location.Left.InitialValue != Location.Left.Value) Location.Left.InitialValue = Location.Left.Value;
            // Direct children go through the local function, so groupings among them are reset
            // recursively.
            foreach (var child in Children) ResetChildInitialValues(child);
        }

        #endregion

        #endregion

        #region Event Handlers

        #region OnCanvasLoaded

        /// <summary>
        /// Called when <see cref="canvas"/> is loaded.
        /// </summary>
        private void OnCanvasLoaded(object sender, RoutedEventArgs e)
        {
            // With no DocLogic the loop is skipped entirely, but the handler is still detached
            // below.
            if (TemplateDocument.DocLogic != null) foreach (var tagItem in BuildObjectTagItems())
                {
                    var value = tagItem.Value.Trim();

                    // An expression is replaced by its evaluated result; a null result skips this
                    // tag.
                    if (IsExpr(value))
                        value = EvaluateTagExpression(value, TagManager.GetTagsFromString(value));
                    if (value == null) continue;

                    // Values starting with @, # or a double quote pass through unchanged. Other
                    // values become quoted literals, with true or false in any casing normalised
                    // first: "TRUE" becomes "True", then "\"True\"", and abc becomes "\"abc\"".
                    if (!value.StartsWith('@') && !value.StartsWith('#') && !value.StartsWith("\""))
                    {
                        var lowerValue = value.ToLower();
                        if (lowerValue == "true" || lowerValue == "false")
                            value = value[0].ToString().ToUpper() + value.Substring(1).ToLower();
                        value = "\"" + value + "\"";
                    }

                    TemplateDocument.DocLogic.setScreenTag(tagItem.Name, (ScriptTagWrapper)value);
                }

            // Detaching here makes the tag push a one-time step for this canvas.
            canvas.Loaded -= OnCanvasLoaded;
            }

        #endregion

        #endregion

        #region Template

        #region RebuildTemplateObjects

        /// <summary>
        /// Rebuilds the child objects from the template document.
        /// </summary>
        private void RebuildTemplateObjects()
        {
            #region Clear.

            canvas.Children.Clear();
            childItems.Clear();

            #endregion

            #region Offsets.

            // Size offsets stay null unless GetSizeLocationOffsets sets them; location offsets
            // start at 0.
            double? sizeOffsetX = null, sizeOffsetY = null;
            double locationOffsetX = 0, locationOffsetY = 0;
            GetSizeLocationOffsets(ref sizeOffsetX, ref sizeOffsetY, ref locationOffsetX, ref locationOffsetY);

            #endregion

            #region Null.

            // This check runs after the clear, so a missing template leaves the canvas empty.
            if (TemplateDocument == null) return;

            #endregion

            #region Set Properties.

            if (IncludeBackground)
            {
                var background = new GRectangle();
                background.Fill.SelectedBrush = Brushes.Transparent;
                background.Stroke.SelectedBrush = Brushes.Transparent;

                // The background takes the template's window size, so it covers the whole template
                // area behind the other children.
                background.Size._Width = TemplateDocument.WindowSize._Width;
                background.Size._Height = TemplateDocument.WindowSize._Height;

                AddChildObject(background, sizeOffsetX, sizeOffsetY, locationOffsetX, locationOffsetY);
            }

            #endregion

            #region Generate the Children.

            foreach (var templateItem in TemplateDocument.Items)
            {
                // Style handlers are registered on the template's grouping itself, before any
                // clone is taken.
                if (templateItem is GGrouping) RegisterStyleHandlers(templateItem);

                IGraphicObject child;
                // Items are cloned, except GViewElement items at runtime, which are added as the
                // same instance held by the template.
                if (templateItem is not GViewElement || !RuntimeConfiguration.Program.IsRuntime) child = templateItem.Clone() as IGraphicObject;
                else child = templateItem;
                AddChildObject(child, sizeOffsetX, sizeOffsetY, locationOffsetX, locationOffsetY);
            }

            #endregion
        }

        #endregion

        #endregion
    }
}
