/*
 * Pairs each script method with a GetTags method: the GetTags method builds an array of tag value
 * properties looked up in the "Tags" folder, and the script method takes a tag property array and
 * returns a value from it. Each Item method reads only element 0 and returns its ValueScript
 * unchanged. Tunneling2_Enable reads no tags and returns true on every call, and its GetTags
 * method returns an empty array. The class has no fields, so the methods share no state.
 */
using System;
using System.Data.Common;
using System.Windows.Controls;
using System.Windows;
using EngineControl;
using Kernel.Tag;
using Kernel.Alarm;
using Kernel;
using Kernel.Device;
using Kernel.Log;
using SerialControl;
using Network;
using Kernel.Information;

//Name space du projet
namespace SmartView.CustomLogic
{
    /// <summary>
    /// CustomLogic
    /// </summary>
    public class Tunneling2
    {
        public System.Object Tunneling2_Enable(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {

            // The input array is ignored, so the result is a boxed true whatever the tag values
            // are.
            bool retour = true;
            return retour;
        }
        public ITagProperty[] GetTagsTunneling2_Enable()
        {
            // A zero-length array rather than null, matching an Enable method that needs no tags.
            ITagProperty[] CurrentTagTable = new ITagProperty[0];
            return CurrentTagTable;
        }
        public System.Object Tunneling2_ItemLeft0(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {

            // Only element 0 is read, so an empty array throws IndexOutOfRangeException and a null
            // array throws NullReferenceException.
            ITagProperty Current_Tag = Dynamic_Tag_Var_For_Script[0];
            return Current_Tag.ValueScript;
        }
        public ITagProperty[] GetTagsTunneling2_ItemLeft0()
        {
            ITagProperty[] CurrentTagTable = new ITagProperty[1];
            // Takes the TagByte collection from the "Tags" folder and picks its element at index
            // 2, then asks for its Value property, whose ValueScript the script method returns.
            CurrentTagTable[0] = TagManager.GetFolder("Tags").Get<TagByte>("TagByte", 26, 1884)[2].GetProperty(TagDynamicProperty.Value);
            return CurrentTagTable;
        }
        public System.Object Tunneling2_ItemRight0(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {

            ITagProperty Current_Tag = Dynamic_Tag_Var_For_Script[0];
            return Current_Tag.ValueScript;
        }
        public ITagProperty[] GetTagsTunneling2_ItemRight0()
        {
            ITagProperty[] CurrentTagTable = new ITagProperty[1];
            // Same pattern with TagBool items from "itagDB" at index 0; ItemRight1 uses index 1 of
            // the same call.
            CurrentTagTable[0] = TagManager.GetFolder("Tags").Get<TagBool>("itagDB", 70, 1884)[0].GetProperty(TagDynamicProperty.Value);
            return CurrentTagTable;
        }
        public System.Object Tunneling2_ItemLeft1(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {

            ITagProperty Current_Tag = Dynamic_Tag_Var_For_Script[0];
            return Current_Tag.ValueScript;
        }
        public ITagProperty[] GetTagsTunneling2_ItemLeft1()
        {
            ITagProperty[] CurrentTagTable = new ITagProperty[1];
            CurrentTagTable[0] = TagManager.GetFolder("Tags").Get<TagByte>("TagByte", 26, 1884)[5].GetProperty(TagDynamicProperty.Value);
            return CurrentTagTable;
        }
        public System.Object Tunneling2_ItemRight1(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {

            ITagProperty Current_Tag = Dynamic_Tag_Var_For_Script[0];
            return Current_Tag.ValueScript;
        }
        public ITagProperty[] GetTagsTunneling2_ItemRight1()
        {
            ITagProperty[] CurrentTagTable = new ITagProperty[1];
            CurrentTagTable[0] = TagManager.GetFolder("Tags").Get<TagBool>("itagDB", 70, 1884)[1].GetProperty(TagDynamicProperty.Value);
            return CurrentTagTable;
        }
        public System.Object Tunneling2_ItemLeft2(ITagProperty[] Dynamic_Tag_Var_For_Script)
        {

            ITagProperty Current_Tag = Dynamic_Tag_Var_For_Script[0];
            return Current_Tag.ValueScript;
        }
        public ITagProperty[] GetTagsTunneling2_ItemLeft2()
        {
            ITagProperty[] CurrentTagTable = new ITagProperty[1];
            // ItemLeft2 reads a TagWord at index 4, so its value comes from a word tag rather than
            // a byte or bool tag.
            CurrentTagTable[0] = TagManager.GetFolder("Tags").Get<TagWord>("TagWord", 27, 1884)[4].GetProperty(TagDynamicProperty.Value);
            return CurrentTagTable;
        }
    }
}
