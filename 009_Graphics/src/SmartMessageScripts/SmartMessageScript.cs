/*
 * Wraps a GSmartMessage for scripts as read-only text and font color. Both read the message object
 * directly, with no dispatcher call and no exception handling.
 */
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;

namespace SmartMessageScripts
{
    internal class SmartMessageScript : ScriptBaseObject
	,
	
	
	
	
	
	
	ISmartMessage

	
	,
	
	
	
	IAbstractGObjectRotatable

	
	,
	
	
	IAbstractGObject

	
	{
		private object messageObject;

		public SmartMessageScript(
			
			GSmartMessage message)
			:
			
			base(
				
				message)
		{
messageObject =
message;
		}

		public string Text
		{
			get
			{
				return ((GSmartMessage)(messageObject)).SelectedMessage;
			}
		}

		public string FontColor
		{
			get
			{
				// Returns the ToString form of the colour unchanged, without the alpha trimming
				// done by the other wrappers.
				return ((object)((GSmartMessage)(messageObject)).SelectedTextColor).ToString();
			}
		}
	}
}
