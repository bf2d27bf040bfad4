using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using RuleBasedSystemEditor.Helpers;

namespace RuleBasedSystemEditor.Properties
{
    /// <summary>
    /// This class defines a single variable/value assertion.
    /// </summary>
    public class AssertionValue
    {
        /// <summary>
        /// Held by reference, not copied: changes the caller makes to the dictionary afterwards
        /// show up in this assertion.
        /// </summary>
        private Dictionary<String, String> fVariables;
        private String fText;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="variables">The variables to check for a value.</param>
        public AssertionValue( Dictionary<String, String> variables )
            : this( variables, "" )
        {
        }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="variables">The variables to check for a value.</param>
        /// <param name="text">The value to check against.</param>
        public AssertionValue(Dictionary<String, String> variables, String text)
        {
            this.fVariables = variables;
            this.fText = text;
        }

        /// <summary>
        /// Returns or sets the variables of this assertion.
        /// </summary>
        public Dictionary<String, String> Variables
        {
            get { return this.fVariables; }
            set { this.fVariables = value; }
        }
        
        /// <summary>
        /// Get or set the value text of this assertion.
        /// </summary>
        public String Text
        {
            get{ return this.fText; }
            set{ this.fText = value; }
        }

        /// <summary>
        /// Are the contents of the specified instance the same?
        /// </summary>
        public bool Equals(AssertionValue obj)
        {
            // A null argument is never equal, so a null instance cannot be matched.
            if (obj == null)
                return false;
            // Dictionary contents are compared through RbsHelper, so two separate dictionaries
            // with the same contents can still count as equal. Text uses string value equality,
            // where null matches only null.
            if (!RbsHelper.CompareDictionaries(this.Variables, obj.Variables)
                || this.Text != obj.Text)
                return false;
            return true;
        }
    }
}
