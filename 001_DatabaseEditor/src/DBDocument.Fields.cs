using System.Collections.Generic;

namespace DatabaseEditor
{
    /// <summary>
    /// The pieces name the serialized fields of DBDocument.cs (_varName, _supportMS, _queries) under
    /// other names as well; each of these names is the same field.
    /// </summary>
    public partial class DBDocument
    {
        private ref string _VarName => ref _varName;
        private ref string varName => ref _varName;
        private ref bool _SupportMS => ref _supportMS;
        private ref Dictionary<string, DBQuery> queries => ref _queries;
        private ref Dictionary<string, DBQuery> _Queries => ref _queries;
    }
}
