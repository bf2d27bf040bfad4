/*
 * Supplies values for tunneling items through pairs of methods: each GetTags method builds the tag
 * properties a value reads, and the method with the same name minus the GetTags prefix returns the
 * first entry's ValueScript from the array it is given. Enable takes no tags and returns true
 * whatever it is passed.
 */
using Kernel.Tag;

namespace SmartView.CustomLogic
{
    public class TunSiemensSQLServer
    {
        /// <summary>
        /// Ignores its argument, so it also works with the empty array its GetTags method returns.
        /// </summary>
        public object Tunneling2_Enable(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return true;
        }

        public ITagProperty[] GetTagsTunneling2_Enable()
        {
            return new ITagProperty[] { };
        }

        public object TunSiemensSQLServer_ItemLeft0(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            // Reads only index 0, so an empty array throws IndexOutOfRangeException.
            return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        public ITagProperty[] GetTagsTunSiemensSQLServer_ItemLeft0()
        {
            // Looks up the vector in the Tags folder on every call, then takes element 1 and its
            // property 0. The cast throws if the lookup returns another type.
            return new ITagProperty[] { ((Vector1Dim)TagManager.GetFolder("Tags").Get("TagByte", 26, 1884))[1].GetProperty(0) };
        }

        public object Tunneling2_ItemRight0(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        public ITagProperty[] GetTagsTunneling2_ItemRight0()
        {
            return new ITagProperty[] { ((Vector1Dim)TagManager.GetFolder("Tags").Get("itagDB", 70, 1884))[0].GetProperty(0) };
        }

        public object TunSiemensSQLServer_ItemLeft1(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        public ITagProperty[] GetTagsTunSiemensSQLServer_ItemLeft1()
        {
            return new ITagProperty[] { ((Vector1Dim)TagManager.GetFolder("Tags").Get("TagByte", 26, 1884))[6].GetProperty(0) };
        }

        public object Tunneling2_ItemRight1(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        public ITagProperty[] GetTagsTunneling2_ItemRight1()
        {
            return new ITagProperty[] { ((Vector1Dim)TagManager.GetFolder("Tags").Get("itagDB", 70, 1884))[1].GetProperty(0) };
        }

        public object Tunneling2_ItemLeft2(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return Dynamic_Tag_Var_For_Script[0].ValueScript;
        }

        public ITagProperty[] GetTagsTunneling2_ItemLeft2()
        {
            // Reads from TagWord instead of TagByte, taking element 4.
            return new ITagProperty[] { ((Vector1Dim)TagManager.GetFolder("Tags").Get("TagWord", 27, 1884))[4].GetProperty(0) };
        }
    }
}
