/*
 * Builds the sorted autocompletion list in chartList for the tag text between two text pointers.
 * The text is cut back to its last "@", normalised, and split into dot-separated segments. With no
 * dot, it lists tag type names that match the typed start. With a dot, it resolves the path
 * through ResolveTagPath and lists either the members of a user-defined type or the properties
 * marked for the tag viewer. The method also resets hasIndexedMembers and uses it to reject
 * indexed members that were written without an index.
 */
using ConfigSuite.AttributeHelper;
using Editors;
using Kernel.Tag;
using ModuleTokens;
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Documents;
using WPFHelpers.Controls;

#pragma warning disable

namespace ReportEditor
{
	/// <summary>
	/// This class represents the View part of the report definition.
	/// </summary>
	public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
	{
		/// <summary>
		/// Populate the list of all possible tag for autocompletion.
		/// </summary>
		private void CollectTagNames(TextPointer start, TextPointer end)
		{
			string searchString, lastPart;
			int pos;

			string[] tmpTable;
			string[] pathTable;
			string prefix;
			string lastMember;
			string rootName;
			int depth;
			int i;
			bool withNameSpace;
			TagManager tagManager;
			object tmp = null;
			ITypeString rootType = null;
			ITypeString resolved;

			// Stored so that a later completion can replace text up to this point.
			tagListEnd = end;

			// A fresh list is made on every call, so each early return leaves the suggestions
			// empty.
			chartList = new ObjectsList();

			string tagtoSearch = new TextRange(start, end).Text;

			if (tagtoSearch == "")
			{
				return;
			}

			// Only an "@" after the first character is cut to, so "x@Tank" becomes "@Tank".
			pos = tagtoSearch.LastIndexOf("@");
			if (pos > 0)
			{
				tagtoSearch = tagtoSearch.Substring(pos);
			}

			searchString = NormalizeBracketPath(tagtoSearch);
			withNameSpace = false;
			hasIndexedMembers = false;

			// When the text starts with lastText, one character is dropped and the suggestions get
			// lastText put back in front of them.
			if (searchString.StartsWith(lastText))
			{
				searchString = searchString.Substring(1);
				withNameSpace = true;
			}

			//Case we typed the first part of the tag name.
			if (!searchString.Contains('.'))
			{
				//Case of first element prefixed by [. 
				if (searchString.Contains('['))
				{
					lastPart = searchString.Split('[')[0];
				}
				else
				{
					lastPart = searchString;
				}

				TagEnumerator enumerator = new GeneralTagEnumerator(lastText + lastPart, null);
				if (enumerator.MoveNext())
				{
					tagManager = TagManager.GetManagerFromTagName(enumerator.Current.MainTag);
					if (tagManager != null)
					{
						tmp = tagManager.Get(enumerator.Current.MainTag);
					}

					// Brackets after a tag whose value is not a vector cannot be completed, so the
					// method offers nothing.
					if (searchString.Contains('[') && !(tmp is AbstractVector))
					{
						hasIndexedMembers = false;
						enumerator.Dispose();
						return;
					}

					if (tmp is AbstractVector)
					{
						hasIndexedMembers = true;
					}
				}

				//Add tags type names.
				List<object> tl = TagManager.TagsMap.Values.ToList();
				for (i = 0; i < tl.Count; i++)
				{
					ITypeString ty = tl[i] as ITypeString;

					// An empty name before "[" lists every type; otherwise matching is a
					// case-insensitive prefix test on the name before any "[".
					if (lastPart.Length == 0 || ty.AtomicName.ToUpper().StartsWith(lastPart.ToUpper()))
					{
						if (withNameSpace)
						{
							chartList.Add(lastText + ty.AtomicName);
						}
						else
						{
							chartList.Add(ty.AtomicName);
						}
					}
				}

				enumerator.Dispose();
			}
			//Second case we have typed full tag name.
			else
			{
				// Taken from the raw text rather than the normalised one, so each suggestion keeps
				// what the user typed before the last dot.
				prefix = tagtoSearch.Substring(0, tagtoSearch.LastIndexOf('.'));

				tmpTable = searchString.Split('.');
				pathTable = new string[tmpTable.Length];
				// pathTable holds the names with their index parts removed, which is what
				// ResolveTagPath walks, while tmpTable keeps the brackets for the checks below.
				for (i = 0; i < tmpTable.Length; i++)
				{
					if (tmpTable[i].Contains('['))
					{
						pathTable[i] = tmpTable[i].Split('[')[0];
					}
					else
					{
						pathTable[i] = tmpTable[i];
					}
				}

				rootName = tmpTable[0];
				if (rootName.Contains('['))
				{
					rootName = rootName.Split('[')[0];
				}

				if (TagManager.TagsMap.ContainsKey(rootName.ToUpper()))
				{
					rootType = TagManager.TagsMap[rootName.ToUpper()] as ITypeString;
				}

				resolved = ResolveTagPath(rootType, pathTable, out depth);

				if (resolved == null)
				{
					return;
				}

				lastMember = tmpTable[tmpTable.Length - 1];

				if (resolved is AbstractVector || (resolved is TagManager && ((TagManager)resolved).AtomicName.Contains('[')))
				{
					hasIndexedMembers = true;
				}

				// If resolution stopped on a segment equal to the one being typed, there is
				// nothing further to complete.
				if (tmpTable[depth].ToUpper() == lastMember.ToUpper())
				{
					return;
				}

				// A vector-like result gives members only when its segment carries a complete
				// "[...]" index; otherwise nothing is offered.
				if (hasIndexedMembers && tmpTable[depth].Contains('[') && tmpTable[depth].Contains(']'))
				{
					hasIndexedMembers = false;
				}
				else if (hasIndexedMembers)
				{
					hasIndexedMembers = false;
					return;
				}

				List<string> members = null;

				// For a vector, the members come from the type of its current element.
				if (resolved is TagManager)
				{
					members = TagManager.GetUDTMembers(((TagManager)resolved).StringType);
				}
				else if (resolved is AbstractVector && ((AbstractVector)resolved).Current is TagManager)
				{
					members = TagManager.GetUDTMembers(((AbstractVector)resolved).Current.StringType);
				}

				if (members != null)
				{
					foreach (string member in members)
					{
						// An empty last segment, as in "Motor.", lists every member. "Motor.Sp"
						// keeps "Speed" and adds "Motor" + memberSeparator + "Speed".
						if (lastMember.Length == 0 || member.ToUpper().StartsWith(lastMember.ToUpper()))
						{
							chartList.Add(prefix + memberSeparator + member);
						}
					}
				}
				else
				{
					// Falls back to reflection only when resolution stopped at most two segments
					// short of the end.
					if (tmpTable.Length - depth > 2)
					{
						hasIndexedMembers = false;
						return;
					}

					Type type;
					if (resolved is AbstractVector)
					{
						type = ((AbstractVector)resolved).Current.GetType();
					}
					else
					{
						type = resolved.GetType();
					}

					foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
					{
						ShowOnTagViewerAttribute attribute = AttibuteHelpers.GetCustomAttribute<ShowOnTagViewerAttribute>(type, property, true);

						if (attribute == null || !attribute.Show)
						{
							continue;
						}

						if (lastMember.Length != 0 && !property.Name.ToUpper().StartsWith(lastMember.ToUpper()))
						{
							continue;
						}

						// A property is kept only when its type is the one resolved from this
						// metadata token.
						if (property.PropertyType == Type.GetTypeFromHandle(TokenResolver.GetTypeHandleFromToken(16777531)))
						{
							chartList.Add(prefix + memberSeparator + property.Name);
						}
					}
				}
			}

			// Matches are sorted only on this path, because every early return skips it.
			chartList.Sort();
		}
	}
}
