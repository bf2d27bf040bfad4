/*
 * Covers the data-exchange rules and their storage. NamespacePathValidator normalizes and
 * validates topic paths, and DataExchangeAclEvaluator decides from an ordered rule list whether a
 * connection may write a path. The settings test saves a connection whose password has been
 * protected, reopens the project, and checks that only the protected form comes back and still
 * unprotects to the original secret.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.Classes;
using ServiceCommonTypes.DataExchange;
using Xunit;

namespace Kernel.Tests
{
    public class DataExchangeRulesTests
    {
        [Fact]
        public void NamespacePathIsNormalizedAndAWildcardIsRejected()
        {
            // Trimming, turning "\" into "/", dropping empty segments and trimming each segment
            // turns " /Plant\Line1// Motor /" into "Plant/Line1/Motor".
            Assert.Equal("Plant/Line1/Motor", NamespacePathValidator.NormalizePath(" /Plant\\Line1// Motor /"));

            NamespacePathValidationResult rejected = NamespacePathValidator.Validate("Plant/+/Speed", false);
            Assert.False(rejected.IsValid);
            // The error message names the wildcard it rejected.
            Assert.Contains("+", rejected.ErrorMessage);

            Assert.False(NamespacePathValidator.Validate(" / ", false).IsValid);
            // " / " normalizes to an empty path, which is valid only when the second argument is
            // true.
            Assert.True(NamespacePathValidator.Validate(" / ", true).IsValid);
        }

        [Fact]
        public void WriteIsAllowedByAMatchingRuleAndDeniedByADenyRuleOrNoMatch()
        {
            var rules = new List<ServiceCommonTypes.DataExchange.DataExchangeWriteAclRule>
            {
                new ServiceCommonTypes.DataExchange.DataExchangeWriteAclRule { ConnectionName = "*", NamespacePattern = "Plant/Line1/*", AllowWrite = true },
                new ServiceCommonTypes.DataExchange.DataExchangeWriteAclRule { ConnectionName = "Broker2", NamespacePattern = "*", AllowWrite = false },
                new ServiceCommonTypes.DataExchange.DataExchangeWriteAclRule { Enabled = false, ConnectionName = "*", NamespacePattern = "*", AllowWrite = true },
            };

            // Broker1 matches the first rule even with a lower-case path, so pattern matching
            // ignores case.
            Assert.True(DataExchangeAclEvaluator.EvaluateWrite(rules, "Broker1", "plant/line1/Motor/Speed").Allowed);
            // Broker2 matches both the allow rule and its own deny rule, and the write is denied,
            // so the deny rule prevails.
            Assert.False(DataExchangeAclEvaluator.EvaluateWrite(rules, "Broker2", "Plant/Line1/Motor").Allowed);
            Assert.False(DataExchangeAclEvaluator.EvaluateWrite(rules, "Broker1", "Plant/Line10/Motor").Allowed);
        }
    }

    [Collection("ProjectSettingsHandler")]
    public class DataExchangeSettingsTests : IDisposable
    {
        /// <summary>
        /// A separate GUID-named folder per test instance, deleted with its project file in
        /// Dispose.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "dataexchange-" + Guid.NewGuid().ToString("N"));
        private readonly string _file;

        public DataExchangeSettingsTests()
        {
            Directory.CreateDirectory(_dir);
            _file = Path.Combine(_dir, "project.xml");
        }

        public void Dispose()
        {
            ProjectSettingsHandler.CloseProjectSettings(false);
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void ConnectionIsSavedAndLoadedBackWithTheProjectSettings()
        {
            ProjectSettingsHandler.newProjectSettings(_file);
            var connection = new DataExchangeConnection { Name = "Plant1", Host = "127.0.0.1", Port = 1883, Enabled = true, Protocol = "Mqtt", Password = "secret" };
            // The plain Password is moved into ProtectedPassword before saving; after reload
            // Password is empty and only the protected form is kept.
            DataExchangeCredentialProtector.MigrateLegacyPassword(connection);
            ProjectSettingsHandler.SaveDataExchangeConnections(new List<DataExchangeConnection> { connection });
            ProjectSettingsHandler.DataExchangeDefaultRemoteTimeoutMs = 2500;
            ProjectSettingsHandler.CloseProjectSettings(false);

            Assert.True(ProjectSettingsHandler.initProjectSettings(_file));

            DataExchangeConnection loaded = Assert.Single(ProjectSettingsHandler.DataExchangeConnections);
            Assert.Equal("Plant1", loaded.Name);
            Assert.Equal(1883, loaded.Port);
            Assert.Equal("", loaded.Password);
            Assert.NotEqual("secret", loaded.ProtectedPassword);
            // TryUnprotect must recover the original text from the reloaded protected value; the
            // third output is discarded.
            Assert.True(DataExchangeCredentialProtector.TryUnprotect(loaded.ProtectedPassword, out string password, out _));
            Assert.Equal("secret", password);
            Assert.Equal(2500, ProjectSettingsHandler.DataExchangeDefaultRemoteTimeoutMs);
        }
    }
}
