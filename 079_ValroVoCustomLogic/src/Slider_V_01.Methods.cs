/*
 * Holds the script bodies for the screen's expressions and button events. Each body is paired with
 * a GetTags method that returns an empty array and a GetScreenTags method that lists the screen
 * tags the body reads. Three bodies write the sMin, sMax and sMed values with a "%" suffix into
 * labels L1, L3 and L2. Five others return a tag's current value, and the button handlers step
 * vSlider down or up by one. Services1 and Startup hand their own name to RunServiceClientHelper,
 * and all screen tags used here are the fields held in the other half of this partial class.
 */
using System;
using Kernel;
using Kernel.Logic;
using Kernel.Tag;
using Kernel.Alarm;
using Kernel.AppClient;
using Kernel.Security;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;

namespace ValroVo.CustomLogic
{
    public partial class Slider_V_01
    {
        #region Methodi per Logiche Espressioni e Catene
//-----------------------------------------------------------------------

		public void Func____73ed3908_4c47_4251_a75f_9da8b3e939e9(Kernel.Logic.ILogicalUnit sender)
		{
		L1 . Text = (string)( this . sMin . Value + (ScriptVar)("%"));
		}
        /// <summary>
        /// Returns a new empty array on each call, as do all the GetTags methods in this file.
        /// </summary>
        public ITagProperty[] GetTags73ed3908_4c47_4251_a75f_9da8b3e939e9() { return new ITagProperty[] {  }; }
		public ITagProperty[] GetScreenTags73ed3908_4c47_4251_a75f_9da8b3e939e9() {
			// The array always has one slot. If GetSubscribedProperty throws, the exception is
			// swallowed and the slot stays null, so callers may receive a null entry.
			ITagProperty[] screenTags = new ITagProperty[1];
			try {
				screenTags[0] = sMin . GetSubscribedProperty();
			} catch (Exception) {
			}
			return screenTags;
		}

		public void Func____f0918c5e_60cd_474c_b7ab_c72cd1f5af5e(Kernel.Logic.ILogicalUnit sender)
		{
		L3 . Text = (string)( this . sMax . Value + (ScriptVar)("%"));
		}
        public ITagProperty[] GetTagsf0918c5e_60cd_474c_b7ab_c72cd1f5af5e() { return new ITagProperty[] {  }; }
		public ITagProperty[] GetScreenTagsf0918c5e_60cd_474c_b7ab_c72cd1f5af5e() {
			ITagProperty[] screenTags = new ITagProperty[1];
			try {
				screenTags[0] = sMax . GetSubscribedProperty();
			} catch (Exception) {
			}
			return screenTags;
		}

		public void Func____40678237_b81f_40b7_b2a1_6ab577a00c97(Kernel.Logic.ILogicalUnit sender)
		{
		L2 . Text = (string)( this . sMed . Value + (ScriptVar)("%"));
		}
        public ITagProperty[] GetTags40678237_b81f_40b7_b2a1_6ab577a00c97() { return new ITagProperty[] {  }; }
		public ITagProperty[] GetScreenTags40678237_b81f_40b7_b2a1_6ab577a00c97() {
			ITagProperty[] screenTags = new ITagProperty[1];
			try {
				screenTags[0] = sMed . GetSubscribedProperty();
			} catch (Exception) {
			}
			return screenTags;
		}

		public object Func____31077b39_039b_4507_9dd8_a788928c124e(ITagProperty[] Dynamic_Tag_Var_For_Script)
		{
		// Returns the current iBckgColor value unchanged.
		return this . iBckgColor . Value;
		}
        public ITagProperty[] GetTags31077b39_039b_4507_9dd8_a788928c124e() { return new ITagProperty[] {  }; }
		public ITagProperty[] GetScreenTags31077b39_039b_4507_9dd8_a788928c124e() {
			// Unlike the one-slot versions with try/catch, this form lets an exception from
			// GetSubscribedProperty reach the caller.
			return new ITagProperty[]{ iBckgColor . GetSubscribedProperty() };
		}

		public object Func____ef3033d7_53c0_4f90_b178_2db2dc529fe8(ITagProperty[] Dynamic_Tag_Var_For_Script)
		{
		return this . sMin . Value;
		}
        public ITagProperty[] GetTagsef3033d7_53c0_4f90_b178_2db2dc529fe8() { return new ITagProperty[] {  }; }
		public ITagProperty[] GetScreenTagsef3033d7_53c0_4f90_b178_2db2dc529fe8() {
			return new ITagProperty[]{ sMin . GetSubscribedProperty() };
		}

		public object Func____b1dfa960_a4d0_45e8_a648_c8f6d569a424(ITagProperty[] Dynamic_Tag_Var_For_Script)
		{
		return this . sMax . Value;
		}
        public ITagProperty[] GetTagsb1dfa960_a4d0_45e8_a648_c8f6d569a424() { return new ITagProperty[] {  }; }
		public ITagProperty[] GetScreenTagsb1dfa960_a4d0_45e8_a648_c8f6d569a424() {
			return new ITagProperty[]{ sMax . GetSubscribedProperty() };
		}

