/*
 * Exposes a GSmartMessage to scripts as a rotatable script object, reporting its currently
 * selected message and that message's text colour as strings.
 */
using Graphics.Objects.ScriptObjects;
using ScriptRuntime;

namespace SmartMessages
{
   internal class ScriptSmartMessage : RotatableScriptObject, ISmartMessage, IAbstractGObjectRotatable, IAbstractGObject
   {
      /// <summary>
      /// Kept as object, so each property casts it back to GSmartMessage.
      /// </summary>
      private object message;

      public ScriptSmartMessage(Graphics.Objects.GSmartMessage g) : base(g)
      {
         message = g;
      }

      public string Text
      {
         get { return ((Graphics.Objects.GSmartMessage)message).SelectedMessage; }
      }

      public string FontColor
      {
         get { return ((Graphics.Objects.GSmartMessage)message).SelectedTextColor.ToString(); }
      }
   }
}
