/*
 * Exposes a GSmartMessage to scripts. Rotation comes from RotatableScriptObject, and this class
 * adds read-only text and font color taken from the message's current selection.
 */
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Core;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using RotatableScriptBase;

namespace SmartMessages
{
    class ScriptSmartMessage : RotatableScriptObject, ISmartMessage
    {
        private object smartMessage;

        public ScriptSmartMessage(GSmartMessage sGObject)
            : base(sGObject)
        {
            smartMessage = sGObject;
        }

        public string Text
        {
            // The field is typed as object, so each property casts it back to GSmartMessage.
            get { return ((GSmartMessage)smartMessage).SelectedMessage; }
        }

        public string FontColor
        {
            get { return ((GSmartMessage)smartMessage).SelectedTextColor.ToString(); }
        }
    }
}
