/*
 * Pairs a function that ignores its tag array and returns a boxed true with a method that supplies
 * an empty tag array.
 */
namespace SmartView.CustomLogic
{
    public class Hist_Grafana
    {
        public object Func____8104b424_1e96_46ba_b611_4ac017b79050(Kernel.Tag.ITagProperty[] Dynamic_Tag_Var_For_Script)
        {
            return true;
        }
        
        public Kernel.Tag.ITagProperty[] GetTags8104b424_1e96_46ba_b611_4ac017b79050()
        {
            // Returns an empty array rather than null.
            return new Kernel.Tag.ITagProperty[]
            {
                
            };
        }
    }
}
