namespace Editors.PropertyObjects
{
    /// <summary>
    /// A property that names a file of the project (written from its caller, 005's PropertyGrid.OnOpenSourceClick,
    /// which opens SourceFile in the image editor, as it does for Graphics' GBrowser).
    /// </summary>
    public class PropEditBrowser : AbstractPropertyContainer
    {
        private string sourceFile = "";

        public string SourceFile
        {
            get { return sourceFile; }
            set
            {
                SetChanging("SourceFile");
                sourceFile = value;
                SetChanged("SourceFile");
            }
        }
    }
}
