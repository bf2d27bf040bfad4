/*
 * Builds the C# source of a logical unit once and caches it. The unit's code is extracted, parsed
 * and scanned for identifiers. When the unit has tag expressions or is service logic, generated
 * methods that return arrays of tag properties are appended to the source. The compiled object
 * built from that source is also held here, and the public methods behind the function name and
 * the two retrieve-tag names are looked up by reflection and cached.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.ComponentModel;

using Kernel.Tag;

namespace Kernel.Logic
{
	public partial class LogicalUnit : ILogicalUnit, IDisposable
	{
		/// <summary>
		/// Gera o fonte da unidade lógica.
		/// </summary>
		/// <returns> O código da unidade lógica em C#.</returns>
		public virtual string ParsedCode
		{
			get
			{
				// Once built, the cached source is returned directly, and the tag lists below are
				// not rebuilt.
				if (_parsedCode != null)
					return _parsedCode;

				if (_eventTags != null)
					_eventTags.Clear();
				if (_screenTags != null)
					_screenTags.Clear();
				if (_screenTagsPropCall != null)
					_screenTagsPropCall.Clear();

				m_dLinesToUpdateEvents = new Dictionary<int,KeyValuePair<bool,List<string>>>();

				m_lParametersNames = new List<string>();
				m_lParametersTypes = new List<string>();
				m_lParametersLines = new List<int>();
				m_lParametersNames.Insert(0, "sender");
				m_lParametersTypes.Insert(0, "ILogicalUnit");
				// Each insert goes at index 0, so a rule-based unit ends up with the list "facts,
				// sender" and not "sender, facts".
				if (this is RbsLogicalUnit)
				{
					m_lParametersNames.Insert(0, "facts");
					m_lParametersTypes.Insert(0, "object");
				}
				SetParams();

				// The lists are replaced with empty ones after SetParams has used them, so the
				// parsing steps below start with no parameters.
				m_lParametersNames = new List<string>();
				m_lParametersTypes = new List<string>();
				m_lParametersLines = new List<int>();

				string code = GetFunctionFromCode(_code, false);
				code = Parse(code);

				ParseIdentifiers(code);

				_parsedCode = GetFunctionFromCode(code, true);

				_funcParams = "()";

				// Without tag expressions or service logic, only the function itself is returned,
				// with no retrieve methods added.
				if (!HasTagExpression && !_isServiceLogic)
					return _parsedCode;

				// The return type is object only while the retrieve methods are generated; it is
				// set back to void and SetParams runs again before returning.
				SetReturnType("object");

				SetExprParams();
				StringBuilder builder = new StringBuilder();
				builder.AppendLine("");
				builder.AppendLine("public ITagProperty[] " + RetrieveTagsName + _funcParams);
				builder.AppendLine("{");

				// For a G unit, each GetTagProperty call is split, and the tag name is taken from
				// the text before "[". For example, the part V[2]...) gives V; if V parses without
				// error and resolves to a DynamicVector, the call GetTagProperty("V;0", true) is
				// added. Parts with no "[", or one at position 0, are skipped.
				if (this is GLogicalUnit)
				{
					List<string> oListAux = new List<string>();
					foreach (string p in _eventTags)
					{
						if (!p.StartsWith("ViewerTagManager.GetTagProperty(\""))
							continue;

						string[] parts = p.Split("ViewerTagManager.GetTagProperty(\"", StringSplitOptions.None);
						for (int partIndex = 0; partIndex < parts.Length; ++partIndex)
						{
							string part = parts[partIndex];
							if (string.IsNullOrEmpty(part))
								continue;

							string tagName = part;
							int bracket = tagName.IndexOf("[");
							if (bracket <= 0)
								continue;
							tagName = tagName.Substring(0, bracket);

							GeneralTagEnumerator tagEnumerator = new GeneralTagEnumerator("@" + tagName, null);
							if (!tagEnumerator.MoveNext())
								continue;
							KeyValuePair<EnumTagStringErrors, string> error = tagEnumerator.Current.ErrorCode;
							if (error.Key != EnumTagStringErrors.NoError)
								continue;
							if (!(tagEnumerator.FindTag(tagEnumerator.Current) is DynamicVector))
								continue;

							string call = "ViewerTagManager.GetTagProperty(\"" + tagName + ";0\", true)";
							if (!oListAux.Contains(call))
								oListAux.Add(call);
						}
					}

					// Duplicates are dropped both among the new calls and against the existing
					// event tags.
					foreach (string call in oListAux)
						if (!_eventTags.Contains(call))
							_eventTags.Add(call);
				}

				int eventTagsCount = _eventTags.Count;
				// In the generated code, an exception stops the filling; later entries stay null
				// and the array is still returned.
				builder.AppendLine(string.Format("\tITagProperty[] props = new ITagProperty[{0}];", eventTagsCount));
				builder.AppendLine("\ttry");
				builder.AppendLine("\t{");
				for(int tagP = 0; tagP < eventTagsCount;++tagP)
					builder.AppendLine(string.Format("\tprops[{0}] = {1};", tagP, _eventTags[tagP]));
				builder.AppendLine("\t}");
				builder.AppendLine("\tcatch(Exception)");
				builder.AppendLine("\t{ }");
				builder.AppendLine("return props;");
				builder.AppendLine("}");
				builder.AppendLine("");

				// novo método para montagem da tela	////////
				if (!(this is RbsLogicalUnit))
				{
					builder.AppendLine("public ITagProperty[] " + RetrieveScreenTagsName + _funcParams);
					builder.AppendLine("{");
					int screenTagsCount = _screenTagsPropCall.Count;
					builder.AppendLine(string.Format("\tITagProperty[] props = new ITagProperty[{0}];", screenTagsCount));
					builder.AppendLine("\ttry");
					builder.AppendLine("\t{");
					for (int tagP = 0; tagP < screenTagsCount; ++tagP)
						builder.AppendLine(string.Format("\t\tprops[{0}] = {1};", tagP, _screenTagsPropCall[tagP]));
					builder.AppendLine("\t}");
					builder.AppendLine("\tcatch(Exception)");
					builder.AppendLine("\t{ }");
					builder.AppendLine("\treturn props;");
					builder.AppendLine("}");
					builder.AppendLine("");
				}

				_parsedCode += builder.ToString();

				SetReturnType("void");
				SetParams();

				return _parsedCode;
			}
		}

		protected Type CompiledObjectType
		{
			get 
			{
				// The type is read from the object the first time it is needed and then reused.
				if (_compiledObjectType == null && _compiledObject != null)
					_compiledObjectType = _compiledObject.GetType();
				return _compiledObjectType;
			}
		}

		[Browsable(false)]
		public virtual object CompiledObject
		{
			get { return _compiledObject; }
			set
			{
				_compiledObject = value;
				if (_compiledObject != null)
					_compiledObjectType = _compiledObject.GetType();
				// Clearing the cache keeps MethodInfo objects from an earlier compiled type from
				// being reused.
				if (_methods != null)
					_methods.Clear();
			}
		}

		protected Dictionary<string, MethodInfo> Methods
		{
			get
			{
				if (_methods == null)
					_methods = new Dictionary<string, MethodInfo>();
				if (CompiledObjectType != null)
				{
					// Each access tries all three names; a name whose method is not found is
					// simply absent from the dictionary.
					MethodInfo m = CompiledObjectType.GetMethod(_functionName, BindingFlags.Instance | BindingFlags.Public);
					if (!_methods.ContainsKey(_functionName) && m != null)
						_methods.Add(_functionName, m);
					m = CompiledObjectType.GetMethod(RetrieveTagsName, BindingFlags.Instance | BindingFlags.Public);
					if (!_methods.ContainsKey(RetrieveTagsName) && m != null)
						_methods.Add(RetrieveTagsName, m);
					m = CompiledObjectType.GetMethod(RetrieveScreenTagsName, BindingFlags.Instance | BindingFlags.Public);
					if (!_methods.ContainsKey(RetrieveScreenTagsName) && m != null)
						_methods.Add(RetrieveScreenTagsName, m);
				}
				return _methods;
			}
		}
	}
}
