using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Graphics;
using Graphics.Dialogs.Controls;
using Graphics.Objects.Properties;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// 009 Graphics: a screen script's tag assignments get the call that sends the written tags to the
    /// server (the document's state is not read on this path, so the document is not built); the other
    /// conversions of a screen's scripts, and the copy of a net control's configuration.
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

        /// <summary>
        /// A line that holds a whole /* ... */ comment: the lines after it are still converted.
        /// </summary>
        [Fact]
        public void LinesAfterAOneLineBlockCommentAreKept()
        {
            var document = (GDocument)RuntimeHelpers.GetUninitializedObject(typeof(GDocument));
            typeof(GDocument).GetField("screenTags", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(document, new DictionaryOfScreenTags());

            Assert.Contains("y = 2;", document.ParseWithScreenTagCalls("x = 1; /* note */\ny = 2;", out _, out List<string> _));
        }
    }
}
