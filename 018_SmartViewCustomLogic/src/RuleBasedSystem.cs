using Kernel;
using Kernel.Tag;
using System.Dynamic;

///<summary>
/// Rules Based System
///</summary>
namespace SmartView.CustomLogic
{
    public class RuleBasedSystem
    {
        
		/// <summary>Rule: false == false</summary>
		
		//Output1
		public object Func____23aa4f98_f648_47a9_99a2_d4f566bc6204(ITagProperty[] Dynamic_Tag_Var_For_Script)
		{
			/*IF*/ if ( false == false ) 
			{
				/*THEN*/ return true;
				
			}
			/*ELSE*/ else 
			{
				/*OTHER*/ return false;
				
			}
		}
		
		
		
        /// <summary>
        /// The rule reads no live tags, so this list is empty; its suffix pairs it with the rule
        /// method above.
        /// </summary>
        public ITagProperty[] GetTags23aa4f98_f648_47a9_99a2_d4f566bc6204()
        {
            return new ITagProperty[]
			{
			}
			;
        }
        
        
        
    }
}
