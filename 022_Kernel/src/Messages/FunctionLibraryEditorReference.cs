/*
 * Describes a function library location as a data contract whose signature, real file, line and
 * last flag all take part in equality and hashing. The short constructor sets an empty file and
 * line -1, and the long one chains to it and then overwrites those values.
 */
using System;
using System.Runtime.Serialization;

namespace Kernel.Messages
{
	[DataContract( Name = nameof( FunctionLibraryEditorReference ),
		Namespace = "Kernel.Messages" )]
	public class FunctionLibraryEditorReference : EditorReference
	{
		[DataMember( Name = "Signature" )]
		public string m_sSignature;
		[DataMember( Name = "RealFile" )]
		public string m_sRealFile;
		[DataMember( Name = "Line" )]
		public int m_iLine;
		[DataMember( Name = "IsLast" )]
		public bool m_bIsLast;

		public FunctionLibraryEditorReference( string signature )
		{
			m_sSignature = signature;
			m_sRealFile = "";
			// -1 marks that no line is known yet.
			m_iLine = -1;
		}

		public FunctionLibraryEditorReference( string signature,
			string realFile, int line, bool isLast = false )
		: this( signature )
		{
			m_sRealFile = realFile;
			m_iLine = line;
			m_bIsLast = isLast;
		}

		public override bool Equals( object obj )
		{
			if( obj == null )
				return false;

			FunctionLibraryEditorReference other = obj as FunctionLibraryEditorReference;
			if( other == null )
				return false;

			// Strings are compared with culture-sensitive CompareTo, matching the CurrentCulture
			// comparer used in GetHashCode, so equal objects get equal hashes.
			if( m_iLine.CompareTo( other.m_iLine ) == 0 &&
				m_sSignature.CompareTo( other.m_sSignature ) == 0 &&
				m_sRealFile.CompareTo( other.m_sRealFile ) == 0 &&
				m_bIsLast.CompareTo( other.m_bIsLast ) == 0 )
				return true;

			return false;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hash = m_iLine.GetHashCode();
				hash = hash * 31 + m_bIsLast.GetHashCode();
				// A null string is skipped rather than mixed into the hash.
				if( m_sSignature != null )
					hash = hash * 31 + StringComparer.CurrentCulture.GetHashCode( m_sSignature );
				if( m_sRealFile != null )
					hash = hash * 31 + StringComparer.CurrentCulture.GetHashCode( m_sRealFile );
				return hash;
			}
		}
	}
}