		public object Func____4790178f_59aa_4e45_bfc4_392a208f6214(ITagProperty[] Dynamic_Tag_Var_For_Script)
		{
		// This body and the next both return the vSlider value unchanged, each under its own id.
		return this . vSlider . Value;
		}
        public ITagProperty[] GetTags4790178f_59aa_4e45_bfc4_392a208f6214() { return new ITagProperty[] {  }; }
		public ITagProperty[] GetScreenTags4790178f_59aa_4e45_bfc4_392a208f6214() {
			return new ITagProperty[]{ vSlider . GetSubscribedProperty() };
		}

		public object Func____676bfbc0_70bc_4667_89e8_44508c536542(ITagProperty[] Dynamic_Tag_Var_For_Script)
		{
		return this . vSlider . Value;
		}
        public ITagProperty[] GetTags676bfbc0_70bc_4667_89e8_44508c536542() { return new ITagProperty[] {  }; }
		public ITagProperty[] GetScreenTags676bfbc0_70bc_4667_89e8_44508c536542() {
			return new ITagProperty[]{ vSlider . GetSubscribedProperty() };
		}

		public void Button1_MouseWhile(Kernel.Logic.ILogicalUnit sender)
		{
		// The value drops by one only when it is at least 1, so it never goes below 0: 5 becomes
		// 4, 0 stays 0 and -3 stays -3. The result is written back to vSlider even when unchanged.
		int Tipo_Int = (int)( this . vSlider . Value ); if(Tipo_Int >= 1) Tipo_Int --; this . vSlider . Value = (ScriptVar)Tipo_Int;
		}
        public ITagProperty[] GetTagsc7c03e11_1c8f_4b4c_a250_a5d5923df7ac() { return new ITagProperty[] {  }; }
		public ITagProperty[] GetScreenTagsc7c03e11_1c8f_4b4c_a250_a5d5923df7ac() {
			ITagProperty[] screenTags = new ITagProperty[1];
			try {
				screenTags[0] = vSlider . GetSubscribedProperty();
			} catch (Exception) {
			}
			return screenTags;
		}

		public void Button1_MouseUp(Kernel.Logic.ILogicalUnit sender)
		{
		// Runs the same decrement as Button1_MouseWhile, so releasing the button also lowers
		// vSlider by one.
		int Tipo_Int = (int)( this . vSlider . Value ); if(Tipo_Int >= 1) Tipo_Int --; this . vSlider . Value = (ScriptVar)Tipo_Int;
		}
        public ITagProperty[] GetTagsa765424f_ab69_4769_9fe9_4abea657005d() { return new ITagProperty[] {  }; }
		public ITagProperty[] GetScreenTagsa765424f_ab69_4769_9fe9_4abea657005d() {
			ITagProperty[] screenTags = new ITagProperty[1];
			try {
				screenTags[0] = vSlider . GetSubscribedProperty();
			} catch (Exception) {
			}
			return screenTags;
		}

		public void Button2_MouseWhile(Kernel.Logic.ILogicalUnit sender)
		{
		// The value is incremented only when it is at least 0 and below sMax, so holding the
		// button stops at sMax, and a negative value is never changed by this button.
		int Tipo_Int = (int)( this . vSlider . Value ); if(Tipo_Int >= 0 && Tipo_Int < (int)( this . sMax . Value )) Tipo_Int ++; this . vSlider . Value = (ScriptVar)Tipo_Int;
		}
        public ITagProperty[] GetTags50ecfe2c_a07b_4b59_a27f_e76b1002eb0d() { return new ITagProperty[] {  }; }
		public ITagProperty[] GetScreenTags50ecfe2c_a07b_4b59_a27f_e76b1002eb0d() {
			ITagProperty[] screenTags = new ITagProperty[1];
			try {
				screenTags[0] = vSlider . GetSubscribedProperty();
			} catch (Exception) {
			}
			return screenTags;
		}

		public void Button2_MouseUp(Kernel.Logic.ILogicalUnit sender)
		{
		// Same step as Button2_MouseWhile: with sMax at 10, 9 becomes 10 while 10 stays 10. sMax
		// is read as int on each call, so a change to it takes effect at once.
		int Tipo_Int = (int)( this . vSlider . Value ); if(Tipo_Int >= 0 && Tipo_Int < (int)( this . sMax . Value )) Tipo_Int ++; this . vSlider . Value = (ScriptVar)Tipo_Int;
		}
        public ITagProperty[] GetTags0d23aa4c_2fdd_4854_9904_18d862a60912() { return new ITagProperty[] {  }; }
		public ITagProperty[] GetScreenTags0d23aa4c_2fdd_4854_9904_18d862a60912() {
			ITagProperty[] screenTags = new ITagProperty[1];
			try {
				screenTags[0] = vSlider . GetSubscribedProperty();
			} catch (Exception) {
			}
			return screenTags;
		}

		public void Services1(Kernel.Logic.ILogicalUnit sender)
		{
		// Passes only the service name; Startup below does the same with its own name.
		RunServiceClientHelper . RunServiceClient ( ("Services1"));
		}

		public void Startup(Kernel.Logic.ILogicalUnit sender)
		{
		RunServiceClientHelper . RunServiceClient ( ("Startup"));
		}

        #endregion
    }
}
