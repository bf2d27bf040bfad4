/*
 * Holds a list of objects together with a title string, and serializes both as a data contract
 * under the names "List" and "Title". Disposing empties the list, disposing each IDisposable
 * element first, then clears the title; later calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Graphics.Objects
{
    [DataContract(Name = "CellHelper", Namespace = "Graphics.Objects")]
    public class CellHelper:IDisposable
    {
        [DataMember(Name = "List")]
        private List<Object> list;
        [DataMember(Name = "Title")]
        private String title;

        /// <summary>
        /// Not a data member; it makes Dispose return at once on a second call.
        /// </summary>
        private bool disposed = false;


        [OnDeserialized]
        private void OnDeserialized(StreamingContext ctx)
        {
           
        }

        public CellHelper(List<Object> list, String title)
        {
            List = list;
            Title = title;
        }


        public List<Object> List
        {
            get { return list; }
            set { list = value; }
        }

       public String Title
        {
            get { return title; }
            set
            {
                title = value;
            }

        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Elements are removed from the front one at a time, so each is disposed before it leaves
        /// the list. The list object itself is kept and only emptied, so any other holder of it
        /// sees it empty.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {
                if (list != null)
                {
                    while (list.Count > 0)
                    {
                        if (list[0] is IDisposable)
                            ((IDisposable)list[0]).Dispose();
                        list.RemoveAt(0);
                    }
                }
                title = null;
            }
            disposed = true;
        }
    }
}
