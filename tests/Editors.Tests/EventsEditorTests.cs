/*
 * Tests for event editing rules that need no WPF. ItemAllocator swaps its Selected event for a new
 * one when its kind string changes, and keeps it when the kind is unchanged.
 * EventsHeaderProperties builds its enable expression from the Enable text and the document name.
 * EventsList_Contract checks candidate passwords against a stored hash that UpdateEPHC refreshes.
 * CalendarDaily writes its day count through to the wrapped daily calendar and raises two
 * differently named change notices.
 */
using ConfigSuite.Internationalization;
using EventsEditor;
using EventsEditor.EventKernel;
using Kernel.Logic;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// 030 EventsEditor: the events' own rules. EventsDocument overrides members whose signatures
    /// name WPF types, so it (and EventsList_Contract's serializer, which reflects over its Document)
    /// does not load here; the document's save and open are not run.
    /// </summary>
    public class EventsEditorTests
    {
        [Fact]
        public void ChangingARowsKindSwapsItsEventForOneOfThatKind()
        {
            // The view's row (EventsWrapper.EventType) goes through its ItemAllocator.
            ItemAllocator<IEvent> allocator = new ItemAllocator<IEvent>(new EventTagTrigger());
            // The original trigger is kept so the next step can check that choosing the kind
            // already held keeps the very same object.
            object tag = allocator.Selected;

            allocator.EventType = StringTable.ListEvent_ComboTrigger;
            Assert.Same(tag, allocator.Selected);

            // A different kind replaces Selected with a new event of that kind. A new condition
            // starts with "true" as its trigger text, and EventType then reads back the kind
            // string just set.
            allocator.EventType = StringTable.ListEvent_ComboCondition;
            EventCondition condition = Assert.IsType<EventCondition>(allocator.Selected);
            Assert.Equal("true", condition.ConditionTrigger);
            Assert.Equal(StringTable.ListEvent_ComboCondition, allocator.EventType);

            allocator.EventType = StringTable.ListEvent_ComboCalendar;
            Assert.IsType<EventCalendar>(allocator.Selected);
            // The event's own Type field agrees with the class the allocator chose: EventCalendar
            // gives EnumEventType.Calendar.
            Assert.Equal(EnumEventType.Calendar, ((AbstractEvent)allocator.Selected).Type);
        }

        [Fact]
        public void EnableTextBecomesTheDocumentsEnableExpression()
        {
            EventsHeaderProperties header = new EventsHeaderProperties();

            // Enable is still unset here, so the expression is named after the document plus
            // "_Enable", e.g. "Plant_Events_Enable", and its source is "true".
            header.UpdateEnableLogic("Plant_Events");
            Assert.Equal("Plant_Events_Enable", header.EnableLogic.FunctionName);
            Assert.Equal("true", header.EnableLogic.SourceCode);

            ILogicalExpr expression = header.EnableLogic;
            header.Enable = "@Pump > 2";
            // With the same document name, the expression object is kept and only its source takes
            // the new Enable text.
            header.UpdateEnableLogic("Plant_Events");
            Assert.Same(expression, header.EnableLogic);
            Assert.Equal("@Pump > 2", header.EnableLogic.SourceCode);

            // A different name builds a new expression, "Renamed_Enable", rather than renaming the
            // held one.
            header.UpdateEnableLogic("Renamed");
            Assert.NotSame(expression, header.EnableLogic);
            Assert.Equal("Renamed_Enable", header.EnableLogic.FunctionName);
        }

        [Fact]
        public void EngineeringPasswordHashAdmitsOnlyItsPassword()
        {
            EventsList_Contract contract = new EventsList_Contract();
            // A fresh contract, with no password ever set, passes the check that takes no
            // argument.
            Assert.True(contract.ValidateEPHC());

            contract.EngineeringPassword = "secret";
            // The hash is refreshed after the password is set, and from then on only "secret"
            // passes the check with an argument.
            contract.UpdateEPHC();
            Assert.True(contract.ValidateEPHC());
            Assert.True(contract.ValidateEPHC("secret"));
            Assert.False(contract.ValidateEPHC("other"));

            contract.EngineeringPassword = null;
            // With the password cleared after a hash was taken, the check that takes no argument
            // fails, unlike the fresh contract at the start.
            Assert.False(contract.ValidateEPHC());
        }

        [Fact]
        public void AnAllocatorWithoutAnEventTakesTheFirstKindSet()
        {
            // Data that is not an event leaves the allocator empty until a kind is chosen.
            ItemAllocator<IEvent> allocator = new ItemAllocator<IEvent>("not an event");

            // The first kind set fills the empty allocator with a new event of that kind.
            allocator.EventType = StringTable.ListEvent_ComboInterval;
            Assert.IsType<EventInterval>(allocator.Selected);
            Assert.Equal(StringTable.ListEvent_ComboInterval, allocator.EventType);
        }

        [Fact]
        public void ADailyCountChangeNamesTheBoundPropertyAndItsUndoStep()
        {
            EventCalendar calendar = new EventCalendar();
            // evWrapper holds the daily pattern that the control edits; its day count starts at 1.
            calendar.evWrapper = new EventDailyCalendar { RecurEvery_Days = 1 };
            EventsEditor.Controls.CalendarDaily daily = new EventsEditor.Controls.CalendarDaily(calendar);
            System.Collections.Generic.List<string> changing = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> changed = new System.Collections.Generic.List<string>();
            daily.PropertyChanging += (sender, e) => changing.Add(e.PropertyName);
            daily.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            daily.recurEvery_Days = 3;

            Assert.Equal(3, ((EventDailyCalendar)calendar.evWrapper).RecurEvery_Days);
            // The row records its undo step on the changing name; the view's text box binds recurEvery_Days.
            Assert.Equal(new[] { "CDlRecurEvery_Days" }, changing);
            Assert.Equal(new[] { "recurEvery_Days" }, changed);
        }
    }
}
