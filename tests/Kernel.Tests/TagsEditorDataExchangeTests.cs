/*
 * Each test starts from an empty TagManager with one document, Plant, whose tags file lies in a
 * fresh temp folder, and Dispose resets the manager and deletes the folder. The first test sets
 * the data exchange fields and a high limit alarm's hysteresis on one tag, then saves, resets,
 * reloads from the file and compares. A second, untouched tag shows the defaults that come back.
 * The second test drives TagDataExchangeSettingsModel through a tag that has both the publish and
 * remote flags set.
 */
using System;
using System.IO;
using Kernel.DataExchange;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>
    /// What the tags editor (013) writes on a tag and reads back: its data exchange settings and a
    /// limit alarm's hysteresis kept through the tags file, and the rules of the Data Exchange
    /// dialog's model (one mode at a time, a valid namespace path, the suggested path).
    /// </summary>
    [Collection("TagManager")]
    public class TagsEditorDataExchangeTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "TagsEditorDataExchange_" + Guid.NewGuid().ToString("N"));

        public TagsEditorDataExchangeTests()
        {
            TagManager.Reset();
            Directory.CreateDirectory(folder);
            // The path is set so Save writes into the test folder.
            TagManager.CreateManager("Plant", false).FilePath = Path.Combine(folder, "Plant.tg");
        }

        public void Dispose()
        {
            TagManager.Reset();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DataExchangeSettingsAndHysteresisAreSavedWithTheTag()
        {
            TagManager.CreateTag("Plant", "Level", "Float");
            TagManager.CreateTag("Plant", "Pump", "Boolean");
            ITag level = TagManager.GetITag("Level");
            level.IsRemoteTag = true;
            level.RemoteNamespacePath = "Site/Tank/Level";
            level.RemoteConnectionName = "Broker";
            level.RemoteTimeoutMs = 2500;
            level.RemoteQualityBehavior = RemoteQualityBehavior.UseFallbackValue;
            level.PublishDeadband = 0.5;
            // Float tags implement ITagNumeric, which holds the limit alarms.
            ITagNumeric numeric = (ITagNumeric)level;
            numeric.IsLimitAlarmHiEnabled = true;
            // The hysteresis is set as the text "2" and read back as the same text.
            numeric.LimitAlarmHi.Hysteresis.Value = "2";
            TagManager.GetManager("Plant").Save();

            // Reset comes before the reload, so every assert reads the file's content and not the
            // object in memory.
            TagManager.Reset();
            TagManager.ReloadPersistent(Path.Combine(folder, "Plant.tg"), false);

            ITag loaded = TagManager.GetITag("Level");
            Assert.True(loaded.IsRemoteTag);
            Assert.Equal("Site/Tank/Level", loaded.RemoteNamespacePath);
            Assert.Equal("Broker", loaded.RemoteConnectionName);
            Assert.Equal(2500, loaded.RemoteTimeoutMs);
            Assert.Equal(RemoteQualityBehavior.UseFallbackValue, loaded.RemoteQualityBehavior);
            Assert.Equal(0.5, loaded.PublishDeadband);
            Assert.Equal("2", ((ITagNumeric)loaded).LimitAlarmHi.Hysteresis.ValueString);

            ITag untouched = TagManager.GetITag("Pump");
            Assert.False(untouched.PublishEnabled);
            // Defaults for a tag whose exchange settings were never touched: publish off at 1000
            // ms and on change, remote read-only, a 5000 ms timeout, and MarkBad on bad quality.
            Assert.Equal(1000, untouched.PublishIntervalMs);
            Assert.True(untouched.PublishOnChange);
            Assert.True(untouched.RemoteReadOnly);
            Assert.Equal(5000, untouched.RemoteTimeoutMs);
            Assert.Equal(RemoteQualityBehavior.MarkBad, untouched.RemoteQualityBehavior);
        }

        [Fact]
        public void TheDialogModelWritesOneModeAndRefusesAnInvalidPath()
        {
            TagManager.CreateTag("Plant", "Speed", "Integer");
            ITag speed = TagManager.GetITag("Speed");
            speed.PublishEnabled = true;
            // Having both flags set is the conflict the model reports, and the model opens in
            // remote proxy mode.
            speed.IsRemoteTag = true;
            TagDataExchangeSettingsModel model = new TagDataExchangeSettingsModel(speed);
            Assert.True(model.HasLegacyConflict);
            Assert.Equal(TagDataExchangeMode.RemoteProxy, model.Mode);

            model.Mode = TagDataExchangeMode.PublishLocal;
            // '+' is refused in a namespace path; the failed apply leaves the tag unchanged, and
            // the message names the character.
            model.NamespacePath = "Plant/+/Speed";
            string message;
            Assert.False(model.ApplyToTag(speed, out message));
            Assert.Contains("+", message);
            Assert.True(speed.IsRemoteTag);

            // Validate proposes the Publish target, and ApplySuggestion writes the tag's
            // normalized name as the path.
            TagDataExchangeSettingsValidationResult result = model.Validate();
            Assert.Equal(TagDataExchangeNamespaceTarget.Publish, result.SuggestedTarget);
            Assert.True(model.ApplySuggestion(out message));
            Assert.Equal(NamespacePathValidator.NormalizePath(speed.Name.ValueString), model.NamespacePath);

            // Applying publish mode turns off the remote flag and clears the remote path, which
            // ends the conflict.
            Assert.True(model.ApplyToTag(speed, out message));
            Assert.True(speed.PublishEnabled);
            Assert.False(speed.IsRemoteTag);
            Assert.Equal(model.NamespacePath, speed.NamespacePath);
            Assert.Equal("", speed.RemoteNamespacePath);
            Assert.False(model.HasLegacyConflict);
        }
    }
}
