/*
 * Forwards report printing, format changes and file saves to ReportsClientHelper without any
 * local/remote branch. The last two calls are dropped when their target string is null or empty.
 */
using Kernel.AppClient;

namespace ZentaDex.Libs
{
    [BriteDex]
    public class SVReport
    {
        #region PHIReports Group functions
        [DrasaLin("void Print(string reportFileName)", "ZentaDex_PHIReports_Print")]
        public static void Print(string reportFileName)
        {
            ReportsClientHelper.Print(reportFileName);
        }

        [DrasaLin("void ChangeFormat(string reportFileName, string newFormat, bool delete)", "ZentaDex_PHIReports_ChangeFormat")]
        public static void ChangeFormat(string reportFileName, string newFormat, bool delete)
        {
            // A null or empty format returns silently, so the helper is never called without a
            // target format. reportFileName itself is not checked.
            if (newFormat == null || newFormat == "")
            {
                return;
            }
            ReportsClientHelper.ChangeFormat(reportFileName, newFormat, delete);
        }

        [DrasaLin("void SaveFile(string reportFile, string path)", "ZentaDex_PHIReports_SaveFile")]
        public static void SaveFile(string reportFile, string path)
        {
            // The same guard applies to path.
            if (path == null || path == "")
            {
                return;
            }
            ReportsClientHelper.SaveFile(reportFile, path);
        }

        #endregion
    }
}
