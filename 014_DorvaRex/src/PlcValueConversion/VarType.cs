namespace PlcValueConversion
{
    /// <summary>
    /// Data types of a MELSEC point. PlcValueConverter names them Bit, Word ..., the Runtime
    /// BIT, WORD ...: each upper-case name is the same value as its twin, ASCII that of String
    /// and UNKNOWN that of ByteArray (what ParseVarType gives for an unknown name).
    /// </summary>
    public enum VarType
    {
        Bit,
        Word,
        Short,
        DWord,
        Int,
        Float,
        String,
        ByteArray,
        BIT = Bit,
        WORD = Word,
        SHORT = Short,
        DWORD = DWord,
        INT = Int,
        FLOAT = Float,
        ASCII = String,
        UNKNOWN = ByteArray
    }
}
