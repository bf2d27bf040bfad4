/*
 * Builds and initialises a user object's canvas from its template document. RebuildCanvas clears
 * the canvas, computes size and location offsets, optionally adds a transparent background
 * rectangle, and then adds every template item except view elements. Groupings get a style handler
 * registered recursively before they are added. When the canvas loads, OnLoadedApplyTags pushes
 * the object's tag values into the template document's screen tags. UpdateInitialValues separately
 * records the current size and position of an object, and of all its nested children, as their
 * initial values.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ConfigSuite;
using Kernel.Tag;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    // Benutzerobjekt.
    public partial class GUserObject : AbstractGObjectWithActionRotatable, IEventHandler
    {
        #region Events

        /// <summary>
        /// Behandelt den Canvas-Loaded-Event.
        /// </summary>
        private void OnLoadedApplyTags(object a, RoutedEventArgs b)
        {
            if(TemplateDocument.DocLogic != null)
            {
                foreach (var tag in BuildObjectTagItems())
                {
                    var strVal = tag.Value.Trim();

                    // Expression values are evaluated against the tags found in them, and a null
                    // result skips the tag via the check below.
                    if (IsExpr(strVal))
                    {
                        var tags = TagManager.GetTagsFromString(strVal);

                        strVal = EvaluateTagExpression(strVal, tags);
                    }

                    if (strVal == null)
                    {
                        continue;
                    }

                    // Values that do not already start with '@', '#' or a double quote are wrapped
                    // in double quotes. Boolean text is normalised first, so "TRUE" becomes "True"
                    // and is passed on as "\"True\"".
                    if (!strVal.StartsWith('@') && !strVal.StartsWith('#') && !strVal.StartsWith("\""))
                    {
                        if (strVal.ToLower() == "true" || strVal.ToLower() == "false")
                        {
                            var firstvalchar = strVal[0];

                            strVal = firstvalchar.ToString().ToUpper() + strVal.Substring(1).ToLower();
                        }

                        strVal = "\"" + strVal + "\"";
                    }
                    
                    TemplateDocument.DocLogic.setScreenTag(tag.Name, strVal);
                }
            }

            canvas.Loaded -= OnLoadedApplyTags;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Übernimmt die aktuelle Größe und Position als Initialwerte, bei Gruppierungen auch für alle Kindelemente.
        /// </summary>
        private void UpdateInitialValues(IGraphicObject a)
        {
            // Children of a grouping are updated first, then the grouping's own values further
            // down.
            if (a is GGrouping doc)
            {
                foreach (var obj in doc.Children)
                {
                    UpdateInitialValues(obj);
                }
            }

            #region Set initial Size 

            // Each initial value is assigned only when it differs from the current value.
            if (a.Size.Width.InitialValue != a.Size.Width.Value)
            {
                a.Size.Width.InitialValue = a.Size.Width.Value;
            }

            if (a.Size.Height.InitialValue != a.Size.Height.Value)
            {
                a.Size.Height.InitialValue = a.Size.Height.Value;
            }
            #endregion

            #region Set initial Location

            if (a.Location.Left.InitialValue != a.Location.Left.Value)
            {
                a.Location.Left.InitialValue = a.Location.Left.Value;
            }

            if (a.Location.Top.InitialValue != a.Location.Top.Value)
            {
                a.Location.Top.InitialValue = a.Location.Top.Value;
            }
            #endregion

        }


        /// <summary>
        /// Initialisiert das Benutzerobjekt.
        /// </summary>
        private void RebuildCanvas()
        {
            // Both collections are cleared before rebuilding, so repeated calls do not leave
            // duplicate children.
            canvas.Children.Clear();
            childObjects.Clear();

            double? widthRelative = null;
            double? heightRelative = null;
            double left = 0d;
            double top = 0d;

            // The offsets are computed before the null check, and every object added below shares
            // the same offsets.
            GetSizeLocationOffsets(ref widthRelative, ref heightRelative, ref left, ref top);

            if (TemplateDocument == null)
            {
                return;
            }

            if (IncludeBackground)
            {
                // The background rectangle is invisible, with transparent stroke and fill, and
                // takes the template window's size. It is added before the items, so at equal
                // z-index it is drawn beneath them.
                var mainRect = new GRectangle();
                mainRect.Stroke.SelectedBrush = Brushes.Transparent;
                mainRect.Fill.SelectedBrush = Brushes.Transparent;
                mainRect.Size._Width = TemplateDocument.WindowSize._Width;
                mainRect.Size._Height = TemplateDocument.WindowSize._Height;

                AddObjectToCanvas(mainRect, widthRelative, heightRelative, left, top);
            }

            #region Children des Benutzerobjektes in den Userobject-Canvas einfügen

            foreach (var obj in TemplateDocument.Items)
            {
                if (obj is GViewElement)
                {
                    continue;
                }

                if (obj is GGrouping)
                {
                    RegisterObjectStyles(obj);
                }

                IGraphicObject newObj;
                // At runtime the template's own objects are placed on the canvas. Otherwise a
                // clone is added, and the template items themselves are not placed.
                if(RuntimeConfiguration.Program.IsRuntime)
                {
                    newObj = obj;
                }
                else
                {
                    newObj = obj.Clone() as IGraphicObject;
                }

                AddObjectToCanvas(newObj, widthRelative, heightRelative, left, top);
            }

            #endregion
        }

        /// <summary>
        /// registriert rekursiv den GetObjectStyle-Handler für ein Grafikobjekt und alle seine Kindelemente
        /// </summary>
        private void RegisterObjectStyles(IGraphicObject a)
        {
            if (a == null)
            {
                return;
            }

            if(a is GGrouping g)
            {
                foreach (var item in g.Children)
                {
                    RegisterObjectStyles(item);
                }
            }
            else if (a is GUserObject u)
            {
                foreach (var item in u.Children)
                {
                    RegisterObjectStyles(item);
                }
            }

            // The handler is registered on every node visited, including the containers
            // themselves, after their children.
            a.RegisterGetObjectStyle(Gobj_GetObjectStyleEvent);
        }

        #endregion
    }
}
