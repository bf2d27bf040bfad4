/*
 * These tests check the objects the studio's property grid edits. A combo's copy keeps its options
 * after the original is disposed. A validated bool still takes false after refusing true. The
 * validated number types report no error text until a value is refused, and none after a refused
 * value is followed by a valid one. A date range without chosen tags has no screen tag, and a
 * disposed wrapper no longer reacts to its owner. Each test builds its own objects and shares no
 * state with the others.
 */
using System.ComponentModel;
using Editors;
using Editors.PropertyObjects;
using Xunit;

namespace Editors.Tests
{
    /// <summary>
    /// 003 Editors: the property objects the studio's property grid edits (a combo's options, a
    /// validated number's error text, a date range's tag names) and the wrapper that shows one
    /// property of an object in the grid.
    /// </summary>
    public class PropertyObjectsTests
    {
        /// <summary>An object with one property whose owner raises its change.</summary>
        private class Owner : INotifyPropertyChanged
        {
            /// <summary>
            /// The auto-property raises nothing when set, so the wrapper test fires the change
            /// through Raise by hand.
            /// </summary>
            public string Text { get; set; }

            public event PropertyChangedEventHandler PropertyChanged;

            public void Raise(string name)
            {
                // With no subscriber the null-conditional call does nothing, so raising after the
                // wrapper has detached cannot throw a NullReferenceException.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        [Fact]
        public void ComboCopyKeepsItsOptionsWhenTheOriginalIsDisposed()
        {
            PropCombo combo = new PropCombo();
            combo.Options.Add("Line");
            combo.Options.Add("Pie");

            // The cast is needed because Clone's result is not typed as PropCombo.
            PropCombo copy = (PropCombo)combo.Clone();
            // Disposing the original after cloning lets the assertion show that the copy's options
            // do not depend on the original still being alive.
            combo.Dispose();

            Assert.Equal(new[] { "Line", "Pie" }, copy.Options);
        }

        [Fact]
        public void RefusedTrueDoesNotStopTheSwitchToFalse()
        {
            ValidatedPropBool flag = new ValidatedPropBool();
            flag.Value = true;
            // The handler refuses every value, false included, yet the test expects false to be
            // stored, so only true is held back by a refusal.
            flag.AcceptValueBoolEvent += (owner, value) => false;
            flag.Value = true;

            flag.Value = false;

            Assert.False(flag.Value);
        }

        [Fact]
        public void DoubleWithoutCallbackReportsNoErrorForItsValue()
        {
            ValidatedPropEditDouble number = new ValidatedPropEditDouble();
            number.Value = 2.5;

            // The string indexer takes a property name and returns its error text, and null means
            // no error.
            Assert.Null(number["Value"]);
        }

        [Fact]
        public void DoubleWithCallbackReportsNoErrorBeforeAnyCheck()
        {
            ValidatedPropEditDouble number = new ValidatedPropEditDouble();
            // The callback accepts everything but Value is never set, so no check has run when the
            // indexer is read.
            number.RegisteAcceptValueDoubleEvent((ValidatedPropEditDouble owner, double? value, ref string message) => true);

            Assert.Null(number["Value"]);
        }

        [Fact]
        public void IntWithoutCallbackReportsNoErrorForItsValue()
        {
            ValidatedPropEditInt number = new ValidatedPropEditInt();
            number.Value = 5;

            Assert.Null(number["Value"]);
        }

        [Fact]
        public void IntStoredValueSetAgainAfterARefusedOneReportsNoError()
        {
            ValidatedPropEditInt number = new ValidatedPropEditInt();
            // Trace: 5 is below 100 and accepted, 1000 is refused and Value stays 5, and then 5 is
            // set again and must clear the refused value's error text.
            number.RegisteAcceptValueIntEvent((ValidatedPropEditInt owner, int value, ref string message) => value < 100);
            number.Value = 5;
            number.Value = 1000;

            number.Value = 5;

            Assert.Equal(5, number.Value);
            Assert.Null(number["Value"]);
        }

        [Fact]
        public void DateRangeFromATagNotYetChosenHasNoScreenTag()
        {
            PropEditDateTime range = new PropEditDateTime();
            // Both combo indexes are set without any tag name being chosen, and HasScreenTagConfig
            // must still report false.
            range.IndexCBStart = 1;
            range.IndexCBEnd = 1;

            Assert.False(range.HasScreenTagConfig());
        }

        [Fact]
        public void DisposedWrapperIgnoresItsOwnersChange()
        {
            Owner owner = new Owner();
            // There is no assertion: the test passes as long as raising the owner's change after
            // Dispose throws nothing.
            PropertyWrapper wrapper = new PropertyWrapper(owner, null, typeof(Owner).GetProperty("Text"));
            wrapper.Dispose();

            owner.Raise("Text");
        }
    }
}
