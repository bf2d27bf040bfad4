using System.Runtime.CompilerServices;
using Graphics;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// 009 Graphics: a screen script's tag assignments get the call that sends the written tags to the
    /// server (the document's state is not read on this path, so the document is not built).
    /// </summary>
    public class GraphicsTests
    {
        [Fact]
        public void EachAssignmentOnOneLineSendsItsTag()
        {
            var document = (GDocument)RuntimeHelpers.GetUninitializedObject(typeof(GDocument));

            Assert.Equal(
                "ScriptTagValues[GetKey(\"A\")] = 1; ScriptTagValues[GetKey(\"B\")] = 2;\nUpdateTagsInServer(GetKey(\"B\"));\nUpdateTagsInServer(GetKey(\"A\"));\nx = 3;",
                document.InjectUpdateTagCode("ScriptTagValues[GetKey(\"A\")] = 1; ScriptTagValues[GetKey(\"B\")] = 2;\nx = 3;", ""));
        }
    }
}
