using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Runtime.Serialization;
using Kernel.Tag;
using WPFHelpers.Collections;

namespace Graphics.Objects
{
    public partial class GUserObject : AbstractGObjectWithActionRotatable, IEventHandler
    {
        #region Overrides

#if false // repeat of GUserObject.9.cs
        public override object Clone()
        {
            var u = (GUserObject)base.Clone();

            // The clone gets its own template parent info. The `as` cast yields null if Clone
            // returns another type.
            u.TemplateParentInfo = this.TemplateParentInfo.Clone() as Properties.GTemplateParent;

            foreach (var item in this.childItems)
            {
                u.Children.Add(item.Clone() as IGraphicObject);
            }

            // ToList hands over a separate snapshot of this object's tag items, so the call does
            // not work on this object's live collection.
            u.ObjectTags.ResetDic(this.ObjectTags.Items.ToList(), u, false);

            u.Background = this.Background.Clone() as Properties.GPropBrush;
            u.Stretch = this.Stretch.Clone() as Properties.GPropCombo;
            u.RunOnTagChangedScriptOnBeggining = this.RunOnTagChangedScriptOnBeggining.Clone() as Properties.GPropBool;

            // This runs last, so it sees the clone's children and Stretch already assigned.
            u.SetCanvasSize();

            return u;
        }

        public override System.Windows.Size getMinimumSize()
        {
            return new System.Windows.Size(1, 1);
        }

        public override string getIndex()
        {
            return "UserObject.html";
        }
#endif
#if false // repeat of GUserObject.10.cs (InitializeAfterDeserialization); a type may have one OnDeserialized method

        /// <summary>
        /// DataContract deserialization runs no constructors or field initializers, so any field
        /// missing from the stream is still null here and gets its default below.
        /// </summary>
        [OnDeserialized]
        void OnDeserializedSetup(StreamingContext context)
        {
            if (childItems == null)
            {
                childItems = new PHIObservableCollectionWpf<IGraphicObject>();
            }

            if (runOnTagChangedScript == null)
            {
                runOnTagChangedScript = new Properties.GPropBool();
                runOnTagChangedScript.Value = false;
            }

            if (backgroundBrush == null)
            {
                backgroundBrush = new Properties.GPropBrush();
                backgroundBrush.SelectedBrush = Brushes.Transparent;
                backgroundBrush.ShowImage = System.Windows.Visibility.Collapsed;
                backgroundBrush.ShowGradient = System.Windows.Visibility.Collapsed;
            }

            if (stretchCombo == null)
            {
                stretchCombo = new Properties.GPropCombo();
                // Options are rebuilt on every load. For a new combo, index 1 is set only after
                // they exist; a loaded combo keeps its stored index.
                InitStretchOptions();
                stretchCombo.SelectedIndex = 1;
            }
            else
            {
                InitStretchOptions();
            }

            if (templateParentInfo == null)
            {
                templateParentInfo = new Properties.GTemplateParent();
            }

            // The document name is preferred, then templateParentName. If both are null,
            // ParentName stays empty.
            if (string.IsNullOrEmpty(templateParentInfo.ParentName))
            {
                if (document != null)
                {
                    templateParentInfo.ParentName = document.Name;
                }
                else if (templateParentName != null)
                {
                    templateParentInfo.ParentName = templateParentName;
                }
            }

            // The back-reference is set on every load, including for a newly created info object.
            templateParentInfo.Parent = this;

            // objectTags must already be non-null here, because it is the only field used without
            // a default above.
            objectTags.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
        }
#endif

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Repeated calls do nothing. The flag is set only after base.Dispose returns, so a
            // throw leaves it false.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                if (childItems != null)
                {
                    // Style handlers are unregistered before the children they refer to are
                    // disposed.
                    UnregisterStyleHandlers(this);

                    // Every child must be an AbstractGObject, or the cast throws
                    // InvalidCastException.
                    foreach (var item in childItems)
                    {
                        ((AbstractGObject)item).Dispose();
                    }

                    childItems.Clear();
                    childItems = null;
                }

                if (templateParentInfo != null)
                {
                    templateParentInfo.Dispose();
                    templateParentInfo = null;
                }

                if (backgroundBrush != null)
                {
                    backgroundBrush.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    backgroundBrush.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));

                    // The expression is detached and disposed before the brush that holds it.
                    if (backgroundBrush.Expression != null)
                    {
                        backgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                        backgroundBrush.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        backgroundBrush.Expression.Dispose();
                        backgroundBrush.Expression = null;
                    }

                    backgroundBrush.Dispose();
                    backgroundBrush = null;
                }

                if (objectTags != null)
                {
                    objectTags.UnregisterGetGviewEvent(GetParentView);
                    objectTags.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    objectTags.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    objectTags.Dispose();
                    objectTags = null;
                }

                if (stretchCombo != null)
                {
                    stretchCombo.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    stretchCombo.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    stretchCombo.Dispose();
                    stretchCombo = null;
                }

                if (runOnTagChangedScript != null)
                {
                    runOnTagChangedScript.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    runOnTagChangedScript.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    runOnTagChangedScript.Dispose();
                    runOnTagChangedScript = null;
                }

                if (canvas != null)
                {
                    canvas.Loaded -= OnCanvasLoaded;
                    canvas.Children.Clear();
                    canvas = null;
                }

                if (cachedSize != null)
                {
                    cachedSize.Dispose();
                    cachedSize = null;
                }

                if (tagEventMap != null)
                {
                    // Both the key and the value of each entry are disposed.
                    foreach (var item in tagEventMap)
                    {
                        item.Key.Dispose();
                        item.Value.Dispose();
                    }
                    tagEventMap.Clear();
                    tagEventMap = null;
                }

                if (document != null)
                {
                    document.Dispose();
                    document = null;
                }
            }

            base.Dispose(disposing);

            disposed = true;
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// backgroundBrush must be non-null here, and Dispose sets it to null.
        /// </summary>
        private void UpdateGifBackground()
        {
            backgroundBrush.CreateGifBackground(canvas);
        }

        private void UpdateGifBackgroundOnce()
        {
            backgroundBrush.CreateGifBackground(canvas);
        }

        private void RefreshGifBackground()
        {
            backgroundBrush.CreateGifBackground(canvas);
        }

        #endregion
    }

}
