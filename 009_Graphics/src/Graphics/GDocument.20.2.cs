/*
 * Expands a '$'-separated tag list in which any segment containing ScriptTagValues stands for
 * several tags. The names listed before that marker are looked up through TagManager, and each
 * match is emitted as its short name followed by the segment's tail. Other segments pass through
 * unchanged.
 */
using ImagesEditor;
using ImagesEditor.Dialogs;
using ConfigSuite.CommandCommon.AnimationCallbacks;
using ConfigSuite.CommandCommon.Scripts;
using ConfigSuite.Security;
using ConfigurationSuite.Editors.Controls;
using ConfigurationSuite.Editors.Controls.Views;
using ConfigurationSuite.EditorUI.Dialogs;
using ConfigurationSuite.FormattedText;
using ConfigurationSuite.Runtime.Workers;
using ConfigurationSuite.ScadaRemote;
using Editors;
using Graphics.Database;
using Graphics.Dialogs;
using Graphics.Dialogs.Controls;
using Graphics.Objects;
using Graphics.Objects.Animations;
using Graphics.Objects.CairoEngine;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Editors.PropertyForms;
using Graphics.Objects.Editors.UIEditors;
using Graphics.Objects.Interface;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Graphics.Objects.Value_Objects.ChartObjects;
using Graphics.Objects.ValueObjects.ChartObjects;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Linq;
using System.Numerics;
using System.Printing;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using LibVLCSharp.Shared;
using Xceed.Wpf.Toolkit;
using Kernel.CrossPlatform;
using Point = System.Windows.Point;
using Visibility = System.Windows.Visibility;
using Size = System.Windows.Size;
using Video = ImagesEditor.Video;
using Window = System.Windows.Window;
using XamlAnimatedGif;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        public static string ParseAddExpressionTagsStatic(string tags)
        {
			var newTags = string.Empty;
			// Dropping trailing '$' first keeps Split from yielding an empty last segment.
			tags = tags.TrimEnd('$');
			var splitTags = tags.Split('$');

			for(var x = 0; x < splitTags.Length; x++)
			{
				var tag = splitTags[x];
				if(tag.Contains("ScriptTagValues"))
				{
					// Takes the prefix before the marker, then cuts it back to the last '[', so
					// "1A;2B[ScriptTagValues...;x" gives "1A;2B".
					var start = tag.Substring(0, tag.IndexOf("ScriptTagValues"));
					start = start.Substring(0, start.LastIndexOf("["));

					var tagsList = start.Split(";");
					var pattern = "^\\d+";

					// The tail runs from the segment's last ';', semicolon included (";x" above),
					// and is appended to every expanded tag.
					var lastPart = tag.Substring(tag.LastIndexOf(";"));

					foreach (var s in tagsList)
					{
						// Leading digits are stripped before lookup, so "1A" is searched as "A"; a
						// name with no matches adds nothing.
						var tgs = TagManager.GetAllITags(Regex.Replace(s, pattern, string.Empty), null);
						for(var i = 0; i < tgs.Count; i++)
						{
							var ts = tgs[i];
							// Backslashes become '/', so only the text after the last separator is
							// kept.
							var plot = ts.Name.ValueString.Replace("\\", "/");

							if (plot.Contains('/'))
								plot = plot.Split('/')[plot.Split('/').Length - 1];

							// Every expanded tag is followed by '$'; a trailing one is trimmed on return.
							newTags += plot + lastPart + "$";
						}
					}

					continue;
				}

				// Plain segments keep their order, and the separator is added only between
				// segments.
				newTags += tag + (x < splitTags.Length - 1 ? "$" : "");
			}

			return newTags.TrimEnd('$');
        }
    }
}
