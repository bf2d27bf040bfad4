using System.Runtime.Serialization;

namespace Kernel.Tag
{
    /// <summary>
    /// Value type of a tag or of a tag property. The code names the five types in several
    /// spellings (Float/Real/Double, Boolean/Bool, DateTime/Date, Integer/Int); the other
    /// spellings are the same values. Files store the first name of each value.
    /// </summary>
    [DataContract(Name = "EnumTagType", Namespace = "Kernel.Tag")]
    public enum EnumTagType
    {
        [EnumMember] Integer = 0,
        [EnumMember] Float = 1,
        [EnumMember] Boolean = 2,
        [EnumMember] DateTime = 3,
        [EnumMember] String = 4,

        Int = Integer,
        INT = Integer,
        INTEGER = Integer,
        TagNumericInt = Integer,

        Real = Float,
        REAL = Float,
        FLOAT = Float,
        Double = Float,
        DOUBLE = Float,
        TYPE_FLOAT = Float,
        TagNumericDouble = Float,
        DoubleFloat = Float,

        Bool = Boolean,
        BOOL = Boolean,

        Date = DateTime,
        DATETIME = DateTime,

        STRING = String,
    }
}
