/*
 * Holds one error entry as six settable fields (description, file, line, timestamp, path and an
 * untyped object) and sets them all to null on Dispose.
 */
using System;
using System.Windows;

namespace OutputTabs
{
    public class ErrorDataSet : IDisposable
    {
        string mDescription;
        string mFile;
        string mLine;
        object mObject;
        string mTimeStamp;   
        string mFilePath;


        public string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        public string File
        {
            get { return mFile; }
            set { mFile = value; }
        }

        /// <summary>
        /// The line number is kept as text, so no numeric range is checked.
        /// </summary>
        public string Line
        {
            get { return mLine; }
            set { mLine = value; }
        }

        public object Object
        {
            get { return mObject; }
            set { mObject = value; }
        }

        public string TimeStamp
        {
            get { return mTimeStamp; }
            set { mTimeStamp = value; }
        }

        public string FilePath
        {
            get { return mFilePath; }
            set { mFilePath = value; }
        }

        /// <summary>
        /// This only nulls the fields, so getters called afterwards return null and the setters can
        /// fill the instance again.
        /// </summary>
        public void Dispose()
        {           
            mDescription = null;
            mFile = null;
            mLine = null;
            mObject = null;
            mTimeStamp = null;            
            mFilePath = null;
        }

    }
}
