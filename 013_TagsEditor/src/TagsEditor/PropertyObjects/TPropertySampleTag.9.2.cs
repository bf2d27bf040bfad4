namespace TagsEditor.PropertyObjects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Editors.PropertyObjects;
    using ConfigSuite.AttributeHelper;
    using Kernel.Helpers;

    public partial class TPropertySampleTag : TProperty, ICommonObject
    {
        #region IDisposable Members

        #endregion
    }
}
