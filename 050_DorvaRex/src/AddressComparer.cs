using System;
using System.Collections.Generic;

namespace DorvaRex
{
    public class AddressComparer : IComparer<string>
    {
        public int Compare(string s1, string s2)
        {
            int n1, n2;
            if(int.TryParse(s1, out n1))
            {
                if (int.TryParse(s2, out n2))
                    return n1.CompareTo(n2);
                return -1;
            }
            if (int.TryParse(s2, out n2))
                return 1;
            
            // Used when neither address is an integer; culture-sensitive text order puts
            // "10a" before "9a".
            return s1.CompareTo(s2);
        }
        
    }
}
