/*
 * Clones object graphs by serializing them with protobuf-net and reading them back, while letting
 * attributed fields bypass the serializer. Before serializing, Mapping.BuildRoots walks the
 * source's reference-type fields. It records the values of fields marked CloneByReference or
 * CloneShallow and sets those fields to null on the source so the serializer does not write them,
 * and it suspends callbacks on values implementing ICloneSerializeCallback. After deserializing,
 * each Mapping's RestoreFrom puts stored values back on the source, gives the clone the shared
 * reference or a shallow collection copy, then resumes callbacks and raises OnDeserialized.
 * ShallowClone and ShallowMerge instead copy every instance field, inherited ones included, by
 * reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ProtoBuf;

namespace WPFHelpers.Utils
{
	/// <summary>
	/// Holds only static members and nested types.
	/// </summary>
	public abstract class ObjectProducer
	{
		/// <summary>
		/// Attribute lookup result for one declaring type: Fields holds CloneByReference fields,
		/// NoClone holds CloneShallow fields and NoCloneNames holds names of NonSerialized fields;
		/// each is null when the type has no such field.
		/// </summary>
		private class FieldCacheEntry
		{
			private IEnumerable<FieldInfo> Fields;
			private IEnumerable<FieldInfo> NoClone;
			private IEnumerable<string> NoCloneNames;

			public IEnumerable<FieldInfo> GetAttributedFields()
			{
				return Fields;
			}

			public IEnumerable<FieldInfo> GetMarkedFields()
			{
				return NoClone;
			}

			public IEnumerable<string> GetFieldNames()
			{
				return NoCloneNames;
			}

			public FieldCacheEntry(IEnumerable<FieldInfo> fields, IEnumerable<FieldInfo> noCloneFields, IEnumerable<string> noCloneStrings)
			{
				Fields = fields;
				NoClone = noCloneFields;
				NoCloneNames = noCloneStrings;
			}

			/// <summary>
			/// Shared entry for types with none of the three attributes, so GetObjectNode caches it
			/// instead of allocating one per type; it is typed as object, hence the cast where it
			/// is used.
			/// </summary>
			public static readonly object Empty = new FieldCacheEntry(null, null, null);
		}

		/// <summary>
		/// One node of the walk over a source object's graph: it records where a value sits (a
		/// field on an owner, a list index or a dictionary key), how restore must treat it, and
		/// child nodes for values reached through it.
		/// </summary>
		private class Mapping
		{
			private FieldInfo field;
			private bool isCallbackHost;
			private object value;
			/// <summary>
			/// Set for CloneByReference fields and for repeated references; restore writes the
			/// stored value into both owners.
			/// </summary>
			private bool doNotTouch;
			/// <summary>
			/// Set for CloneShallow fields; restore gives the clone a new collection holding the
			/// same items.
			/// </summary>
			private bool isMarked;
			private object key;
			/// <summary>
			/// Position in the owning list, or -1 when the node is a field or a dictionary entry.
			/// </summary>
			private int memberIndex;
			private List<Mapping> nested;
			/// <summary>
			/// False only for NonSerialized fields carrying neither clone attribute; the parent
			/// drops such nodes.
			/// </summary>
			private bool hasContent;
			private static Dictionary<Type, IEnumerable<FieldInfo>> serializedFields = new Dictionary<Type, IEnumerable<FieldInfo>>();

			public FieldInfo GetField()
			{
				return field;
			}

			public void SetField(FieldInfo newField)
			{
				field = newField;
			}

			public bool IsCallbackHost()
			{
				return isCallbackHost;
			}

			public void SetIsCallbackHost(bool newIsCallbackHost)
			{
				isCallbackHost = newIsCallbackHost;
			}

			public object GetValue2()
			{
				return value;
			}

			public void SetValue2(object newValue)
			{
				value = newValue;
			}

			public bool IsDoNotTouch()
			{
				return doNotTouch;
			}

			public void SetDoNotTouch(bool newDoNotTouch)
			{
				doNotTouch = newDoNotTouch;
			}

			public bool IsMarked()
			{
				return isMarked;
			}

			public void SetIsMarked(bool newIsMarked)
			{
				isMarked = newIsMarked;
			}

			public object GetKey()
			{
				return key;
			}

			public void SetKey(object newKey)
			{
				key = newKey;
			}

			public int GetIndex()
			{
				return memberIndex;
			}

			public void SetIndex(int newIndex)
			{
				memberIndex = newIndex;
			}

			public List<Mapping> GetChildren()
			{
				return nested;
			}

			public void SetChildren(List<Mapping> newChildren)
			{
				nested = newChildren;
			}

			public bool HasContent()
			{
				return hasContent;
			}

			public void SetHasContent(bool newHasContent)
			{
				hasContent = newHasContent;
			}

			/// <summary>
			/// Every node starts with an empty child list, so GetChildren does not return null for
			/// nodes built here.
			/// </summary>
			private Mapping()
			{
				SetChildren(new List<Mapping>());
			}

			/// <summary>
			/// Builds the node for oldValue, found in a field of newObj, at list index row, or
			/// under dictionary key memberContainer, and walks into it. objectSet holds every
			/// object already reached in this walk, so each is descended into once; lookups use the
			/// objects' own Equals and GetHashCode.
			/// </summary>
			public Mapping(Dictionary<object, bool> objectSet, object newObj, FieldInfo field, object oldValue, object memberContainer, int row)
				: this()
			{
				SetHasContent(true);
				// oldValue is non-null here because every caller checks it before constructing.
				Type oldValueType = oldValue.GetType();
				SetIndex(row);
				SetKey(memberContainer);
				SetField(field);

				bool handled = true;
				// List elements and dictionary values keep only their value and position; their
				// own fields are not walked.
				if(GetIndex() >= 0 || GetKey() != null)
				{
					SetValue2(oldValue);
					handled = false;
				}
				else
				{
					// Attributes are read from the type declaring the field, matching
					// GetObjectNode's DeclaredOnly lookup.
					FieldCacheEntry n = GetObjectNode(field.DeclaringType);
					SetDoNotTouch(n.GetAttributedFields() != null && n.GetAttributedFields().Contains(field));
					SetIsMarked(n.GetMarkedFields() != null && n.GetMarkedFields().Contains(field));
					// A NonSerialized field with neither clone attribute is left as it is: the
					// node has no content and no callback is suspended for it.
					if(!IsDoNotTouch() && !IsMarked() && n.GetFieldNames() != null && n.GetFieldNames().Contains(field.Name))
					{
						SetHasContent(false);
						return;
					}

					// The value's callbacks stay suspended until RestoreFrom or RestoreSourceOnly
					// resumes them after restoring.
					SetIsCallbackHost(typeof(ICloneSerializeCallback).IsAssignableFrom(oldValueType));
					if(IsCallbackHost())
						((ICloneSerializeCallback)oldValue).SuspendDeserializationCallback();

					// Nulling the source field keeps the serializer from writing this value, which
					// is held here for restore. An enumerable CloneShallow field takes the
					// identical path in the branch below.
					if(IsDoNotTouch() || (IsMarked() && !(oldValue is IEnumerable)))
					{
						SetValue2(oldValue);
						field.SetValue(newObj, null);
						handled = false;
					}
					else
					{
						IEnumerable enumObj = oldValue as IEnumerable;
						if(enumObj != null)
						{
							if(IsMarked())
							{
								SetValue2(oldValue);
								field.SetValue(newObj, null);
								handled = false;
							}
							else
							{
								// For a plain list there is one child per element whose runtime
								// type passes CanProcess; e.g. the list [a, null, "x"] yields a
								// child only for index 0.
								IList list = enumObj as IList;
								if(list != null)
								{
									for(int i = 0; i < list.Count; ++i)
									{
										object o = list[i];
										if(o != null && CanProcess(o.GetType()))
										{
											Mapping Nested = new Mapping(objectSet, null, null, o, null, i);
											if(Nested.HasContent())
												GetChildren().Add(Nested);
										}
									}
									handled = false;
								}
								else
								{
									// An enumerable that is neither a list nor a dictionary leaves
									// handled true and is walked through its fields like any other
									// object.
									IDictionary dictionary = enumObj as IDictionary;
									if(dictionary != null)
									{
										foreach(DictionaryEntry kvp in dictionary)
										{
											if(kvp.Value != null && CanProcess(kvp.Value.GetType()))
											{
												Mapping Nested = new Mapping(objectSet, null, null, kvp.Value, kvp.Key, -1);
												if(Nested.HasContent())
													GetChildren().Add(Nested);
											}
										}
										handled = false;
									}
								}
							}
						}
					}
				}
				if(handled)
				{
					foreach(FieldInfo f in GetSerializedFields(oldValueType))
					{
						object o = f.GetValue(oldValue);
						if(o != null)
						{
							bool existed;
							// An object reached a second time gets a leaf node instead of another
							// walk, which also stops cycles; that leaf restores the source-side
							// value into both owners.
							if(!objectSet.TryGetValue(o, out existed))
							{
								objectSet.Add(o, true);
								Mapping Nested = new Mapping(objectSet, oldValue, f, o, null, -1);
								if(Nested.HasContent())
									GetChildren().Add(Nested);
							}
							else
								GetChildren().Add(new Mapping(oldValue, f, o));
						}
					}
				}
				SetHasContent(HasContent() | (IsDoNotTouch() || IsMarked() || (GetChildren().Count > 0)));
			}

			/// <summary>
			/// Leaf node for an object already reached in the walk: DoNotTouch with the stored
			/// value and no children.
			/// </summary>
			public Mapping(object newObj, FieldInfo field, object oldValue)
				: this()
			{
				SetHasContent(true);
				SetDoNotTouch(true);
				SetValue2(oldValue);
				SetField(field);
			}

			/// <summary>
			/// The cached value is a deferred LINQ query, so listing and filtering the fields run
			/// again on each enumeration.
			/// </summary>
			private static IEnumerable<FieldInfo> GetSerializedFields(Type type)
			{
				IEnumerable<FieldInfo> set;
				if(!serializedFields.TryGetValue(type, out set))
				{
					set = GetFields(type).Where((qf) => CanProcess(qf.FieldType));
					serializedFields.Add(type, set);
				}
				return set;
			}
			/// <summary>
			/// Only reference types other than object and string pass. For fields the declared type
			/// is tested, so a field declared as object is skipped whatever it holds; for list
			/// elements and dictionary values the runtime type is tested.
			/// </summary>
			private static bool CanProcess(System.Type type)
			{
				if(!type.IsValueType)
				{
					if(type != typeof(object))
						if(type != typeof(string))
							return true;
				}
				return false;
			}

			/// <summary>
			/// The root goes into objectSet first, so a field pointing back at it gets a leaf node.
			/// Building the roots nulls attributed fields on obj, so it must run before
			/// serializing, and RestoreFrom must follow.
			/// </summary>
			public static List<Mapping> BuildRoots(object obj)
			{
				List<Mapping> mapping = new List<Mapping>();
				System.Type type = obj.GetType();
				Dictionary<object, bool> objectSet = new Dictionary<object, bool>();
				objectSet.Add(obj, true);
				foreach(FieldInfo f in GetSerializedFields(type))
				{
					object vObj = f.GetValue(obj);
					if(vObj != null)
					{
						bool existed;
						if(!objectSet.TryGetValue(vObj, out existed))
						{
							objectSet.Add(vObj, true);
							Mapping New = new Mapping(objectSet, obj, f, vObj, null, -1);
							if(New.HasContent())
								mapping.Add(New);
						}
						else
							mapping.Add(new Mapping(obj, f, vObj));
					}
				}

				return mapping;
			}

			/// <summary>
			/// target is the source-side owner and final is the clone-side owner. If the clone side
			/// is null, only the source side and its children are restored.
			/// </summary>
			public void RestoreFrom(object target, object final)
			{
				if(final == null)
				{
					RestoreSourceOnly(target);
					return;
				}
				object oldv = null;
				object newValue = null;
				// Both sides get the stored reference, so the clone shares this object with the
				// source.
				if(IsDoNotTouch())
				{
					newValue = GetValue2();
					oldv = GetValue2();
					GetField().SetValue(final, GetValue2());
					GetField().SetValue(target, GetValue2());
				}
				else if(IsMarked())
				{
					oldv = GetValue2();
					// A collection type needs a parameterless constructor, or CreateInstanceOf
					// throws. If the value is neither a list nor a dictionary, the reference is
					// shared.
					newValue = oldv is IEnumerable ? ObjectProducer.CreateInstanceOf(oldv.GetType()) : oldv;
					IList newv_list = newValue as IList;
					if(newv_list != null)
					{
						foreach(object o in (IList)oldv)
							newv_list.Add(o);
					}
					else
					{
						IDictionary newv_dic = newValue as IDictionary;
						if(newv_dic != null)
						{
							foreach(DictionaryEntry kvp in (IDictionary)oldv)
								newv_dic.Add(kvp.Key, kvp.Value);
						}
						else
							newValue = oldv;
					}
					GetField().SetValue(final, newValue);
					GetField().SetValue(target, oldv);
				}
				else if(GetIndex() >= 0)
				{
					// Element nodes only locate the matching element on each side for their
					// children and callbacks; nothing is written back.
					IList oldv_list = target as IList;
					IList newv_list = final as IList;
					oldv = oldv_list[GetIndex()];
					newValue = newv_list[GetIndex()];
				}
				else if(GetKey() != null)
				{
					IDictionary oldv_dic = target as IDictionary;
					IDictionary newv_dic = final as IDictionary;
					oldv = oldv_dic[GetKey()];
					newValue = newv_dic[GetKey()];
				}
				else
				{
					// Plain fields were filled on the clone by the serializer, so both values are
					// only read to pass down to the children.
					newValue = GetField().GetValue(final);
					oldv = GetField().GetValue(target);
				}

				// Children are restored before callbacks resume, so OnDeserialized sees restored
				// fields.
				if(GetChildren() != null && GetChildren().Count > 0)
				{
					foreach(Mapping m in GetChildren())
						m.RestoreFrom(oldv, newValue);
				}

				if(IsCallbackHost())
				{
					ICloneSerializeCallback d2 = oldv as ICloneSerializeCallback;
					ICloneSerializeCallback d3 = newValue as ICloneSerializeCallback;
					if(d2 != null)
					{
						d2.ResumeDeserializationCallback();
						d2.OnDeserialized();
					}
					// The reference check avoids raising OnDeserialized twice when both sides hold
					// the same object, as after a DoNotTouch restore.
					if(d3 != null && !ReferenceEquals(d2, d3))
					{
						d3.ResumeDeserializationCallback();
						d3.OnDeserialized();
					}
				}
			}

			/// <summary>
			/// Used after a failed serialization: puts the nulled fields back on the source and
			/// resumes suspended callbacks without touching any clone.
			/// </summary>
			private void RestoreSourceOnly(object target)
			{
				object oldv;
				if(IsDoNotTouch() || IsMarked())
				{
					oldv = GetValue2();
					GetField().SetValue(target, oldv);
				}
				else if(GetIndex() >= 0)
					oldv = ((IList)target)[GetIndex()];
				else if(GetKey() != null)
					oldv = ((IDictionary)target)[GetKey()];
				else
					oldv = GetField().GetValue(target);
				foreach(Mapping m in GetChildren())
					m.RestoreSourceOnly(oldv);
				ICloneSerializeCallback d2 = oldv as ICloneSerializeCallback;
				if(IsCallbackHost() && d2 != null)
				{
					d2.ResumeDeserializationCallback();
					d2.OnDeserialized();
				}
			}
		}

		/// <summary>
		/// Attribute cache keyed by the type's full name, filled by GetObjectNode.
		/// </summary>
		static Dictionary<string, FieldCacheEntry> objectNodes = new Dictionary<string, FieldCacheEntry>();
		/// <summary>
		/// DeclaredOnly stops inherited fields being listed twice, since GetFields walks base types
		/// itself.
		/// </summary>
		private static BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

		/// <summary>
		/// Yields the type's own fields, then those of each base type up to System.Object, so
		/// private inherited fields are included; e.g. for B deriving from A, B's fields come
		/// first, then A's.
		/// </summary>
		static IEnumerable<FieldInfo> GetFields(Type t)
		{
			FieldInfo[] f = t.GetFields(bindingFlags);
			foreach(FieldInfo qf in f)
				yield return qf;
			Type baseType = t.BaseType;
			if(baseType != null)
				foreach(FieldInfo qf in GetFields(baseType))
					yield return qf;
		}

		/// <summary>
		/// Reads the CloneByReference, CloneShallow and NonSerialized fields declared directly on
		/// the type; one field can appear in more than one list.
		/// </summary>
		static FieldCacheEntry GetObjectNode(Type type)
		{
			FieldCacheEntry n;
			if(!objectNodes.TryGetValue(type.FullName, out n))
			{
				List<FieldInfo> fields = null;
				List<FieldInfo> noCloneFields = null;
				List<string> nonClone = null;
				bool addNoClone = false;
				FieldInfo[] f = type.GetFields(bindingFlags);
				foreach(FieldInfo qf in f.Where((qf) => qf.GetCustomAttributes(typeof(CloneByReferenceAttribute), false).Length > 0))
				{
					addNoClone = true;
					if(fields == null)
						fields = new List<FieldInfo>();
					fields.Add(qf);
				}
				foreach(FieldInfo qf in f.Where((qf) => qf.GetCustomAttributes(typeof(CloneShallowAttribute), false).Length > 0))
				{
					addNoClone = true;
					if(noCloneFields == null)
						noCloneFields = new List<FieldInfo>();
					noCloneFields.Add(qf);
				}
				foreach(FieldInfo qf in f.Where((qf) => qf.GetCustomAttributes(typeof(NonSerializedAttribute), false).Length > 0))
				{
					addNoClone = true;
					if(nonClone == null)
						nonClone = new List<string>();
					nonClone.Add(qf.Name);
				}
				n = addNoClone ? new FieldCacheEntry(fields, noCloneFields, nonClone) : (FieldCacheEntry)FieldCacheEntry.Empty;
				objectNodes.Add(type.FullName, n);
			}
			return n;
		}

		/// <summary>
		/// The root's callback is suspended only around Serialize; if Serialize throws, the source
		/// is restored and the exception rethrown. After deserializing, the mappings repair both
		/// sides, then the clone's callback is resumed and OnDeserialized raised, while the source
		/// root is only resumed.
		/// </summary>
		public static T CloneByBinarySerialize<T>(T obj) where T : class
		{
			Type t = obj.GetType();

			List<Mapping> mapping = Mapping.BuildRoots(obj);
			using(MemoryStream stream = new MemoryStream())
			{
				ICloneSerializeCallback cs = obj as ICloneSerializeCallback;
				bool suspended = cs != null;
				if(suspended)
					cs.SuspendDeserializationCallback();
				try
				{
					Serializer.Serialize(stream, obj);
				}
				catch
				{
					if(suspended)
						cs.ResumeDeserializationCallback();
					foreach(Mapping m in mapping)
						m.RestoreFrom(obj, null);
					throw;
				}
				if(suspended)
					cs.ResumeDeserializationCallback();

				stream.Position = 0;
				T output = Serializer.Deserialize<T>(stream);
				// Until this runs, attributed fields on the source are still null and the clone
				// lacks them.
				foreach(Mapping m in mapping)
					m.RestoreFrom(obj, output);
				if(suspended)
				{
					cs = output as ICloneSerializeCallback;
					cs.ResumeDeserializationCallback();
					cs.OnDeserialized();
				}

				return output;
			}
		}

		/// <summary>
		/// Looks up a parameterless constructor, public or not, and throws
		/// InvalidOperationException when there is none.
		/// </summary>
		private static object CreateInstanceOf(Type type)
		{
			ConstructorInfo ctor = type.GetConstructor(bindingFlags, null, Type.EmptyTypes, null);
			if(ctor == null)
				throw new InvalidOperationException(
					string.Format(
						"The object can't be cloned, {0} doesn't have a parameter-less constructor",
						type.FullName)
					);

			return ctor.Invoke(null);
		}

		/// <summary>
		/// Creates an instance of obj's runtime type and copies every instance field into it, so
		/// referenced objects are shared between the two.
		/// </summary>
		public static T ShallowClone<T>(T obj) where T : class
		{
			Type type = obj.GetType();
			T output = (T)CreateInstanceOf(type);
			foreach(System.Reflection.FieldInfo field in GetFields(type))
				field.SetValue(output, field.GetValue(obj));
			return output;
		}

		/// <summary>
		/// Copies every field of obj's runtime type from source into obj; source must be of that
		/// type or derived from it, or reflection throws ArgumentException.
		/// </summary>
		public static void ShallowMerge<T>(T obj, T source) where T : class
		{
			foreach(FieldInfo field in GetFields(obj.GetType()))
				field.SetValue(obj, field.GetValue(source));
		}
	}
}
