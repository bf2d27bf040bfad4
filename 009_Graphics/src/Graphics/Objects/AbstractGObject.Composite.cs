namespace Graphics.Objects
{
    /// <summary>
    /// AbstractGObject members the composite slice's files call and no piece declares.
    /// </summary>
    public abstract partial class AbstractGObject
    {
        /// <summary>
        /// Style text a user object adds to the web export of an object of its template (the scale the
        /// user object's size gives it); the check box puts it in its style.
        /// </summary>
        public string TemplateHTMLModifier { get; set; } = "";
    }
}
