/*
 * Holds three compile settings, a numeric level plus import and exclude string lists, behind plain
 * get/set method pairs with no checks; the lists stay null until set.
 */
using System.Collections.Generic;

namespace CompilerSupport
{
    internal class CompileOptions
    {
        private int level;
        private List<string> imports;
        private List<string> excludes;

        public int GetLevel()
        {
            return level;
        }

        public void SetLevel(int value)
        {
            level = value;
        }

        public List<string> GetImports()
        {
            return imports;
        }

        /// <summary>
        /// Stores the caller's list reference itself, so later changes the caller makes to that
        /// list show through GetImports.
        /// </summary>
        public void SetImports(List<string> value)
        {
            imports = value;
        }

        public List<string> GetExcludes()
        {
            return excludes;
        }

        public void SetExcludes(List<string> value)
        {
            excludes = value;
        }
    }
}
