using System;
using System.Collections.Generic;

namespace Kernel.Alarm
{
    public class AlarmHistFilter : IDisposable
    {
        private int limit;
        private int offset;
        private string sortProperty;
        private string sortDirection;
        private Dictionary<string, List<object>> filters;
        private Dictionary<string, List<string>> tagsGroup;

        public int Limit { get { return limit; } set { limit = value; } }
        public int Offset { get { return offset; } set { offset = value; } }
        public string SortProperty { get { return sortProperty; } set { sortProperty = value; } }
        public string SortDirection { get { return sortDirection; } set { sortDirection = value; } }
        public Dictionary<string, List<object>> Filters { get { return filters; } set { filters = value; } }
        public Dictionary<string, List<string>> TagsGroup { get { return tagsGroup; } set { tagsGroup = value; } }

        public AlarmHistFilter(int limit)
        {
            // TagsGroup is not created here and stays null until assigned, so callers must check
            // it before use.
            this.Limit = limit;
            this.Offset = 0;
            this.SortProperty = "";
            this.SortDirection = "";
            // Filter keys match case-insensitively, so "Severity" and "severity" name the same
            // entry; a dictionary assigned later through the Filters setter keeps whatever
            // comparer it was built with.
            this.Filters = new Dictionary<string, List<object>>(StringComparer.OrdinalIgnoreCase);
        }

        #region IDisposable

        /// <summary>Finalizes an instance of the <see cref="AlarmHistFilter" /> class.</summary>
        ~AlarmHistFilter() => this.Dispose(false);

        /// <summary>Releases all resources used by this <see cref="AlarmHistFilter" /> class.</summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        // To detect redundant calls
        private bool disposedValue;
        /// <summary>Releases the managed and optionally the unmanaged resources used by the <see cref="AlarmHistFilter" /> class.</summary>
        /// <param name="disposing">Releases both managed and unmanaged resources; <see langword="false" /> releases only the unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose call returns here, so clearing runs at most once.
            if (this.disposedValue)
                return;
            // When called from the finalizer, disposing is false and only the flag is set; no
            // managed fields are touched then.
            if (disposing)
            {
                // dispose managed state (managed objects); 
                this.SortProperty = null;
                this.SortDirection = null;
                if (this.Filters != null)
                {
                    // Clearing before dropping the reference also empties the dictionary for
                    // anyone else still holding it through the Filters getter.
                    this.Filters.Clear();
                    this.Filters = null;
                }
                if (this.TagsGroup != null)
                    this.TagsGroup.Clear();
                this.TagsGroup = null;
            }
            this.disposedValue = true;
        }
        #endregion
    }
}
