/*
 * Holds the assembly, type, path and name strings of one .NET control entry and a browseable flag,
 * and derives a display header from them.
 */
using System;

namespace Graphics
{
    public class NetControlItem
    {
        private string assembly;
        private string type;
        private string path;
        private string name;
        private bool isBrowseable;
        public string Assembly
        {
            get => assembly;
            set { assembly = value; }
        }
        public string Type
        {
            get => type;
            set { type = value;}
        }
        public string Name
        {
            get => name;
            set => name = value;
        }
        public string Path
        {
            get => path;
            set { path = value;}
        }
        public bool IsBrowseable
        {
            get => isBrowseable;
            set { isBrowseable = value;}
        }

        /// <summary>
        /// Header is Name when IsBrowseable is true and Assembly otherwise; it is worked out on
        /// every read, so later setter calls change it.
        /// </summary>
        public string Header => IsBrowseable ? Name : Assembly;
    }
}
