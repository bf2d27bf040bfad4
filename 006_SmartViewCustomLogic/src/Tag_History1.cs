/*
 * Supplies one method that ignores its tag array and returns true, and one that returns no tags.
 */
namespace SmartView.CustomLogic
{
    public class Tag_History1
    {
        public object Func____8104b424_1e96_46ba_b611_4ac017b79050(
            Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return true;
        }

        public Kernel.Tag.ITagProperty[] GetTags8104b424_1e96_46ba_b611_4ac017b79050()
        {
            // The collection expression yields an empty array, never null.
            return [];
        }
    }
}
