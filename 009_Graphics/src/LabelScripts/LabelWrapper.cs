/*
 * Exposes a label to scripts as text and font color properties, running every read and write on
 * the WPF dispatcher of the label's component. Three of the accessors pack their input or output
 * into a small private context object. The context's method then runs synchronously through
 * Dispatcher.Invoke, so a getter can return the value the method stored. Exceptions inside these
 * methods are swallowed.
 */
namespace LabelScripts{
internal class LabelWrapper:ScriptRuntime.RotatableScriptObject,Graphics.Objects.ScriptObjects.ILabel,Graphics.Objects.ScriptObjects.IAbstractGObjectRotatable,Graphics.Objects.ScriptObjects.IAbstractGObject{
public LabelWrapper(Graphics.Objects.GLabel label):base(label){this.label=label;}
public string Text{
// TextValue starts as "", so a failure inside LoadExpression returns "". A label whose Expression
// is null returns null instead.
get{var context=new TextGetContext();context.Owner=this;context.TextValue="";((System.Windows.Threading.DispatcherObject)((Graphics.Objects.AbstractGObject)label).Component).Dispatcher.Invoke(new System.Action(context.LoadExpression));return context.TextValue;}
set{var context=new TextSetContext();context.Owner=this;context.TextValue=value;((System.Windows.Threading.DispatcherObject)((Graphics.Objects.AbstractGObject)label).Component).Dispatcher.Invoke(new System.Action(context.ApplyText));}}
public string FontColor{
// Read through the dispatcher, like the other members. BrushConverter yields "#AARRGGBB" for a
// solid brush, so Substring(3) drops the alpha pair, e.g. "#FF1E90FF" becomes "#1E90FF". Any
// failure or a non-Control format returns "".
get{return ((System.Windows.Threading.DispatcherObject)((Graphics.Objects.AbstractGObject)label).Component).Dispatcher.Invoke(()=>{try{var format=((Graphics.Objects.GLabel)label).Format;if(format.Control is System.Windows.Controls.Control){string color=new System.Windows.Media.BrushConverter().ConvertToString(((System.Windows.Controls.Control)format.Control).Foreground);if(color.Length>3){color="#"+color.Substring(3);}return color;}}catch(System.Exception){}return "";});}
set{var context=new FontColorSetContext();context.Owner=this;context.ColorValue=value;((System.Windows.Threading.DispatcherObject)((Graphics.Objects.AbstractGObject)label).Component).Dispatcher.Invoke(new System.Action(context.ApplyForeground));}}
/// <summary>
/// Holds the wrapped label as object; each use casts it back to the type it needs.
/// </summary>
object label=default;
private sealed class TextGetContext{
public string TextValue;
public LabelWrapper Owner;
internal void LoadExpression(){try{Graphics.GExpr expression=((Graphics.Objects.GLabel)Owner.label).Expression;TextValue=expression!=null?expression.Expression:null;}catch(System.Exception){}}}
private sealed class TextSetContext{
public LabelWrapper Owner;
public string TextValue;
/// <summary>
/// With a non-language expression, a subscribed container writes Expression directly, and an
/// unsubscribed one writes OnOpenValue instead. With no expression or a language one, the text goes
/// to a TextBox that is the first child of a Grid component. Any other component layout leaves the
/// text unchanged.
/// </summary>
internal void ApplyText(){try{var target=(Graphics.Objects.GLabel)Owner.label;if(target.Expression!=null&&!target.Expression.IsLanguage){if(((Editors.AbstractPropertyContainer)Owner.label).IsSubscribed){target.Expression.Expression=TextValue;}else{target.Expression.OnOpenValue=TextValue;}}else{object component=((Graphics.Objects.AbstractGObject)Owner.label).Component;if(component is System.Windows.Controls.Grid grid&&grid.Children.Count>0&&grid.Children[0] is System.Windows.Controls.TextBox textBox){textBox.Text=TextValue;}}}catch(System.Exception){}}}
private sealed class FontColorSetContext{
public LabelWrapper Owner;
public string ColorValue;
/// <summary>
/// A string that parses to a non-solid brush assigns null through the as cast. An unparseable
/// string throws, is swallowed, and leaves the brush unchanged.
/// </summary>
internal void ApplyForeground(){try{var converter=new System.Windows.Media.BrushConverter();((Graphics.Objects.GLabel)Owner.label).Foreground.SelectedBrush=converter.ConvertFromString(ColorValue) as System.Windows.Media.SolidColorBrush;}catch(System.Exception){}}}}}
