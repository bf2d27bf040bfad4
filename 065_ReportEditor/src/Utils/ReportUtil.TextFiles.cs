using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

using Microsoft.Win32;
using Graphics;
using System.Windows.Controls;
using System.Windows.Xps.Packaging;


namespace ReportEditor.Utils
{
	/// <summary>
	/// Utilites class for reports
	/// </summary>
	public abstract partial class ReportUtil
	{
		#region [Constructors]

		/// <summary>
		/// Allocates and initializes <see cref="ReportUtil"/> static fields
		/// </summary>
		static ReportUtil()
		{
			sharedEditor = new RepEditor();
			IsNestedTable = false;
		}

		#endregion

		#region [Methods: Private]

		/// <summary>
		/// Fixes indent of list items in RTF text
		/// </summary>
		/// <param name="rtfText">output text with rtf markups</param>
		/// <returns>fixed markup text</returns>
		private static string FixListIndent(string rtfText)
		{
			// finding any index
			int spcl = rtfText.IndexOf("{\\pntxta .}");

			//if list item with dot found
			while (spcl > 0)
			{
				StringBuilder temp = new StringBuilder(rtfText);//mutable copy of fixed text

				// Searching from the list marker position makes this the first "\li270" after that
				// marker; it may belong to a later paragraph if the current one has none.
				int indx = rtfText.IndexOf("\\li270", spcl);

				//if no indent found
				if (indx < 0)
					return rtfText;

				// The length 6 is the length of "\li270", which is swapped in place for the
				// same-length "\li600".
				temp.Remove(indx, 6);
				temp.Insert(indx, "\\li600");

				//updating fixed text
				rtfText = temp.ToString();

				//requesting with update to next found
				spcl = rtfText.IndexOf("{\\pntxta .}", spcl + 1);
			}

			// A marker at index 0 is never processed, because the loop runs only while the index
			// is greater than zero.
			return rtfText;
		}

		/// <summary>
		/// Fixes RTF markups
		/// </summary>
		/// <param name="rtfText"></param>
		/// <returns></returns>
		private static string InsertHighlightMarkup(string rtfText)
		{
			/*For some reason RtfPipe appending contrast color to every block.                
             * The following ugly hack fixes this issue
             * the same was for two more cases where background is appended
             */

			//first
			string repl = "\n{\\f0 {\\highlight1\\ltrch\\fs32\\cf0\\f0";
			// Each pattern starts with '\n', so a marker at the very start of the text is never
			// matched.
			rtfText = RemoveMarkedLine(rtfText, repl);

			//second
			repl = "\n{\\f0 {\\lang1045\\highlight1\\ltrch\\fs32\\cf0\\f0";
			rtfText = RemoveMarkedLine(rtfText, repl);

			//third
			repl = "\n{\\f0 {\\lang1045\\highlight1\\ltrch\\b\\fs32\\cf0\\f0";
			rtfText = RemoveMarkedLine(rtfText, repl);


			return rtfText;
		}

		/// <summary>
		/// Removes lines starting with the given markup whose braces are balanced
		/// </summary>
		private static string RemoveMarkedLine(string source, string remove)
		{
			//checking parameters
			if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(remove))
				return source;

			//finding first index
			int start = source.IndexOf(remove);

			while (start != -1)
			{
				//finding end of line
				int finish = source.IndexOf("\n", start + 1);

				// A marker with no line end after it is never removed, since the rest of the block
				// cannot be checked.
				if (finish < 0)
					return source;

				// The removed span runs from the marker up to, but not including, the next '\n',
				// so that line end is kept and the following line stays separate.
				string sub = source.Substring(start, finish - start);

				//removing only while count of '{' is equal to count of '}'
				if (sub.Count(c => c == '{') != sub.Count(c => c == '}'))
				{
					// Unbalanced braces mean the block spans past this line, so it is kept and the
					// search resumes one character later to avoid finding the same match again.
					start = source.IndexOf(remove, start + 1);
					continue;
				}

				//updating source
				source = source.Substring(0, start) + source.Substring(finish);

				//finding next index
				start = source.IndexOf(remove);
			}

