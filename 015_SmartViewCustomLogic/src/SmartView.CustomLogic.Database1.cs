using Kernel.Tag;
using Kernel;
/*!!!!!!!!!!!!!!!!!!!!!!!!!!!!DO NOT DELETE THE COMMENT BELLOW, IT WILL BE USE TO UPDATED SCRIPT AUTOMATICALY WITH COMMAND CUSTOM LOGIC!!!!!!!!!!!!!!!!!!!!!!!!!!!!*/
//{SC_Using}
/*!!!!!!!!!!!!!!!!!!!!!!!!!!!!DO NOT DELETE THE COMMENT BELLOW, IT WILL BE USE TO UPDATED SCRIPT AUTOMATICALY WITH COMMAND CUSTOM LOGIC!!!!!!!!!!!!!!!!!!!!!!!!!!!!*/

namespace SmartView.CustomLogic
{
    /// <summary>
    /// Enable checks for the database connection and its query. Each check method is paired with a
    /// GetTags method that lists the tags it reads.
    /// </summary>
    public class Database1
    {
        public object Database1_Enable(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            // Always enabled, whatever the tag values.
            return true;
        }

        /// <summary>
        /// Empty list: Database1_Enable reads no tags, so its argument array is never used.
        /// </summary>
        public ITagProperty[] GetTagsDatabase1_Enable() { return new ITagProperty[] { }; }
        public object Database1Q1_qEnable(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return true;
        }

        /// <summary>
        /// Empty, matching Database1Q1_qEnable, which ignores its tags and always returns true.
        /// </summary>
        public ITagProperty[] GetTagsDatabase1Q1_qEnable() { return new ITagProperty[] { }; }

    }
    /*!!!!!!!!!!!!!!!!!!!!!!!!!!!!DO NOT DELETE THE COMMENT BELLOW, IT WILL BE USE TO UPDATED SCRIPT AUTOMATICALY WITH COMMAND CUSTOM LOGIC!!!!!!!!!!!!!!!!!!!!!!!!!!!!*/
    //{CompiledScriptCLASS}
    /*!!!!!!!!!!!!!!!!!!!!!!!!!!!!DO NOT DELETE THE COMMENT BELLOW, IT WILL BE USE TO UPDATED SCRIPT AUTOMATICALY WITH COMMAND CUSTOM LOGIC!!!!!!!!!!!!!!!!!!!!!!!!!!!!*/
}
