/*
 * Implements IFact as a fact whose Type is always "Assertion", holding a freely settable tag and
 * exposing its ColumnInfo list through a getter.
 */
using System;
using System.Collections.Generic;
using Kernel.RuleBasedSystem;
using Kernel.Helpers;


namespace RuleBasedSystemEditor.Helpers
{
    public class AssertionAutoComplete : IFact
    {
        readonly List<ColumnInfo> _columnInfos;
        public List<ColumnInfo> ColumnInfos => _columnInfos;
        public string Type => "Assertion";
        string _tag;
        public string Tag 
        {
            get => _tag;
            set
            {
                // Any value, including null or empty, is stored unchanged.
                _tag = value;
            }
        }
        public void Dispose(bool disposing)
        {

        }
    }
}