			return source;
		}


		/// <summary>
		/// Replaces tabulators, marks line ends and writes text to the file
		/// </summary>
		private static void NormalizeAndSaveLines(string source, string file)
		{
			const char newline = ';';

			string fixedText = "";

			//source lines
			List<string> source_lines = SplitLines(source);

			//replacing tabulators and line ends
			foreach (string line in source_lines)
			{
				string text = line.Replace('\t', newline);

				// A CRLF line end becomes two separators followed by CRLF, for example "a\tb\r\n"
				// becomes "a;b;;\r\n".
				text = text.Replace("\r\n", newline.ToString() + newline.ToString() + "\r\n");

				fixedText += text;
			}

			//writing text to the file
			TryWriteAllText(file, fixedText);
		}

		/// <summary>
		/// Splits string
		/// </summary>
		/// <param name="source">string to be splitted</param>
		/// <returns>string list</returns>
		private static List<string> SplitLines(string source)
		{
			List<string> ret = new List<string>();

			//while end of line found
			int index = source.IndexOf("\r\n");
			// Each part keeps its CRLF; text without any CRLF is returned as one part, and empty
			// text gives an empty list.
			while ( index != -1 )
			{
				//adding substring
				ret.Add(source.Substring(0, index + 2));

				//getting rest of the text
				source = source.Substring(index + 2);
				
				//updating index
				index = source.IndexOf("\r\n");
			}

			//adding the last line without line end
			if (source.Length > 0)
				ret.Add(source);

			return ret;
		}


		/// <summary>
		/// Checks whether directory of the path exists
		/// </summary>
		/// <param name="path">file path</param>
		/// <returns>flag indicating existence</returns>
		private static bool DirectoryExistsForPath(string path)
		{
			// Path.GetDirectoryName is called before the empty check, so a null path gives null
			// here and then false below.
			string dir = Path.GetDirectoryName(path);

			//checking input parameters
			if (!string.IsNullOrEmpty(path))
			{
				return Directory.Exists(dir);
			}

			return false;
		}

		/// <summary>
		/// Writes the text to the file
		/// </summary>
		/// <param name="file">file path</param>
		/// <param name="text">text to write</param>
		/// <returns>flag indicating success/failure</returns>
		private static bool TryWriteAllText(string file, string text, Encoding encoding = null)
		{
			bool t = false;

			try
			{
				if (DirectoryExistsForPath(file))
				{
					// Without an explicit encoding the text is written with Encoding.Default; a
					// missing directory or any exception gives false.
					File.WriteAllText(file, text, encoding ?? Encoding.Default);

					t = true;
				}
			}
			catch (Exception) { }

			return t;
		}

		#endregion

		#region [Methods: Public]

		#region [Methods: Public(+static)]

		/// <summary>
		/// Indicates whether file is in-use
		/// </summary>
		/// <param name="file">file path</param>
		/// <returns><see langword="true"/> if the file is in use; otherwise <see langword="false"/></returns>
		public static bool IsFileInUse(string file)
		{
			// The loop runs at most once: it ends with an opened stream or on the break.
			FileStream stream = null;
			bool locked = false;

			// Check the file.
			while (stream == null)
			{
				try
				{
					// Try to open the file.
					stream = File.OpenWrite(file);
				}
				catch (IOException)
				{
					// If this file is locked, set the lock flag.
					locked = true;

					// Only IOException counts as locked; other exceptions, such as denied access,
					// leave this method unhandled.
					break;
				}
				finally
				{
					//if something wrong
					if (stream != null)
						stream.Close();
				}
			}

			return locked;
		}


		/// <summary>
		/// Determines if export format is valid
		/// </summary>
		/// <param name="format">export format</param>
		/// <returns>flag indicating validness</returns>
		public static bool IsValidFormat(string format)
		{
			bool t = false;

			//formatting all upper case
			format = format.ToUpper();

			//cheking against all formats
			if (format == "TXT" || format == "CSV" || format == "XPS" || format == "RTF" || format == "HTML" || format == "PDF")
				t = true;

			return t;
		}

		#endregion
		#endregion
	}
}
