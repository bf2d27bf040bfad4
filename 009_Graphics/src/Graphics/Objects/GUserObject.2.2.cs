/*
 * Restores and releases the state of a user object that owns child graphic objects, a background
 * brush, a stretch combo, a template parent and object tags. After deserialization, each field
 * missing from the stream gets a default, the stretch options are rebuilt, and the template parent
 * is named and linked back to this instance. Dispose removes this object's handlers from each
 * owned property, disposes the property and sets the field to null. The three GIF helpers all
 * rebuild the brush's animated background on the canvas.
 */
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using Graphics.Objects.Properties;
using Kernel.Tag;
using WPFHelpers.Collections;

namespace Graphics.Objects;

public partial class GUserObject : AbstractGObjectWithActionRotatable, IEventHandler
{
  /// <summary>
  /// The values are cast to the stretch combo's SelectedIndex (Fill 0, Uniform 1, None 2), so
  /// reordering them would change what a saved index means.
  /// </summary>
  private enum FillMode
  {
    Fill,
    Uniform,
    None
  }

  /// <summary>
  /// The serializer calls this after reading the fields, and a field absent from the stream arrives
  /// null. Filling it here gives a loaded object the same state as a new one.
  /// </summary>
  [OnDeserialized]
  private void InitializeAfterDeserialization(StreamingContext context)
  {
    if (childObjects == null)
      childObjects = new PHIObservableCollectionWpf<IGraphicObject>();

    if (_RunOnTagChangedScriptOnBeggining == null)
    {
      _RunOnTagChangedScriptOnBeggining = new GPropBool();
      _RunOnTagChangedScriptOnBeggining.Value = false;
    }

    if (backgroundBrush == null)
    {
      backgroundBrush = new GPropBrush();
      backgroundBrush.SelectedBrush = Brushes.Transparent;
      backgroundBrush.ShowImage = Visibility.Collapsed;
      backgroundBrush.ShowGradient = Visibility.Collapsed;
    }

    // Both branches rebuild the options. Only a new combo is set to Uniform (index 1), and a
    // loaded combo keeps its stored index.
    if (stretch != null)
    {
      InitStretchOptions();
    }
    else
    {
      stretch = new GPropCombo();
      InitStretchOptions();
      stretch.SelectedIndex = (int)FillMode.Uniform;
    }

    if (templateParent == null)
      templateParent = new GTemplateParent();

    // A name that is already set is kept. Otherwise the document's Name is used, then
    // templateParentName, and if both are null the name stays empty.
    if (String.IsNullOrEmpty(templateParent.ParentName))
    {
      if (document is not null)
        templateParent.ParentName = document.Name;
      else if (templateParentName != null)
        templateParent.ParentName = templateParentName;
    }

    // This runs on every load, so the back link points to this instance even when the template
    // parent itself was deserialized.
    templateParent.Parent = this;

    objectTags.RegisterOnPropertyChanged(ProcessPropertyChanged);
  }

  protected override void Dispose(bool disposing)
  {
    // The flag is set only after base.Dispose returns, so a repeat call exits here.
    if (disposed)
      return;

    if (disposing)
    {
      if (childObjects != null)
      {
        // Styles are unregistered while the children are still in the collection, before they are
        // disposed and cleared.
        UnregisterStylesRecursive(this);

        foreach (var child in childObjects)
          ((AbstractGObject)child).Dispose();

        childObjects.Clear();
        childObjects = null;
      }

      templateParent?.Dispose();
      templateParent = null;

      if (backgroundBrush != null)
      {
        backgroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
        backgroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);

        // The expression's handlers are removed and it is disposed before the brush that holds it.
        if (backgroundBrush.Expression != null)
        {
          backgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
          backgroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);

          backgroundBrush.Expression.Dispose();
          backgroundBrush.Expression = null;
        }

        backgroundBrush.Dispose();
        backgroundBrush = null;
      }

      if (objectTags != null)
      {
        objectTags.UnregisterGetGviewEvent(GetParentView);
        objectTags.UnregisterOnPropertyChanged(ProcessPropertyChanged);
        objectTags.UnregisterOnPropertyChanging(ProcessPropertyChanging);
        objectTags.Dispose();
        objectTags = null;
      }

      if (stretch != null)
      {
        stretch.UnregisterOnPropertyChanged(ProcessPropertyChanged);
        stretch.UnregisterOnPropertyChanging(ProcessPropertyChanging);
        stretch.Dispose();
        stretch = null;
      }

      if (_RunOnTagChangedScriptOnBeggining != null)
      {
        _RunOnTagChangedScriptOnBeggining.UnregisterOnPropertyChanged(ProcessPropertyChanged);
        _RunOnTagChangedScriptOnBeggining.UnregisterOnPropertyChanging(ProcessPropertyChanging);
        _RunOnTagChangedScriptOnBeggining.Dispose();
        _RunOnTagChangedScriptOnBeggining = null;
      }

      if (canvas != null)
      {
        // Detaching this handler stops a later Loaded event from applying tags to this disposed
        // object.
        canvas.Loaded -= OnLoadedApplyTags;
        canvas.Children.Clear();
        canvas = null;
      }

      size?.Dispose();
      size = null;

      if (eventsByProperty != null)
      {
        // Both the key and the value of each entry are disposed.
        foreach (var entry in eventsByProperty)
        {
          entry.Key.Dispose();
          entry.Value.Dispose();
        }

        eventsByProperty.Clear();
        eventsByProperty = null;
      }

      document?.Dispose();
      document = null;
    }

    // base.Dispose runs whether or not disposing is true, while the fields above are released only
    // when it is true.
    base.Dispose(disposing);
    disposed = true;
  }

  /// <summary>
  /// backgroundBrush must be non-null here, or this call throws.
  /// </summary>
  private void StartGifBackground()
  {
    backgroundBrush.CreateGifBackground(canvas);
  }

  private void RefreshGifBackground()
  {
    backgroundBrush.CreateGifBackground(canvas);
  }

  private void UpdateGifBackground()
  {
    backgroundBrush.CreateGifBackground(canvas);
  }
}
