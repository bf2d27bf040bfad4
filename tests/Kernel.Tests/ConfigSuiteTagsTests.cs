/*
 * Checks how TagKey parses a tag reference into a name and a property index, and how
 * TagChangedCallback passes change updates to its registered handlers. TagKey drops the manager
 * path, strips spaces, upper-cases the name and reads a byte index after ";", and equality
 * compares both the name and the index.
 */
using System;
using ServiceCommonTypes.Tags;
using Xunit;

namespace Kernel.Tests
{
    public class ConfigSuiteTagsTests
    {
        [Fact]
        public void TagKeyDropsManagerPathAndReadsPropertyIndex()
        {
            // Everything up to the last "/" is dropped, the space in "Motor Speed" is removed, the
            // name is upper-cased and "3" becomes the index.
            TagKey key = new TagKey(@"Plant\Line 1/Motor Speed;3");

            Assert.Equal("MOTORSPEED", key.Name);
            Assert.Equal(3, key.PropertyIndex);
            Assert.Equal("MOTORSPEED;3", key.ToString());
            Assert.True(key.Equals(new TagKey("motorspeed", 3)));
            Assert.False(key.Equals(new TagKey("motorspeed", 4)));
        }

        [Fact]
        public void TagNameEndingInSeparatorIsKeptAsGiven()
        {
            // When nothing follows the separator, the name is returned as given instead of being
            // cut to an empty string.
            Assert.Equal("Plant/", TagKey.FormatTagName("Plant/"));
        }

        [Fact]
        public void PropertyIndexMustBeAByte()
        {
            // 300 does not fit in a byte and throws OverflowException; "x" is not a number and
            // throws FormatException.
            Assert.Throws<OverflowException>(() => new TagKey("Motor;300"));
            Assert.Throws<FormatException>(() => new TagKey("Motor;x"));
        }

        [Fact]
        public void ChangedTagsReachEachHandlerOnce()
        {
            TagChangedCallback callback = new TagChangedCallback();
            int calls = 0;
            TagChangedCallbackHandler handler = info => calls++;
            callback.RegisterOnTagChangedCallback(handler);
            // Registering the same delegate twice still gives a single call per update.
            callback.RegisterOnTagChangedCallback(handler);

            callback.UpdateChangedTags(new StateInfoWithTypeServer());
            // A null update reaches no handler, so the count stays at the one call from the update
            // above.
            callback.UpdateChangedTags(null);

            Assert.Equal(1, calls);
        }
    }
}
