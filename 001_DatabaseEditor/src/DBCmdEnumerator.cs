/*
 * Splits a command string on "$$" and yields each piece as an ICmdItem. If a piece's leading word,
 * which runs up to the first separator character, is a key in the static table, the item takes
 * that parameter type and the word is cut off. Any other piece is kept whole with type None. The
 * constructor calls Reset, so enumeration starts before the first piece.
 */
using System;
using System.Collections.Generic;

namespace DatabaseEditor
{
    public class DBCmdEnumerator : IEnumerator<ICmdItem>, IDisposable
    {
        string[] splits;
        ICmdItem iter;
        static Dictionary<string, DBParamType> fromdbel;

        static DBCmdEnumerator()
        {
            fromdbel = new Dictionary<string, DBParamType>();

            fromdbel.Add("key", DBParamType.Key);
            fromdbel.Add("val", DBParamType.Value);
            fromdbel.Add("qual", DBParamType.Quality);
            fromdbel.Add("ts", DBParamType.TimeStamp);
            fromdbel.Add("valval", DBParamType.ValueValue);
            fromdbel.Add("valts", DBParamType.TimeStampValue);
            fromdbel.Add("valkey", DBParamType.KeyValue);
            fromdbel.Add("valqual", DBParamType.QualityValue);
            fromdbel.Add("tb", DBParamType.Table);
        }

        public DBCmdEnumerator(string cmd)
        {
            // StringSplitOptions.None keeps empty pieces. For example, "$$key x" gives "" and "key
            // x", and the empty first piece comes out as a None item.
            splits = cmd.Split(new string[] { "$$" }, StringSplitOptions.None);
            Reset();
        }


        #region IEnumerator<ICmdItem> Members

        public ICmdItem Current
        {
            get { return iter; }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {

        }

        #endregion

        #region IEnumerator Members

        object System.Collections.IEnumerator.Current
        {
            get { return iter; }
        }

        int i;
        public bool MoveNext()
        {
            // Past the end, Current still returns the last item; before the first call it is null.
            i++;
            if (i >= splits.Length)
                return false;

            // to is -1 when no separator occurs and 0 when the piece starts with one; both cases
            // fall back to the whole piece as the word. For example, "val, x" gives s = "val" and
            // the Value item ", x".
            int to = splits[i].IndexOfAny(new char[] { ' ', ',', '\n', '\r', '<', '>', '=', '-', '+', '@', ')', '(', '*', '%', ']', '[', '`' });
            if (to <= 0) to = splits[i].Length;
            string s = splits[i].Substring(0, to);
            if (fromdbel.ContainsKey(s))
                iter = new CmdItem(splits[i].Substring(s.Length), fromdbel[s]);
            else iter = new CmdItem(splits[i], DBParamType.None);
            return true;
        }

        public void Reset()
        {
            i = -1;
        }

        class CmdItem : ICmdItem
        {
            object general;
            DBParamType type;

            public CmdItem(string e, DBParamType o)
            {
                general = e;
                type = o;
            }

            #region ICmdItem Members

            public string CmdFraction
            {
                get { return (string)general; }
            }

            public DBParamType Type
            {
                get { return type; }
            }

            #endregion
        }

        #endregion
    }
}
