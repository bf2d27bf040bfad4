/*
 * Carries a numeric error code and a tag name with the exception message, which are read back
 * through GetErrorCode and TagName.
 */
using System;

namespace TagExceptions
{
	class TagException : Exception
	{
		private object tagName;
		private int errorCode;

		public TagException(int c, string d, string e): base (e)
		{
			errorCode = c;
			tagName = d;
		}

		public int GetErrorCode()
		{
			return errorCode;
		}

		public string TagName
		{
            get
            {
				return (string)tagName;
            }
		}
	}
}
