using WPFHelpers.Compilers;
using Xunit;

namespace CsToJs.Tests
{
    /// <summary>
    /// CsToJsObject.ThreatJsCode: a screen's C# logic, as the web runtime's compile hands it on,
    /// turned into the JavaScript the browser runs.
    /// </summary>
    public class CsToJsObjectTests
    {
        private static string Threat(string code) => new CsToJsObject("Screen1_Button1_Click", code).ThreatJsCode(code);

        [Fact]
        public void DatesBecomeJavaScriptDatesWithZeroBasedMonths()
        {
            Assert.Equal(
                "var d = ReformatDate(new Date(2024, 2, 15));\r\nvar y = new Date(ThreatVarToJSDate((d))).getFullYear();\r\nvar e = DateTime_AddDays(d, 2);",
                Threat("var d = new DateTime(2024, 3, 15);\r\nvar y = d.Year;\r\nvar e = d.AddDays(2);"));
        }

        [Fact]
        public void DateMembersAreReadOnTheExpressionTheyFollow()
        {
            // The current date, unwrapped from its ReformatDate, is the date the getter reads.
            Assert.Equal("var x = new Date(ThreatVarToJSDate((new Date()))).getFullYear();",
                Threat("var x = DateTime.get_Now().get_Year();"));
            // ".Day" leaves ".DayOfWeek" to its own rule, and text in quotes stays as written.
            Assert.Equal("var w = new Date(ThreatVarToJSDate((d))).getDay(); var t = \"d.Day\";",
                Threat("var w = d.DayOfWeek; var t = \"d.Day\";"));
            // A rule that rewrites a whole call into a closed expression drops the call's parenthesis.
            Assert.Equal("var b = (y % 4 == 0 ? (y % 100 != 0 ? true : (y % 400 == 0 ? true : false)) : false);",
                Threat("var b = DateTime.IsLeapYear(y);"));
            // Assigned from a new date, the variable is set first and then changed.
            Assert.Equal("d = ReformatDate(new Date(), \"\"); d = DateTime_AddDays(d, 1);",
                Threat("d = new DateTime().AddDays(1);"));
        }

        [Fact]
        public void FileCallsGoToTheWebFileService()
        {
            Assert.Equal("if (SVFile.FileExists(\"a.txt\")) SVFile.Copy2(\"a.txt\", \"b.txt\");",
                Threat("if (System.IO.File.Exists(\"a.txt\")) System.IO.File.Copy(\"a.txt\", \"b.txt\", true);"));
        }

        [Fact]
        public void ListsBecomeArrays()
        {
            Assert.Equal("var lst = [];\r\nlst.push(1);\r\nvar n = lst.length;",
                Threat("var lst = new List<int>();\r\nlst.Add(1);\r\nvar n = lst.Count;"));
        }

        [Fact]
        public void MethodsAreWrappedForTheModule()
        {
            Assert.Equal("public static void F()\r\n{\r\nx = 1;\r\n}\r\n", new CsToJsObject("F", "x = 1;").GetCsMethod());
            Assert.Equal("public static void G(object u)\r\n{\r\nreturn;\r\n}\r\n",
                new CsToJsObject("G(ILogicalUnit u)", "return;").GetCsMethod());
        }

        [Fact]
        public void MonthsReadBackOneBased()
        {
            // getMonth() counts from 0, so the month read back is one more, as C# counts it.
            Assert.Equal("var m = (new Date(ThreatVarToJSDate((d))).getMonth() + 1);",
                Threat("var m = d.Month;"));
        }

        [Fact]
        public void EachTagStepIsSentToTheServer()
        {
            Assert.Equal(
                "ScriptTagValues[GetKey(\"a\")]--; UpdateTagsInServer(GetKey(\"a\"));\r\nScriptTagValues[GetKey(\"b\")]++; UpdateTagsInServer(GetKey(\"b\"));",
                Threat("ScriptTagValues[GetKey(\"a\")]--;\r\nScriptTagValues[GetKey(\"b\")]++;"));
        }
    }
}
