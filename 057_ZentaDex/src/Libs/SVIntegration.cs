/*
 * Exposes static helpers that read and write XML and JSON files and convert them to and from flat
 * dictionaries keyed by paths. Each file method first checks ViewerTagManager.IsRunning and, when
 * it is true, hands the whole call to a FileServiceClients instance instead of touching the local
 * disk. Locally, a relative path is appended to Paths.ProjectPath, and the extension must be
 * exactly the lower- or upper-case form of .xml or .json. Failures are logged through
 * RuntimeLogger and returned as an empty string, an empty collection or false rather than thrown.
 * The dictionary readers flatten a document into XPath-like or dot-and-index keys through
 * recursive private helpers, and the dictionary writers rebuild a tree from keys of the same
 * shape.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml;
using System.Xml.Linq;
using ConfigSuite.Internationalization;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.Tag;
using Newtonsoft.Json.Linq;
using static ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using static Kernel.Messages.RuntimeSource;

// ReSharper disable once CheckNamespace
namespace ZentaDex.Libs
{
	/// <summary>
	/// Holds no state and every member is static, so calls can be made in any order and share
	/// nothing but the file system and the remote service.
	/// </summary>
	[BriteDex]
	public class SVIntegration
	{
		#region Xml Functions

		/// <summary>
		/// Returns the file's raw text without parsing it, so malformed XML is still returned as
		/// long as the path and extension checks pass; any failure gives an empty string.
		/// </summary>
		[DrasaLin("string XmlReadString(string path)", "SVFunctionLibrary_SVIntegration_XmlReadString")]
		public static string XmlReadString(
			string path)
		{
			var message = "";
			var result = "";

			// webserver backend
			if (ViewerTagManager.IsRunning)
			{
				// The remote result is returned as it comes back, and the local checks below,
				// including the extension check and the error logging, do not run on this path.
				var serviceClient = new FileServiceClients();
				result = serviceClient.XmlReadString(path);
				serviceClient.Close();
				return result;
			}

			try
			{
				// Plain string concatenation adds no separator, so the resolved path is
				// Paths.ProjectPath followed directly by the given path.
				if (!Path.IsPathRooted(path))
				{
					// relative path
					path = Paths.ProjectPath + path;
				}

				// Existence is checked before the extension, so a missing file is reported as
				// missing even when its extension is also wrong.
				if (!File.Exists(path))
				{
					message = string.Format(StringTable.SVIntegration_Error_FileNotExist, "SVIntegration.XmlReadString", path);
					RuntimeLogger.Log(Error, KRN, message);
					return result;
				}

				var ext = Path.GetExtension(path);
				// The pattern matches only these two spellings, so a mixed-case extension such as
				// .Xml is rejected.
				if (ext is ".xml" or ".XML")
				{
					result = File.ReadAllText(path);
					return result;
				}

				message = string.Format(StringTable.SVIntegration_Error_InvalidExtension, "SVIntegration.XmlReadString", ".xml", ".XML");
				RuntimeLogger.Log(Error, KRN, message);
			}
			catch (Exception ex)
			{
				message = string.Format(StringTable.SVIntegration_Error_Exception, "SVIntegration.XmlReadString", ex.Message);
				RuntimeLogger.Log(Error, KRN, message);
			}

			result = "";
			return result;
		}

		[DrasaLin("Dictionary<string, string> XmlReadDictionary(string path)", "SVFunctionLibrary_SVIntegration_XmlReadDictionary")]
		public static Dictionary<string, string> XmlReadDictionary(
			string path)
		{
			var message = "";
			var result = new Dictionary<string, string>();

			// webserver backend
			if (ViewerTagManager.IsRunning)
			{
				var serviceClient = new FileServiceClients();
				result = serviceClient.XmlReadDictionary(path);
				serviceClient.Close();
				return result;
			}

			try
			{
				if (!Path.IsPathRooted(path))
				{
					// relative path
					path = Paths.ProjectPath + path;
				}

				if (!File.Exists(path))
				{
					message = string.Format(StringTable.SVIntegration_Error_FileNotExist, "SVIntegration.XmlReadDictionary", path);
					RuntimeLogger.Log(Error, KRN, message);
					return result;
				}

				var ext = Path.GetExtension(path);
				if (ext is ".xml" or ".XML")
				{
					var doc = new XmlDocument();
					doc.Load(path);
					var docRoot = doc.DocumentElement;

					// Get the root node name
					var documentElementName = docRoot.Name + GetConditionsFromAttributes(docRoot);

					result = ConvertToDictionary(docRoot, documentElementName);
				}
				else
				{
					message = string.Format(StringTable.SVIntegration_Error_InvalidExtension, "SVIntegration.XmlReadDictionary", ".xml", ".XML");
					RuntimeLogger.Log(Error, KRN, message);
				}
			}
			catch (Exception ex)
			{
				// Clearing here means an exception always yields an empty dictionary, never a
				// partial one.
				if (result.Count > 0)
				{
					result.Clear();
				}
				message = string.Format(StringTable.SVIntegration_Error_Exception, "SVIntegration.XmlReadDictionary", ex.Message);
				RuntimeLogger.Log(Error, KRN, message);
			}

			return result;
		}

		/// <summary>
		/// Evaluates node as an XPath expression against the loaded document and returns one string
		/// per matching node, in document order.
		/// </summary>
		[DrasaLin("List<string> XmlReadNodes(string path, string node)", "SVFunctionLibrary_SVIntegration_XmlReadNodes")]
        public static List<string> XmlReadNodes(
			string path,
			string node)
		{
			var message = "";
			var result = new List<string>();

			// webserver backend
			if (ViewerTagManager.IsRunning)
			{
				var serviceClient = new FileServiceClients();
				result = serviceClient.XmlReadNodes(path, node);
				serviceClient.Close();
				return result;
			}

			try
			{
				if (!Path.IsPathRooted(path))
				{
					// relative path
					path = Paths.ProjectPath + path;
				}

				if (!File.Exists(path))
				{
					message = string.Format(StringTable.SVIntegration_Error_FileNotExist, "SVIntegration.XmlReadNodes", path);
					RuntimeLogger.Log(Error, KRN, message);
					return result;
				}

				var ext = Path.GetExtension(path);
				if (ext is ".xml" or ".XML")
				{
					var doc = new XmlDocument();
					doc.Load(path);
					var nl = doc.SelectNodes(node);

					// An XPath expression with no matches is logged as a missing node and yields
					// an empty list.
					if (nl.Count <= 0)
					{
						message = string.Format(StringTable.SVIntegration_Error_NodeNotExist, "SVIntegration.XmlReadNodes", node);
						RuntimeLogger.Log(Error, KRN, message);
						return result;
					}

					foreach (XmlNode n in nl)
					{
						var innerXml = n.InnerXml;
						var innerText = n.InnerText;

						// When a node's inner XML differs from its inner text, the node holds
						// markup. Its child nodes are then re-parsed with XElement and returned as
						// XML text joined by CRLF, so <a><b>1</b><c/></a> gives "<b>1</b>\r\n<c
						// />". A node that holds only text returns that text.
						if (innerXml != "" && innerXml != innerText)
						{
							var elements = XElement.Parse(n.OuterXml).Nodes();
							var str = string.Join("\r\n", elements);
							result.Add(str);
						}
						else
						{
							result.Add(innerText);
						}
					}
				}
				else
				{
					message = string.Format(StringTable.SVIntegration_Error_InvalidExtension, "SVIntegration.XmlReadNodes", ".xml", ".XML");
					RuntimeLogger.Log(Error, KRN, message);
				}
			}
			catch (Exception ex)
			{
				if (result.Count > 0)
				{
					result.Clear();
				}
				message = string.Format(StringTable.SVIntegration_Error_Exception, "SVIntegration.XmlReadNodes", ex.Message);
				RuntimeLogger.Log(Error, KRN, message);
			}

			return result;
		}

        /// <summary>
        /// Writes the given text verbatim, without checking that it is well-formed XML, and
        /// overwrites any existing file. It returns false on a wrong extension, a rejected file
        /// name or an exception.
        /// </summary>
        [DrasaLin("bool XmlWriteString(string path, string xml)", "SVFunctionLibrary_SVIntegration_XmlWriteString")]
        public static bool XmlWriteString(
			string path,
			string xml)
		{
			var message = "";
			bool result;

			// webserver backend
			if (ViewerTagManager.IsRunning)
			{
				var serviceClient = new FileServiceClients();
				result = serviceClient.XmlWriteString(path, xml);
				serviceClient.Close();
				return result;
			}

			result = true;
			try
			{
				// Unlike the readers, the writers test the extension before resolving the path and
				// do not require the file to exist.
				var ext = Path.GetExtension(path);
				switch (ext)
				{
					case ".xml" or ".XML":
						if (!Path.IsPathRooted(path))
						{
							// relative path
							path = Paths.ProjectPath + path;
						}

						var exists = File.Exists(path);
						var fileName = Path.GetFileNameWithoutExtension(path);
						// The leading or trailing space rule applies only when a new file would be
						// created; an existing file with such a name is still overwritten.
						if (!exists && (fileName.StartsWith(' ') || fileName.EndsWith(' ')))
						{
							message = string.Format(StringTable.SVIntegration_Error_StartsOrEndsWithWhitespace, "SVIntegration.XmlWriteString", "XML");
							RuntimeLogger.Log(Error, KRN, message);
							return false;
						}

						File.WriteAllText(path, xml);

						if (!exists)
						{
							// new file created
							message = string.Format(StringTable.SVIntegration_Info_NewFileCreated, "SVIntegration.XmlWriteString", "XML", path);
							RuntimeLogger.Log(Info, KRN, message);
						}
						break;

					default:
						result = false;
						message = string.Format(StringTable.SVIntegration_Error_InvalidExtension, "SVIntegration.XmlWriteString", ".xml", ".XML");
						RuntimeLogger.Log(Error, KRN, message);
						break;
				}
			}
			catch (Exception e)
			{
				result = false;
				message = string.Format(StringTable.SVIntegration_Error_Exception, "SVIntegration.XmlWriteString", e.Message);
				RuntimeLogger.Log(Error, KRN, message);
			}
			return result;
		}

		/// <summary>
		/// Rebuilds an XML document from keys shaped like those XmlReadDictionary produces. For
		/// example, root/item[1] = x and root/item[2] = y give one root element with two item
		/// children whose texts are x and y.
		/// </summary>
		[DrasaLin("bool XmlWriteDictionary(string path, Dictionary<string, string> xml)", "SVFunctionLibrary_SVIntegration_XmlWriteDictionary")]
		public static bool XmlWriteDictionary(
			string path,
			Dictionary<string, string> xml)
		{
			var message = "";
			var result = true;

			// webserver backend
			if (ViewerTagManager.IsRunning)
			{
				var serviceClient = new FileServiceClients();
				result = serviceClient.XmlWriteDictionary(path, xml);
				serviceClient.Close();
				return result;
			}

			try
			{
				var ext = Path.GetExtension(path);
				if (ext is ".xml" or ".XML")
				{
					if (!Path.IsPathRooted(path))
					{
						// relative path
						path = Paths.ProjectPath + path;
					}

					var exists = File.Exists(path);
					if (!exists)
					{
						var fileName = Path.GetFileNameWithoutExtension(path);
						if (fileName.StartsWith(' ') || fileName.EndsWith(' '))
						{
							message = string.Format(StringTable.SVIntegration_Error_StartsOrEndsWithWhitespace, "SVIntegration.XmlWriteDictionary", "XML");
							RuntimeLogger.Log(Error, KRN, message);
							return false;
						}
					}

					var doc = new XmlDocument();
					// The document is built from scratch, so the existing content of the file is
					// replaced, not merged.
					var declXml = doc.CreateXmlDeclaration("1.0", "UTF-8", null);

					doc.AppendChild(declXml);

					// Maps each slash-joined path prefix to the element created for it, so keys
					// that share a prefix, such as root/a and root/b, reuse the same root element.
					var elements = new Dictionary<string, XmlElement>();
					foreach (var item in xml)
					{
						var tokens = item.Key.Split('/');
						var tokensLength = tokens.Length;
						var fullpath = "";
						var parent = "";

						for (var i = 0; i < tokensLength; i++)
						{
							var token = tokens[i];
							if (string.IsNullOrEmpty(fullpath))
							{
								fullpath = token;
							}
							else
							{
								fullpath = fullpath + "/" + token;
							}

							if (!elements.ContainsKey(fullpath)) // if it has already been processed, skip token
							{
								// parent is the path without the current step. For the first step
								// it is empty, which is never a key, so the element is appended to
								// the document itself. A second, different first step would add
								// another document element, which XmlDocument rejects with an
								// exception that ends as a logged false.
								var exist = elements.TryGetValue(parent, out var parentElement);
								var hasIndex = token.Contains('[');
								var tokenName = hasIndex ? token[..token.IndexOf('[')] : token;

								// A text() step creates no element: it appends the entry's value
								// as a text node to the parent and stops this key, so any steps
								// after it are ignored.
								if (tokenName == "text()")
								{
									// #text node
									if (!exist)
									{
										break;
									}

									// the value is inside the text node
									var t = doc.CreateTextNode(item.Value);
									parentElement.AppendChild(t);
									break;
								}

								// xml node
								// this is to ignore namespace
								var elementName = tokenName.Contains(':') ? tokenName.Split(':')[1] : tokenName;

								// The element is created with no namespace, so a prefixed step
								// such as ns:item is written as plain item.
								var child = doc.CreateElement(string.Empty, elementName, string.Empty);
								if (hasIndex)
								{
									// Only a bracket holding attribute conditions adds attributes;
									// a numeric index such as [2] only keeps this path distinct
									// from its siblings.
									CreateElementAttributes(token, doc, child);
								}

								// Only the final step receives the value; intermediate elements
								// get text only when another key ends at them.
								if (i == tokensLength - 1) // if it the last token
								{
									child.InnerText = item.Value;
								}

								// append the node
								if (exist)
								{
									parentElement.AppendChild(child);
								}
								else
								{
									doc.AppendChild(child);
								}

								elements.Add(fullpath, child);
							}

							// parent advances even when the step was skipped as already built, so
							// it always equals fullpath without its last step.
							if (string.IsNullOrEmpty(parent))
							{
								parent = token;
							}
							else
							{
								parent = parent + "/" + token;
							}
						}
					}
					doc.Save(path);

					if (!exists)
					{
						// new file created
						message = string.Format(StringTable.SVIntegration_Info_NewFileCreated, "SVIntegration.XmlWriteDictionary", "XML", path);
						RuntimeLogger.Log(Info, KRN, message);
					}
				}
				else
				{
					result = false;
					message = string.Format(StringTable.SVIntegration_Error_InvalidExtension, "SVIntegration.XmlWriteDictionary", ".xml", ".XML");
					RuntimeLogger.Log(Error, KRN, message);
				}
			}
			catch (Exception e)
			{
				result = false;
				message = string.Format(StringTable.SVIntegration_Error_Exception, "SVIntegration.XmlWriteDictionary", e.Message);
				RuntimeLogger.Log(Error, KRN, message);
			}
			return result;
		}

		/// <summary>
		/// Appends a 1-based position to item when count siblings share the same name and
		/// attributes, using counter to track how many of each group remain. With count 3, the
		/// first call stores 3 and gives [1]; later calls decrement the stored value to 2 and then
		/// 1, giving [2] and [3]. A count of 1 returns item unchanged.
		/// </summary>
		private static string GetIndex(int count, object item, object path, ref Dictionary<string, int> counter)
		{
			var newItem = (string)item;
			if (count > 1)
			{
				if (counter.ContainsKey((string)path))
				{
					counter[(string)path]--;
				}
				else
				{
					counter.Add((string)path, count);
				}

				var i = count - counter[(string)path] + 1;
				newItem = newItem + "[" + i + "]";
			}

			return newItem;
		}

		private static string GetConditionsFromAttributes(
			object node,
			bool sort = false)
		{
			var conditions = "";
			var attributeConditions = new List<string>();
			var attributes = ((XmlNode)node).Attributes;

			if (((XmlNode)node).Name == "#text")
			{
				return conditions;
			}

			// Get the attributes of the node
			if (attributes.Count <= 0)
			{
				return conditions;
			}

			foreach (XmlAttribute attribute in attributes)
			{
				attributeConditions.Add("@" + attribute.Name + "='" + attribute.Value + "'");
			}

			if (sort)
			{
				attributeConditions.Sort();
			}

			// Combine the conditions into a single string
			conditions = "[" + string.Join(" and ", attributeConditions) + "]";

			return conditions;
		}

		private static Dictionary<string, string> ConvertToDictionary(
			object node,
			object root)
		{
			var result = new Dictionary<string, string>();
			// The GetIndex counter is local to each call and keyed by the sorted
			// name-plus-attributes string, so numbering restarts under every parent.
			var count = new Dictionary<string, int>();

			// Process the child nodes
			var childNodes = ((XmlNode)node).ChildNodes;
			var childNodesCount = childNodes.Count;

			foreach (XmlNode childNode in childNodes)
			{
				var nodeName = childNode.Name;
				var nodeValue = childNode.Value;

				if (nodeName is "#text" && childNodesCount == 1)
				{
					// there are no childNodes, has text, and parent is root only node (no other childnodes)
					result.Add((string)root, nodeValue);
					continue;
				}

				// In mixed content, text nodes become text() steps, which XmlWriteDictionary turns
				// back into text nodes.
				var name = nodeName == "#text" ? "text()" : nodeName;
				var key = name + GetConditionsFromAttributes(childNode);
				var tmp = name + GetConditionsFromAttributes(childNode, true);

				// Combine the document element name with the child node name and attributes
				var documentPath = $@"{root}/{key}";
				// Counts the siblings with the same name and sorted attributes, which decides
				// whether an index is added; documentPath, built with the unsorted attributes, is
				// the string that receives the index.
				var valueElement = GetIndex(childNodes.Cast<XmlNode>().Count(c1 => (c1.Name == "#text" ? "text()" : c1.Name) + GetConditionsFromAttributes(c1, true) == tmp), documentPath, tmp, ref count);
				if (childNode.HasChildNodes)
				{
					// If the child node has grandchild nodes, process them recursively
					foreach (var kvp in ConvertToDictionary(childNode, valueElement))
					{
						result.Add(kvp.Key, kvp.Value);
					}
				}
				else
				{
					// If the child node does not have grandchild nodes, process the child node itself
					if (nodeValue != null)
					{
						result.Add(valueElement, nodeValue);
					}
					else
					{
						result.Add(valueElement, "");
					}
				}
			}

			// if it didn't have childnodes
			if (childNodesCount == 0)
			{
				result.Add((string)root, "");
			}

			return result;
		}
		
		private static void CreateElementAttributes(
			object token,
			XmlDocument doc,
			XmlElement elementToAdd)
		{
			// string format
			// textOutput[@name='value' and @other='value']
			// an index alone (ex: textOutput[5]) adds no attributes

			var item = (string)token;

			var start = item.IndexOf('[');
			if (start == -1)
			{
				return;
			}

			var end = item.IndexOf(']');
			if (end == -1)
			{
				return;
			}

			var condition = item[(start + 1)..end];
			if (int.TryParse(condition, out _))
			{
				return;
			}

			// name=value and other=value
			condition = condition.Replace("@", "").Replace("'", "");
			var tokens = condition.Split(" and ");
			var tokensLength = tokens.Length;

			for (var j = 0; j < tokensLength; j++)
			{
				var attrStr = tokens[j];
				// Parsing stops at the first part without '=', and attributes already appended
				// from earlier parts stay on the element.
				if (!attrStr.Contains('='))
				{
					return;
				}

				var attributes = attrStr.Split('=');
				var att = doc.CreateAttribute(attributes[0]);
				att.Value = attributes[1];
				elementToAdd.Attributes.Append(att);
			}
		}

		#endregion


		#region Json Functions

		/// <summary>
		/// Follows the same flow as XmlReadString for .json and .JSON files and returns the raw
		/// text without parsing it.
		/// </summary>
		[DrasaLin("string JsonReadString(string path)", "SVFunctionLibrary_SVIntegration_JsonReadString")]
		public static string JsonReadString(
			string path)
		{
			var message = "";
			var result = "";

			// webserver backend
			if (ViewerTagManager.IsRunning)
			{
				var serviceClient = new FileServiceClients();
				result = serviceClient.JsonReadString(path);
				serviceClient.Close();
				return result;
			}

			try
			{
				if (!Path.IsPathRooted(path))
				{
					// relative path
					path = Paths.ProjectPath + path;
				}

				if (!File.Exists(path))
				{
					message = string.Format(StringTable.SVIntegration_Error_FileNotExist, "SVIntegration.JsonReadString", path);
					RuntimeLogger.Log(Error, KRN, message);
					return result;
				}

				var ext = Path.GetExtension(path);
				if (ext is ".json" or ".JSON")
				{
					result = File.ReadAllText(path);
					return result;
				}
				else
				{
					message = string.Format(StringTable.SVIntegration_Error_InvalidExtension, "SVIntegration.JsonReadString", ".json", ".JSON");
					RuntimeLogger.Log(Error, KRN, message);
				}
			}
			catch (Exception ex)
			{
				message = string.Format(StringTable.SVIntegration_Error_Exception, "SVIntegration.JsonReadString", ex.Message);
				RuntimeLogger.Log(Error, KRN, message);
			}

			result = "";
			return result;
		}

		/// <summary>
		/// Parses the file as a Newtonsoft JToken and flattens it through ConvertJsonToDictionary,
		/// starting with a null parent so top-level keys carry no prefix.
		/// </summary>
		[DrasaLin("Dictionary<string, string> JsonReadDictionary(string path)", "SVFunctionLibrary_SVIntegration_JsonReadDictionary")]
		public static Dictionary<string, string> JsonReadDictionary(
			string path)
		{
			var message = "";
			var result = new Dictionary<string, string>();

			// webserver backend
			if (ViewerTagManager.IsRunning)
			{
				var serviceClient = new FileServiceClients();
				result = serviceClient.JsonReadDictionary(path);
				serviceClient.Close();
				return result;
			}

			try
			{
				if (!Path.IsPathRooted(path))
				{
					// relative path
					path = Paths.ProjectPath + path;
				}

				if (!File.Exists(path))
				{
					message = string.Format(StringTable.SVIntegration_Error_FileNotExist, "SVIntegration.JsonReadDictionary", path);
					RuntimeLogger.Log(Error, KRN, message);
					return result;
				}

				var ext = Path.GetExtension(path);
				if (ext is ".json" or ".JSON")
				{
					var data = File.ReadAllText(path);
					var root = JToken.Parse(data);
					result = ConvertJsonToDictionary(root, null);
				}
				else
				{
					message = string.Format(StringTable.SVIntegration_Error_InvalidExtension, "SVIntegration.JsonReadDictionary", ".json", ".JSON");
					RuntimeLogger.Log(Error, KRN, message);
				}
			}
			catch (Exception ex)
			{
				if (result.Count > 0)
				{
					result.Clear();
				}
				message = string.Format(StringTable.SVIntegration_Error_Exception, "SVIntegration.JsonReadDictionary", ex.Message);
				RuntimeLogger.Log(Error, KRN, message);
			}
			return result;
		}

		/// <summary>
		/// Evaluates node as a JSONPath query with SelectToken. A query that matches several tokens
		/// makes SelectToken throw, which ends in the logged exception path and an empty list.
		/// </summary>
		[DrasaLin("List<string> JsonReadNodes(string path, string node)", "SVFunctionLibrary_SVIntegration_JsonReadNodes")]
		public static List<string> JsonReadNodes(
			string path,
			string node)
		{
			var message = "";
			var result = new List<string>();

			// webserver backend
			if (ViewerTagManager.IsRunning)
			{
				var serviceClient = new FileServiceClients();
				result = serviceClient.JsonReadNodes(path, node);
				serviceClient.Close();
				return result;
			}

			try
			{
				if (!Path.IsPathRooted(path))
				{
					// relative path
					path = Paths.ProjectPath + path;
				}

				if (!File.Exists(path))
				{
					message = string.Format(StringTable.SVIntegration_Error_FileNotExist, "SVIntegration.JsonReadNodes", path);
					RuntimeLogger.Log(Error, KRN, message);
					return result;
				}

				var ext = Path.GetExtension(path);
				if (ext is ".json" or ".JSON")
				{
					var data = File.ReadAllText(path);
					var root = JToken.Parse(data);
					var token = root.SelectToken(node);

					if (token == null)
					{
						message = string.Format(StringTable.SVIntegration_Error_NodeNotExist, "SVIntegration.JsonReadNodes", node);
						RuntimeLogger.Log(Error, KRN, message);
						return result;
					}

					// Count() enumerates the token's children, so a scalar JValue counts as 0 and
					// always takes the single-value branch below.
					var size = token.Count();
					if (size > 1)
					{
						// With two or more children, each scalar child becomes its value text (a
						// JSON null becomes "undefined") and any other child becomes its JSON
						// text. An object's children are properties, so they come back as "name":
						// value text.
						var list = token.ToList();
						foreach (var item in list)
						{
							// is property or array
							if (item is JValue valueProperty)
							{
								var value = valueProperty.Value;
								if (value == null)
								{
									result.Add("undefined");
								}
								else
								{
									result.Add(value.ToString());
								}
							}
							else
							{
								result.Add(item.ToString());
							}
						}
					}
					else
					{
						// must be the last node

						if (token is JValue value) // is property or array
						{
							var result2 = value.Value;
							if (result2 == null)
							{
								result.Add("undefined");
							}
							else
							{
								result.Add(result2.ToString());
							}
						}
						else
						{
							// A container with one child returns that child's text, and an empty
							// container returns an empty string.
							var children = token.ToList();
							result.Add(children.Count == 0
								? ""
								: children[0].ToString());
						}
					}
				}
				else
				{
					message = string.Format(StringTable.SVIntegration_Error_InvalidExtension, "SVIntegration.JsonReadNodes", ".json", ".JSON");
					RuntimeLogger.Log(Error, KRN, message);
				}
			}
			catch (Exception ex)
			{
				if (result.Count > 0)
				{
					result.Clear();
				}
				message = string.Format(StringTable.SVIntegration_Error_Exception, "SVIntegration.JsonReadNodes", ex.Message);
				RuntimeLogger.Log(Error, KRN, message);
			}
			return result;
		}

		/// <summary>
		/// Follows the same rules as XmlWriteString for .json files; the text is written without
		/// being parsed.
		/// </summary>
		[DrasaLin("bool JsonWriteString(string path, string json)", "SVFunctionLibrary_SVIntegration_JsonWriteString")]
		public static bool JsonWriteString(
			string path,
			string json)
		{
			var message = "";
			bool result;

			// webserver backend
			if (ViewerTagManager.IsRunning)
			{
				var serviceClient = new FileServiceClients();
				result = serviceClient.JsonWriteString(path, json);
				serviceClient.Close();
				return result;
			}

			result = true;
			try
			{
				var ext = Path.GetExtension(path);
				if (ext is ".json" or ".JSON")
				{
					if (!Path.IsPathRooted(path))
					{
						// relative path
						path = Paths.ProjectPath + path;
					}

					var exists = File.Exists(path);
					var fileName = Path.GetFileNameWithoutExtension(path);
					if (!exists && (fileName.StartsWith(' ') || fileName.EndsWith(' ')))
					{
						message = string.Format(StringTable.SVIntegration_Error_StartsOrEndsWithWhitespace, "SVIntegration.JsonWriteString", "JSON");
						RuntimeLogger.Log(Error, KRN, message);
						return false;
					}

					File.WriteAllText(path, json);

					if (!exists)
					{
						// new file created
						message = string.Format(StringTable.SVIntegration_Info_NewFileCreated, "SVIntegration.JsonWriteString", "JSON", path);
						RuntimeLogger.Log(Info, KRN, message);
					}
				}
				else
				{
					result = false;
					message = string.Format(StringTable.SVIntegration_Error_InvalidExtension, "SVIntegration.JsonWriteString", ".json", ".JSON");
					RuntimeLogger.Log(Error, KRN, message);
				}
			}
			catch (Exception e)
			{
				result = false;
				message = string.Format(StringTable.SVIntegration_Error_Exception, "SVIntegration.JsonWriteString", e.Message);
				RuntimeLogger.Log(Error, KRN, message);
			}
			return result;
		}

		/// <summary>
		/// Builds a new JObject from dot-and-index keys through FillDocument and writes it as
		/// indented JSON, replacing the file. Each value is stored as a JSON string, so a value of
		/// 1 is written as "1", not as a number.
		/// </summary>
		[DrasaLin("bool JsonWriteDictionary(string path, Dictionary<string, string> json)", "SVFunctionLibrary_SVIntegration_XmlWriteDictionary")]
		public static bool JsonWriteDictionary(
			string path,
			Dictionary<string, string> json)
		{
			var message = "";
			var result = true;

			// webserver backend
			if (ViewerTagManager.IsRunning)
			{
				var serviceClient = new FileServiceClients();
				result = serviceClient.JsonWriteDictionary(path, json);
				serviceClient.Close();
				return result;
			}

			try
			{
				var ext = Path.GetExtension(path);
				if (ext is ".json" or ".JSON")
				{
					if (!Path.IsPathRooted(path))
					{
						// relative path
						path = Paths.ProjectPath + path;
					}

					var exists = File.Exists(path);

					if (!exists)
					{
						var fileName = Path.GetFileNameWithoutExtension(path);
						if (fileName.StartsWith(' ') || fileName.EndsWith(' '))
						{
							message = string.Format(StringTable.SVIntegration_Error_StartsOrEndsWithWhitespace, "SVIntegration.JsonWriteDictionary", "JSON");
							RuntimeLogger.Log(Error, KRN, message);
							return false;
						}
					}

					// elements maps each built path to its token and is passed by ref together
					// with doc, so FillDocument can find the tokens of earlier steps while adding
					// new ones.
					var elements = new Dictionary<string, JToken>();
					var doc = new JObject();

					FillDocument(json, ref elements, ref doc);

					File.WriteAllText(path, doc.ToString());

					if (!exists)
					{
						// new file created
						message = string.Format(StringTable.SVIntegration_Info_NewFileCreated, "SVIntegration.JsonWriteDictionary", "JSON", path);
						RuntimeLogger.Log(Info, KRN, message);
					}
				}
				else
				{
					result = false;
					message = string.Format(StringTable.SVIntegration_Error_InvalidExtension, "SVIntegration.JsonWriteDictionary", ".json", ".JSON");
					RuntimeLogger.Log(Error, KRN, message);
				}
			}
			catch (Exception e)
			{
				result = false;
				message = string.Format(StringTable.SVIntegration_Error_Exception, "SVIntegration.JsonWriteDictionary", e.Message);
				RuntimeLogger.Log(Error, KRN, message);
			}
			return result;
		}

		/// <summary>
		/// Uses System.Text.Json to read only the top-level properties of a JSON object. Nested
		/// objects and arrays come back as their JSON text, and a JSON null becomes "undefined". A
		/// root that is not an object makes AsObject throw, which is logged and gives an empty
		/// dictionary; null or empty input returns an empty dictionary without logging.
		/// </summary>
		[DrasaLin("Dictionary<string, string> JsonParseToDictionary(string json)", "SVFunctionLibrary_SVIntegration_JsonParseToDictionary")]
		public static Dictionary<string, string> JsonParseToDictionary(
			string json)
		{
			var result = new Dictionary<string, string>();
			if (string.IsNullOrEmpty(json))
			{
				return result;
			}

			try
			{
				var obj = JsonNode.Parse(json)!.AsObject();
				foreach (var prop in obj)
				{
					result.Add(prop.Key, prop.Value?.ToString() ?? "undefined");
				}
			}
			catch (Exception e)
			{
				var message = string.Format(StringTable.SVIntegration_Error_Exception, "SVIntegration.JsonParseToDictionary", e.Message);
				RuntimeLogger.Log(Error, KRN, message);
			}
			return result;
		}

		/// <summary>
		/// Returns the first top-level property whose name equals key ignoring case, as text, or
		/// "undefined" for a JSON null. Nested properties are not searched, and a missing key is
		/// logged and gives an empty string.
		/// </summary>
		[DrasaLin("string GetJsonValue(string key, string json)", "SVFunctionLibrary_SVIntegration_GetJsonValue")]
        public static string GetJsonValue(
			string key,
			string json)
		{
			var result = string.Empty;
			if (string.IsNullOrEmpty(json))
			{
				return result;
			}

			try
			{
				var temp = json;
				var obj = JsonNode.Parse(temp, default, default)!.AsObject();
				var found = false;
				foreach (var prop in obj)
				{
					if (!string.Equals(prop.Key, key, StringComparison.OrdinalIgnoreCase))
					{
						continue;
					}
					found = true;
					result = prop.Value?.ToString() ?? "undefined";
					break;
				}
				if (!found)
				{
					var message = string.Format(StringTable.SVIntegration_GetJsonValue_NoKey, key);
					RuntimeLogger.Log(Error, KRN, message);
				}
			}
			catch (Exception e)
			{
				var message = string.Format(StringTable.SVIntegration_Error_Exception, "SVIntegration.GetJsonValue", e.Message);
				RuntimeLogger.Log(Error, KRN, message);
			}
			return result;
		}

		/// <summary>
		/// Recursively flattens a Newtonsoft token into dot-separated keys with [i] array
		/// positions. Enumerating a JObject yields KeyValuePair items, which the first branch
		/// handles. {"a":{"b":[1,null]}} becomes a.b[0] = 1 and a.b[1] = undefined. A JSON true
		/// becomes True because the value's own ToString is used.
		/// </summary>
		private static Dictionary<string, string> ConvertJsonToDictionary(
			object token,
			object parent)
		{
			var result = new Dictionary<string, string>();

			if (token is KeyValuePair<string, JToken> pair)
			{
				var (key, value) = pair;
				if (value is JArray jArray)
				{
					var path = (parent == null ? "" : parent + ".") + key;
					// Empty arrays and objects keep their key with an empty value, so they do not
					// vanish from the result.
					if (jArray.Count == 0)
					{
						result.Add(path, "");
					}
					else
					{
						for (var i = 0; i < jArray.Count; i++)
						{
							foreach (var r in ConvertJsonToDictionary(jArray[i], path + "[" + i + "]"))
							{
								result.Add(r.Key, r.Value);
							}
						}
					}
				}
				else if (value is JObject jObject)
				{
					var path = (parent == null ? "" : parent + ".") + key;
					if (jObject.Count == 0)
					{
						result.Add(path, "");
					}
					else

					{
						foreach (var subToken in jObject)
						{
							foreach (var x in ConvertJsonToDictionary(subToken, path))
							{
								result.Add(x.Key, x.Value);
							}
						}
					}
				}
				else if (value is JValue jValue)
				{
					var path = (parent == null ? "" : parent + ".") + key;
					var innerValue = jValue.Value;
					if (innerValue == null)
					{
						result.Add(path, "undefined");
					}
					else
					{
						result.Add(path, innerValue.ToString());
					}
				}
			}
			else if (token is JArray array)
			{
				if (array.Count == 0)
				{
					// must be the root node (ex: { [] })
					if (parent != null)
					{
						result.Add((string)parent, "");
					}
				}
				else
				{
					for (var i = 0; i < array.Count; i++)
					{
						// A root array has a null parent, which concatenates as nothing, so its
						// keys start like [0] and [0].b.
						foreach (var subToken in ConvertJsonToDictionary(array[i], parent + "[" + i + "]"))
						{
							result.Add(subToken.Key, subToken.Value);
						}
					}
				}
			}
			else if (token is JObject @object)
			{
				if (@object.Count == 0)
				{
					// must be the root node (ex: { {} })
					if (parent != null)
					{
						result.Add((string)parent, "");
					}
				}
				else
				{
					foreach (var subToken in @object)
					{
						foreach (var x in ConvertJsonToDictionary(subToken, parent))
						{
							result.Add(x.Key, x.Value);
						}
					}
				}
			}
			else if (token is JValue value)
			{
				// A bare scalar with no parent, such as a whole document that is just 5, produces
				// no entry.
				if (parent != null)
				{
					// must be the root node (ex: { 1 })
					var innerValue = value.Value;
					if (innerValue == null)
					{
						result.Add((string)parent, "undefined");
					}
					else
					{
						result.Add((string)parent, innerValue.ToString());
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Turns each dot-and-index key into nested JSON tokens added to document. checker maps
		/// every built path prefix to its token, so keys that share a prefix extend the same
		/// structure. For a.b[0].c = v: a becomes a property holding an object, a.b a property
		/// holding an array, a.b[0] an object in that array, and c a property with value v, giving
		/// {"a":{"b":[{"c":"v"}]}}.
		/// </summary>
		private static void FillDocument(
			object item,
			ref Dictionary<string, JToken> checker,
			ref JObject document)
		{
			var json = (Dictionary<string, string>)item;
			foreach (var j in json)
			{
				// "path.to.id2[0].id3" => "text3"
				var tokens = j.Key.Split('.');
				var tokensLength = tokens.Length;
				string fullpath = null;
				string parent = null;
				for (var i = 0; i < tokensLength; i++)
				{
					// Splitting on [ turns b[0][1] into b, 0] and 1]. Each pass of the do loop
					// handles one bracket level, and a step without brackets runs once.
					var tokenWithIndex = tokens[i].Split('[');
					var tokenName = tokenWithIndex[0];
					var item2 = tokenName;
					var indexesLength = tokenWithIndex.Length;
					var j2 = 1;
					do
					{
						var previousItem = item2;
						if (indexesLength > 1)
						{
							item2 += "[" + tokenWithIndex[j2];
						}

						if (fullpath == null)
						{
							fullpath = item2;
						}
						else
						{
							// From the second bracket on, only the next index is added to
							// fullpath, so m[0] becomes m[0][1].
							if (j2 > 1)
							{
								fullpath += "[" + tokenWithIndex[j2];
							}
							else
							{
								fullpath += "." + item2;
							}
						}

						// Index digits only name paths: a new element goes to the end of its
						// array, so array positions follow the order in which new paths first
						// appear, not the numbers in the key.
						if (!checker.ContainsKey(fullpath))
						{
							// token is not already added
							JToken actualToken = null;
							JToken parentToken = null;
							if (parent != null)
							{
								checker.TryGetValue(parent, out parentToken);
							}

							// The first indexed step under a parent creates the array property
							// itself, registered under the path without the index (a.b), before
							// the element for a.b[0] is added to it; an existing property of that
							// name is reused instead.
							if (item2.Contains('[') && parentToken is not JArray)
							{
								// parent wasnt initialized as array
								var prop = parentToken switch
								{
									JObject jObject => jObject,
									JProperty { Value: JObject jObject } => jObject,
									_ => document
								};

								if (!prop.TryGetValue(previousItem, out var propItem))
								{
									// root node is not present
									var parentFullpath = fullpath[..fullpath.LastIndexOf("[")];

									var arrayToken = new JProperty(tokenName, new JArray());
									prop.Add(arrayToken);

									parentToken = arrayToken;
									checker.Add(parentFullpath, arrayToken);
								}
								else
								{
									parentToken = propItem;
								}
							}

							if (parentToken is JProperty jProperty)
							{
								if (jProperty.Value is JObject jObjectProp)
								{
									if (i == tokensLength - 1)
									{
										actualToken = new JProperty(item2, new JValue(j.Value));
									}
									else
									{
										actualToken = new JProperty(item2, new JObject());
									}

									jObjectProp.Add(actualToken);
								}
								else if (jProperty.Value is JArray jArr)
								{
									// Inside an array, a step with more bracket levels still to
									// come adds a nested array, the last step of the key adds the
									// string value, and any other step adds an object for the
									// steps that follow.
									if (j2 != indexesLength - 1)
									{
										actualToken = new JArray();
									}
									else if (i == tokensLength - 1)
									{
										actualToken = new JValue(j.Value);
									}
									else
									{
										actualToken = new JObject();
									}
									jArr.Add(actualToken);
								}
							}
							else if (parentToken is JObject jObject)
							{
								if (i == tokensLength - 1)
								{
									actualToken = new JProperty(item2, new JValue(j.Value));
								}
								else
								{
									actualToken = new JProperty(item2, new JObject());
								}
								jObject.Add(actualToken);
							}
							else if (parentToken is JArray jArr)
							{
								if (j2 != indexesLength - 1)
								{
									actualToken = new JArray();
								}
								else if (i == tokensLength - 1)
								{
									actualToken = new JValue(j.Value);
								}
								else
								{
									actualToken = new JObject();
								}
								jArr.Add(actualToken);
							}
							else
							{
								// With no parent token, the step becomes a top-level property of
								// document.
								if (i == tokensLength - 1)
								{
									actualToken = new JProperty(item2, new JValue(j.Value));
								}
								else
								{
									actualToken = new JProperty(item2, new JObject());
								}
								document.Add(actualToken);
							}

							// Each created token is registered under its full path, so later keys
							// with the same prefix reuse it instead of adding a duplicate.
							checker.Add(fullpath, actualToken);
						}
						// parent mirrors fullpath, so the next step or bracket level looks up the
						// token just handled.
						if (parent == null)
						{
							parent = item2;
						}
						else
						{
							if (j2 > 1)
							{
								parent += "[" + tokenWithIndex[j2];
							}
							else
							{
								parent += "." + item2;
							}
						}

						j2++;
					} while (j2 < indexesLength);
				}
			}
		}

		#endregion
	}
}
