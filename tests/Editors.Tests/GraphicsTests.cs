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

        /// <summary>
        /// The web page's rewrite of user function library calls (SmartView.Lib.Fn(...)).
        /// </summary>
        [Theory]
        [InlineData("y = 2; z = SmartView.Lib", "y = 2; z = SmartView.Lib")]
        [InlineData("x = g(1) + SmartView.Lib;", "x = g(1) + SmartView.Lib;")]
        [InlineData("x = SmartView.Lib.Fn(a, g(b, c));", "x = ExecuteUserFunction(\"Lib\", \"Fn\", [a, g(b,c).toString()]);")]
        [InlineData("x = ScriptTagValues[GetKey(\"A\")] + SmartView.Lib.Fn(1);", "x = ScriptTagValues[GetKey(\"A\")] + ExecuteUserFunction(\"Lib\", \"Fn\", [1]);")]
        public void UserFunctionCallsAreRewrittenForTheWeb(string script, string expected)
        {
            var document = (GDocument)RuntimeHelpers.GetUninitializedObject(typeof(GDocument));

            Assert.Equal(expected, document.ParseUserFunctionLibraryScript(script));
        }

        /// <summary>
        /// A net control's configuration read from a screen whose control library is not found (no type
        /// resolved) is copied, as when the control is copied or its change undone.
        /// </summary>
        [Theory]
        [InlineData(typeof(MethodsConfiguration))]
        [InlineData(typeof(PropertiesConfiguration))]
        [InlineData(typeof(EventsConfiguration))]
        public void AConfigurationWithoutItsTypeIsCopied(Type configuration)
        {
            Assert.IsType(configuration, ((ICloneable)Activator.CreateInstance(configuration)).Clone());
        }

        private sealed class ExpressionListener
        {
            public readonly List<string> Heard = new List<string>();

            public void OnChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => Heard.Add(e.PropertyName);
        }

        /// <summary>
        /// Two objects register the same method for an expression's changes: each is still told.
        /// </summary>
        [Fact]
        public void EveryObjectListeningWithTheSameMethodHearsAnExpression()
        {
            var expression = new GExpr();
            var first = new ExpressionListener();
            var second = new ExpressionListener();
            expression.RegisterOnPropertyChanged(first.OnChanged);
            expression.RegisterOnPropertyChanged(second.OnChanged);

            expression.AddressesITag = !expression.AddressesITag;

            Assert.Single(first.Heard);
            Assert.Single(second.Heard);
        }

        /// <summary>
        /// A change of AddressesITag is told under the property's own name.
        /// </summary>
        [Fact]
        public void AddressesITagChangeIsToldUnderItsName()
        {
            var expression = new GExpr();
            var listener = new ExpressionListener();
            expression.RegisterOnPropertyChanged(listener.OnChanged);

            expression.AddressesITag = !expression.AddressesITag;

            Assert.Equal(new[] { nameof(GExpr.AddressesITag) }, listener.Heard);
        }

        /// <summary>
        /// An expression that accepts string constants still accepts them after a value is copied in.
        /// </summary>
        [Fact]
        public void CopyingAValueKeepsStringConstantsAccepted()
        {
            var expression = new GExpr();
            Assert.True(expression.AcceptStringConstants);

            expression.SetValue(new GExpr { Expression = "1" }, "");

            Assert.True(expression.AcceptStringConstants);
        }

        /// <summary>
        /// The web page's body of a function the compiled script does not hold is empty, not a slice
        /// of another function.
        /// </summary>
        [Fact]
        public void AMissingFunctionGivesAnEmptyBody()
        {
            var document = (GDocument)RuntimeHelpers.GetUninitializedObject(typeof(GDocument));

            Assert.Equal("", document.GetJSCode("function Other()\r\n{\r\nx = 1;\r\n};", "Run"));
        }

        /// <summary>
        /// An array created without arguments becomes an empty JavaScript array.
        /// </summary>
        [Fact]
        public void AnArrayWithoutArgumentsBecomesAnEmptyArray()
        {
            var document = (GDocument)RuntimeHelpers.GetUninitializedObject(typeof(GDocument));

            Assert.Equal("var a = [];", document.ParseDictionariesArraysOrLists("var a = new Array;", "", GDocument.EnumJSStructureTypes.Array));
        }

        /// <summary>
        /// A screen tag reference after one with a computed index keeps its own key.
        /// </summary>
        [Fact]
        public void AScreenTagReferenceDoesNotTakeTheIndexOfTheOneBefore()
        {
            var document = (GDocument)RuntimeHelpers.GetUninitializedObject(typeof(GDocument));
            var screenTags = new DictionaryOfScreenTags();
            screenTags.Items.Add(new ScreenTagItem("A", "Integer"));
            typeof(GDocument).GetField("screenTags", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(document, screenTags);
            string tags = "";
            var calls = new List<string>();

            Assert.Contains("GetKey(\"A#.Min\")", document.ParseLineWithScreenTagCalls("x = #A[i]; y = #A.Min;", 0, ref tags, ref calls));
        }

        /// <summary>
        /// A combo box's selected-index action queued for its load, registered again (a second
        /// registration replaces the first): each load runs the newest action once.
        /// </summary>
        [Fact]
        public void AComboBoxIndexActionRegisteredTwiceRunsOncePerLoad()
        {
            var comboBox = (Graphics.Objects.GComboBox)RuntimeHelpers.GetUninitializedObject(typeof(Graphics.Objects.GComboBox));
            var runs = new List<string>();

            comboBox.AddOnOpenActionToExecute("ProcessSelectedIndexChanged", () => runs.Add("old"));
            comboBox.AddOnOpenActionToExecute("ProcessSelectedIndexChanged", () => runs.Add("new"));
            typeof(Graphics.Objects.GComboBox).GetMethod("InvokeOpenActions", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(comboBox, null);

            Assert.Equal(new[] { "new" }, runs);
        }

        /// <summary>
        /// A chart's decimal count converter under a culture whose decimal separator is a dot: the
        /// value is rounded, not read with its dot as a group separator.
        /// </summary>
        [Fact]
        public void DecimalCountConverterRoundsUnderADotCulture()
        {
            var saved = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                var converter = new Graphics.Objects.ChartObjects.DecimalCountConverter { DecimalCount = 2 };

                Assert.Equal("3.14", converter.Convert(3.14159, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = saved;
            }
        }

        /// <summary>
        /// An event whose handler takes a value type reaches the event inspector's callback, the value boxed.
        /// </summary>
        [Fact]
        public void AnEventWithAValueTypeArgumentReachesTheInspector()
        {
            var source = new ValueEventSource();
            object[] received = null;
            new Graphics.Objects.EventInspector(source, (name, args) => received = args, nameof(ValueEventSource.Changed));

            source.Raise(7);

            Assert.Equal(new object[] { 7 }, received);
        }

        public class ValueEventSource
        {
            public event Action<int> Changed;

            public void Raise(int value) => Changed?.Invoke(value);
        }

        /// <summary>
        /// A web script's integer casts become parseInt calls: a cast with nothing after its operand, and a
        /// cast after another one whose operand holds a string with a separator in it.
        /// </summary>
        [Theory]
        [InlineData("(int)x", "parseInt(x)")]
        [InlineData("(int)a+(int)f(\"x-y\");", "parseInt(a)+parseInt(f(\"x-y\"));")]
        public void AnIntegerCastBecomesParseInt(string code, string expected)
        {
            var graphicObject = (Graphics.Objects.GLine)RuntimeHelpers.GetUninitializedObject(typeof(Graphics.Objects.GLine));
            graphicObject.ParentDocument = (GDocument)RuntimeHelpers.GetUninitializedObject(typeof(GDocument));
            var parseCastInt = typeof(Graphics.Objects.AbstractGObject).GetMethod("ParseCastInt", BindingFlags.NonPublic | BindingFlags.Instance);

            Assert.Equal(expected, parseCastInt.Invoke(graphicObject, new object[] { code }));
        }

        /// <summary>
        /// A screen tag checked on an object with no screen tags (no parent document) is reported as invalid.
        /// </summary>
        [Fact]
        public void AScreenTagWithoutScreenTagsIsReportedInvalid()
        {
            Assert.Equal("#Pump" + ConfigSuite.Internationalization.StringTable.tpErrorTagScrenTag, Graphics.Objects.AbstractGObject.ValidateScreenTags("#Pump", null));
        }

        /// <summary>
        /// A Split$$ call whose first argument holds a call keeps only that first argument.
        /// </summary>
        [Fact]
        public void SplitWithACallInItsFirstArgumentKeepsOnlyThatArgument()
        {
            var document = (GDocument)RuntimeHelpers.GetUninitializedObject(typeof(GDocument));

            Assert.Equal("x = split(f(a));", document.ParseSplit("x = Split$$(f(a), \",\");"));
        }

        /// <summary>
        /// A compound assignment on a tag value keeps its whole right-hand side as one operand.
        /// </summary>
        [Fact]
        public void ACompoundAssignmentOnATagKeepsItsRightHandSideWhole()
        {
            var document = (GDocument)RuntimeHelpers.GetUninitializedObject(typeof(GDocument));
            var scripts = new WPFHelpers.Compilers.CsToJsStructure();
            scripts.Add(new WPFHelpers.Compilers.CsToJsObject("F", "ScriptTagValues[GetKey(\"A\")] *= 2 + 3;"));

            Assert.Equal("ScriptTagValues[GetKey(\"A\")] = ScriptTagValues[GetKey(\"A\")] * ( 2 + 3);", document.parseOperationsEqualCsToJs(scripts)[0].CsCode);
        }

        /// <summary>
        /// Braces are injected only around a one-statement body: a block opened on its header's line
        /// is kept whole, a script that ends right after a header gets its brace closed, and a statement
        /// after nested one-statement bodies is outside all of them.
        /// </summary>
        [Theory]
        [InlineData("if (x) {\n let a = 1;\n y = a;\n}", "if (x) {\n let a = 1;\n y = a;\n}\n")]
        [InlineData("if (x)\n", "if (x)\n{\n\n}\n")]
        [InlineData("if (a)\nif (b)\nx = 1;\ny = 2;", "if (a)\n{\nif (b){\nx = 1;\n}\n\n}\ny = 2;\n")]
        public void BracesGoOnlyAroundAOneStatementBody(string script, string expected)
        {
            var document = (GDocument)RuntimeHelpers.GetUninitializedObject(typeof(GDocument));

            Assert.Equal(expected, document.InjectBracesCode(script));
        }

        /// <summary>
        /// Every service named as a statement in a screen script becomes a service call, not only the
        /// last one.
        /// </summary>
        [Theory]
        [InlineData("ReplaceRunServiceCalls")]
        [InlineData("RewriteServiceCalls")]
        public void EveryServiceNamedInAScriptIsCalled(string method)
        {
            var document = (GDocument)RuntimeHelpers.GetUninitializedObject(typeof(GDocument));
            typeof(GDocument).GetField("serviceNames", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(document, new List<string> { "Pump", "Fan" });

            Assert.Equal(
                "Kernel.AppClient.RunServiceClientHelper.RunServiceClient(\"Pump\"); Kernel.AppClient.RunServiceClientHelper.RunServiceClient(\"Fan\");",
                typeof(GDocument).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(document, new object[] { "Pump; Fan;" }));
        }

        /// <summary>
        /// A list box's runtime items whose tag names differ only in case are equal, and so hash alike.
        /// </summary>
        [Fact]
        public void ListBoxRuntimeItemsEqualIgnoringCaseHashAlike()
        {
            var type = typeof(Graphics.Objects.GComboBox).Assembly.GetType("Graphics.Objects.GListBox+GListBoxRuntimeItem");
            object first = Activator.CreateInstance(type), second = Activator.CreateInstance(type);
            type.GetField("TagName").SetValue(first, "Pump");
            type.GetField("TagName").SetValue(second, "PUMP");

            Assert.True((bool)type.GetMethod("Equals", new[] { type }).Invoke(first, new[] { second }));
            Assert.Equal(first.GetHashCode(), second.GetHashCode());
        }

        /// <summary>
        /// The web page's column list of a data grid: a quote or a backslash in a column's header, tag or
        /// date column stays inside its JavaScript string.
        /// </summary>
        [Theory]
        [InlineData("Operator's note", "T'1", "d'", "[{ header: 'Operator\\'s note', tag: 'T\\'1', width: 80, isDatetime: false, TypeColumn: -1, DateColumn: 'd\\''}]")]
        [InlineData("C:\\temp", "a\\b", "", "[{ header: 'C:\\\\temp', tag: 'a\\\\b', width: 80, isDatetime: false, TypeColumn: -1, DateColumn: 'null'}]")]
        public void ADataGridColumnsTextsStayInsideTheirQuotes(string header, string tag, string dateColumn, string expected)
        {
            var config = (Graphics.Objects.Properties.GPropDataGridConfig)RuntimeHelpers.GetUninitializedObject(typeof(Graphics.Objects.Properties.GPropDataGridConfig));
            typeof(Editors.PropertyObjects.PropDataGridConfig).GetField("_columns", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(config,
                new WPFHelpers.Collections.PHIObservableCollectionWpf<Editors.PropertyObjects.DataGridColumn> { new Editors.PropertyObjects.DataGridColumn("c", header, tag, 80, dateColumn: dateColumn) });
            var grid = (Graphics.Objects.GDataGrid)RuntimeHelpers.GetUninitializedObject(typeof(Graphics.Objects.GDataGrid));
            typeof(Graphics.Objects.GDataGrid).GetField("gridConfig", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(grid, config);

            Assert.Equal(expected, grid.GetColumnsInfo());
        }

        /// <summary>
        /// A matrix grid's web page: an edited cell's value, not that of the page, is written to the
        /// selected-value tag.
        /// </summary>
        [Fact]
        public void AMatrixGridCellEditWritesTheCellValueToTheSelectedValueTag()
        {
            var grid = (Graphics.Objects.GMatrixGrid)RuntimeHelpers.GetUninitializedObject(typeof(Graphics.Objects.GMatrixGrid));
            void Set(Type type, object target, string field, Type value) =>
                type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, RuntimeHelpers.GetUninitializedObject(value));
            Set(typeof(Graphics.Objects.AbstractGObject), grid, "nameValue", typeof(GValidatedPropEdit));
            Set(typeof(Graphics.Objects.GMatrixGrid), grid, "dataSource", typeof(GPropEditTag));
            foreach (string index in new[] { "rowIndex", "columnIndex", "depthIndex" })
                Set(typeof(Graphics.Objects.GMatrixGrid), grid, index, typeof(GExpr));
            Set(typeof(Graphics.Objects.GMatrixGrid), grid, "esignConfig", typeof(GEsignConfig));

            Assert.Contains("DirectWriteTag(selValueTagAttr[0], selValueTagAttr[1], cell.value);", grid.HTMLLogics);
        }

        /// <summary>
        /// A trend whose end date follows a tag: the page function of that tag compares with and
        /// updates the end date, not the start date; the scale button's page function is the
        /// trend's own, so on a page with several trends it switches the one clicked.
        /// </summary>
        [Theory]
        [InlineData("func('#T1_EndDate')")]
        [InlineData("T1.UpdateEndDate(startDate);")]
        [InlineData("function T1_ChangeScaleIcon()")]
        public void ATrendsPageCodeUpdatesItsOwnEndDateAndScale(string expected)
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var definitions = (Graphics.Objects.GTrendDefinitions)RuntimeHelpers.GetUninitializedObject(typeof(Graphics.Objects.GTrendDefinitions));
            typeof(Graphics.Objects.GTrendDefinitions).GetField("strTagEndDate", flags).SetValue(definitions, "@EndTag");
            var trend = (Graphics.Objects.GTrend)RuntimeHelpers.GetUninitializedObject(typeof(Graphics.Objects.GTrend));
            trend.TrendDefinitions = definitions;
            typeof(Graphics.Objects.AbstractGObject).GetField("tooltipExpression", flags).SetValue(trend, RuntimeHelpers.GetUninitializedObject(typeof(GExpr)));
            typeof(Graphics.Objects.AbstractGObject).GetField("nameValue", flags).SetValue(trend, new GValidatedPropEdit { Text = "T1" });
            var document = (GDocument)RuntimeHelpers.GetUninitializedObject(typeof(GDocument));
            typeof(GDocument).GetField("screenTags", flags).SetValue(document, new DictionaryOfScreenTags());
            trend.ParentDocument = document;

            string script = trend.HTMLExpressions;

            Assert.Contains(expected, script);
            Assert.DoesNotContain("StartDate", script.Replace("startDate", ""));
        }

        /// <summary>
        /// A trend's date tag set back to null (a copy of a definition whose date was never set) is
        /// stored, not validated as a tag.
        /// </summary>
        [Theory]
        [InlineData("TagInitialDate")]
        [InlineData("TagEndDate")]
        public void ATrendDateCanBeSetBackToNull(string property)
        {
            var definitions = RuntimeHelpers.GetUninitializedObject(typeof(Graphics.Objects.GTrendDefinitions));
            var date = typeof(Graphics.Objects.GTrendDefinitions).GetProperty(property);
            date.SetValue(definitions, "");

            date.SetValue(definitions, null);

            Assert.Null(date.GetValue(definitions));
        }

        /// <summary>
        /// A short video link that carries a share token or a start time gives the bare video id.
        /// </summary>
        [Theory]
        [InlineData("https://youtu.be/abc123XYZ?si=Tok3n")]
        [InlineData("http://y2u.be/abc123XYZ?t=30")]
        public void AShortVideoLinkWithParametersGivesTheBareId(string url)
        {
            Assert.Equal("abc123XYZ", Graphics.Objects.GVideoPlayer.YouTubeVideoIdFromUrl(url));
        }

        /// <summary>
        /// A combo box's runtime or tag item whose names differ from a stored one only in case:
        /// a hashed set finds it, as Equals calls them equal.
        /// </summary>
        [Fact]
        public void AComboBoxItemDifferingOnlyInCaseIsFoundInASet()
        {
            var runtimeItems = new HashSet<Graphics.Objects.GComboBoxRuntimeItem> { new() { TagName = "Pump.Speed", Index = 1 } };
            var tagItems = new HashSet<Graphics.Objects.GComboBoxTagItem> { new() { TagName = "Pump", MemberName = "Speed", Property = "Pump.Speed", Index = 1 } };

            Assert.True(runtimeItems.Contains(new() { TagName = "PUMP.SPEED", Index = 1 }));
            Assert.True(tagItems.Contains(new() { TagName = "PUMP", MemberName = "speed", Property = "pump.speed", Index = 1 }));
        }

        /// <summary>
        /// A combo box whose second item is empty: the translation of the third item goes to the
        /// third option, opt2, as the page numbers every item's option.
        /// </summary>
        [Fact]
        public void AnEmptyComboBoxItemKeepsTheNextItemsTranslationOnItsOwnOption()
        {
            var comboBox = (Graphics.Objects.GComboBox)RuntimeHelpers.GetUninitializedObject(typeof(Graphics.Objects.GComboBox));
            comboBox.Name = new GValidatedPropEdit { Text = "cb" };
            comboBox.Tooltip = new GExpr();
            var items = new List<GText>();
            foreach (var text in new[] { "A", "", "B" })
            {
                items.Add((GText)RuntimeHelpers.GetUninitializedObject(typeof(GText)));
                typeof(GText).GetField("_ExprValue", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(items[^1], new GExpr { Expression = text });
            }
            typeof(Graphics.Objects.GComboBox).GetField("comboItems", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(comboBox, items);

            Assert.Contains("$('#opt2cb').text(GetLanguageValue('B'))", comboBox.HTMLLanguageCode);
        }

        /// <summary>A fill limit whose tag name has a dot but no property suffix ("AREA.TANK1") keeps its whole name.</summary>
        [Theory]
        [InlineData("ExtractPropArrayName")]
        [InlineData("SplitPropArrayName")]
        public void ADottedFillLimitWithoutAPropertyKeepsItsWholeTagName(string method)
        {
            object[] args = { "AREA.TANK1" };
            object index = typeof(GPropBrush).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(RuntimeHelpers.GetUninitializedObject(typeof(GPropBrush)), args);

            Assert.Equal(Kernel.Tag.PropArrayNames.Value, index);
            Assert.Equal("AREA.TANK1", args[0]);
        }

        /// <summary>Two alarm entries of one tag name and no linked tag count once in a hashed set.</summary>
        [Fact]
        public void TwoAlarmEntriesOfOneTagNameCountOnceInASet()
        {
            var entries = new HashSet<GAlarmItem>(new GAlarmItemComparer());
            for (int i = 0; i < 2; i++)
            {
                var entry = (GAlarmItem)RuntimeHelpers.GetUninitializedObject(typeof(GAlarmItem));
                typeof(GAlarmItem).GetField("tagName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(entry, "Pump.Speed");
                entries.Add(entry);
            }

            Assert.Single(entries);
        }

        /// <summary>An enumeration alarm's row built without an alarm item gives the alarm's type text.</summary>
        [Fact]
        public void AnEnumerationAlarmRowWithoutAnAlarmItemGivesItsType()
        {
            var row = (Graphics.Objects.ViewModel.VMAlarm)RuntimeHelpers.GetUninitializedObject(typeof(Graphics.Objects.ViewModel.VMAlarm));
            var alarm = new Kernel.Alarm.AlarmHistItem { AlarmType = Kernel.Alarm.AlarmFields.Enumeration, Type = "Enumeration", TagValue = "1" };
            typeof(Graphics.Objects.ViewModel.VMAlarm).GetField("m_alarm", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(row, alarm);

            Assert.Equal("Enumeration", row.TypeAlarm);
        }

        /// <summary>
        /// A bool property read from a screen (no constructor run) gives an empty error text, as bindings read it.
        /// </summary>
        [Fact]
        public void ALoadedBoolPropertyReadsAnEmptyError()
        {
            var value = (GBool)RuntimeHelpers.GetUninitializedObject(typeof(GBool));

            Assert.Equal("", value.Error);
        }

        /// <summary>
        /// Two new dictionaries of object tags, each holding only the unnamed default item, compare equal.
        /// </summary>
        [Fact]
        public void TwoDefaultObjectTagDictionariesCompareEqual()
        {
            Assert.Equal(0, new GDictionaryOfObjectTags().CompareTo(new GDictionaryOfObjectTags()));
        }

        /// <summary>A smart message row edited after its table's changes were accepted, as on a loaded screen: its old values are reported first.</summary>
        [Fact]
        public void EditingAnAcceptedSmartMessageRowReportsItsOldValues()
        {
            var settings = new GPropSmartMessageSettings();
            settings.ConfigurationTable.AcceptChanges();
            var reported = new List<object>();
            settings.RowChanged += (sender, rowItems) => reported.Add(rowItems[2]);

            settings.ConfigurationTable.Rows[1]["Value"] = "5";

            Assert.Equal(new object[] { "", "5" }, reported);
        }

        /// <summary>A validated combo that no object gave an accept handler validates its selection.</summary>
        [Fact]
        public void AValidatedComboWithoutAcceptHandlerValidatesItsSelection()
        {
            var combo = (GValidatedPropCombo)RuntimeHelpers.GetUninitializedObject(typeof(GValidatedPropCombo));
            typeof(GPropCombo).GetField("m_lsOptions", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(combo, new List<string> { "Main" });
            var errors = new List<Kernel.Messages.MessageData>();

            Assert.True(combo.Validate("", ref errors));
        }

        /// <summary>
        /// A multi-tag viewer with no parent document reports a screen tag as invalid instead of failing.
        /// </summary>
        [Fact]
        public void AMultiTagViewerWithoutADocumentReportsAScreenTagInvalid()
        {
            var viewer = RuntimeHelpers.GetUninitializedObject(typeof(Graphics.Objects.MultiTagViewer));
            var validate = typeof(Graphics.Objects.MultiTagViewer).GetMethod("ValidateScreenTags", BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(string) });

            Assert.Equal("#Pump" + ConfigSuite.Internationalization.StringTable.tpErrorTagScrenTag, validate.Invoke(viewer, new object[] { "#Pump" }));
        }

        /// <summary>
        /// A new multi-tag viewer row enumerated as a plain IEnumerable yields its first entry too.
        /// </summary>
        [Fact]
        public void ANewMultiTagViewerRowEnumeratesEveryEntry()
        {
            var rowType = typeof(Graphics.Objects.MultiTagViewer).Assembly.GetType("Graphics.Objects.MultiTagViewerRow");
            var row = RuntimeHelpers.GetUninitializedObject(rowType);
            var props = new Dictionary<Guid, Graphics.Objects.MultiTagViewerRowItemWrapper> { [Guid.NewGuid()] = null, [Guid.NewGuid()] = null };
            rowType.GetField("m_mProps", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(row, props);

            int count = 0;
            foreach (object entry in (System.Collections.IEnumerable)row)
                count++;
            Assert.Equal(2, count);
        }

        /// <summary>A trend pen's filler point after real points have filled its arrays grows them instead of writing past their end.</summary>
        [Fact]
        public void AFillerPointAfterAFullTrendArrayGrowsIt()
        {
            int length = Graphics.Objects.Trend.ScottPlotValue.ValuesLength;
            try
            {
                Graphics.Objects.Trend.ScottPlotValue.ValuesLength = 2;
                var values = new Graphics.Objects.Trend.ScottPlotValue();
                values.AddRealPoint(1, 10);
                values.AddRealPoint(2, 20);

                values.AddFakePoint();

                Assert.Equal(20, values.yValues[2]);
            }
            finally
            {
                Graphics.Objects.Trend.ScottPlotValue.ValuesLength = length;
            }
        }

        /// <summary>A batch of trend points is drawn up to its last point, not up to the unwritten slot after it.</summary>
        [Fact]
        public void ABatchOfTrendPointsIsDrawnUpToItsLastPoint()
        {
            var values = new Graphics.Objects.Trend.ScottPlotValue();
            values.SignalXY = new ScottPlot.Plottables.SignalXY(new ScottPlot.DataSources.SignalXYSourceDoubleArray(values.xValues, values.yValues));

            values.AddRealPoints(new double[] { 1, 2, 3 }, new double[] { 10, 20, 30 });

            Assert.Equal(2, values.SignalXY.MaxRenderIndex);
        }

        /// <summary>An alarm's acknowledge and return records are merged into its history row, and not into another occurrence's row.</summary>
        [Theory]
        [InlineData("MergeHistoryItems")]
        [InlineData("MergeAlarmHistory")]
        public void AnAlarmsFollowUpRecordsAreMergedIntoItsHistoryRow(string method)
        {
            var start = new DateTime(2024, 1, 1, 8, 0, 0);
            Kernel.Alarm.AlarmHistItem Record(DateTime started, Kernel.Alarm.EnumAlarmState state, Kernel.Alarm.EnumAlarmState last) =>
                new Kernel.Alarm.AlarmHistItem { TagName = "Pump", AlarmType = Kernel.Alarm.AlarmFields.Hi, StartTimeDate = started, AlarmStateEnum = state, LastAlarmStateEnum = last };
            var ack = Record(start, Kernel.Alarm.EnumAlarmState.ActiveAck, Kernel.Alarm.EnumAlarmState.Active);
            ack.AckTimeDate = start.AddMinutes(1);
            var returned = Record(start, Kernel.Alarm.EnumAlarmState.ReturnedAck, Kernel.Alarm.EnumAlarmState.ActiveAck);
            returned.AckTimeDate = start.AddMinutes(1);
            returned.ReturnTimeDate = start.AddMinutes(2);
            var records = new List<Kernel.Alarm.AlarmHistItem> { Record(start, Kernel.Alarm.EnumAlarmState.Active, Kernel.Alarm.EnumAlarmState.Normal), ack, returned,
                Record(start.AddHours(1), Kernel.Alarm.EnumAlarmState.Active, Kernel.Alarm.EnumAlarmState.Normal) };
            var alarm = RuntimeHelpers.GetUninitializedObject(typeof(Graphics.Objects.GAlarm));

            var rows = (List<Kernel.Alarm.AlarmHistItem>)typeof(Graphics.Objects.GAlarm).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(alarm, new object[] { records });

            Assert.Equal(2, rows.Count);
            Assert.Equal(start.AddMinutes(1), rows[0].AckTimeDate);
            Assert.Equal(start.AddMinutes(2), rows[0].ReturnTimeDate);
            Assert.Null(rows[1].AckTimeDate);
        }

        /// <summary>
        /// A group whose only child is moved by 5 inside it (its extent still the group's size) keeps that size: the
        /// bottom and right edges are measured from the moved top and left.
        /// </summary>
        [Fact]
        public void AGroupWhoseChildMovedKeepsItsSize()
        {
            GSize Size(double width, double height) { var size = new GSize(); size._Width = width; size._Height = height; return size; }
            var field = typeof(Graphics.Objects.AbstractGObject).GetField("size", BindingFlags.NonPublic | BindingFlags.Instance);
            var child = RuntimeHelpers.GetUninitializedObject(typeof(Graphics.Objects.GAlarm));
            field.SetValue(child, Size(30, 40));
            var location = new GLocation();
            location._Left = 5;
            location._Top = 5;
            typeof(Graphics.Objects.AbstractGObject).GetField("location", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(child, location);
            var group = RuntimeHelpers.GetUninitializedObject(typeof(Graphics.Objects.GGrouping));
            field.SetValue(group, Size(30, 40));
            typeof(Graphics.Objects.GGrouping).GetField("childObjects", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(group, new WPFHelpers.Collections.PHIObservableCollectionWpf<Graphics.Objects.IGraphicObject> { (Graphics.Objects.IGraphicObject)child });
            var bounds = new object[] { 0d, 0d, 0d, 0d };

            typeof(Graphics.Objects.GGrouping).GetMethod("ComputeGroupBounds", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(group, bounds);

            Assert.Equal(new object[] { 5d, 5d, 40d, 30d }, bounds);
        }

        /// <summary>
        /// A video player's source that is a video site link with a scheme is played as such a
        /// video; another web or stream link stays a camera.
        /// </summary>
        [Theory]
        [InlineData("https://www.youtube.com/watch?v=abc123XYZ", Kernel.Helpers.VideoTypeEnum.YouTube)]
        [InlineData("https://youtu.be/abc123XYZ", Kernel.Helpers.VideoTypeEnum.YouTube)]
        [InlineData("http://y2u.be/abc123XYZ", Kernel.Helpers.VideoTypeEnum.YouTube)]
        [InlineData("rtsp://camera/stream", Kernel.Helpers.VideoTypeEnum.WebCam)]
        public void AVideoSiteLinkWithASchemeIsPlayedAsSuchAVideo(string source, Kernel.Helpers.VideoTypeEnum expected)
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var expression = (GExpr)RuntimeHelpers.GetUninitializedObject(typeof(GExpr));
            typeof(GExpr).GetField("_expr", flags).SetValue(expression, source);
            var browser = RuntimeHelpers.GetUninitializedObject(typeof(GVideoBrowser));
            typeof(GVideoBrowser).GetField("sourceFile", flags).SetValue(browser, expression);
            var config = RuntimeHelpers.GetUninitializedObject(typeof(GVideoFileConfig));
            typeof(GVideoFileConfig).GetField("mGrid", flags).SetValue(config, browser);
            var player = (Graphics.Objects.GVideoPlayer)RuntimeHelpers.GetUninitializedObject(typeof(Graphics.Objects.GVideoPlayer));
            typeof(Graphics.Objects.GVideoPlayer).GetField("mrlConfig", flags).SetValue(player, config);

            Assert.Equal(expected, player.VideoType);
        }
    }
}
