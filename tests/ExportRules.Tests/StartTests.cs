/*
 * Exercises start-up: Main run by reflection with console output captured, argument parsing by
 * Params, the logged failure when the configuration file is absent, and the licence validator's
 * values.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using selmcrmi;
using ExportRules;
using Xunit;

// The tests share the program's static state, the console and the data folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExportRules.Tests
{
    public class StartTests
    {
        private static string RunMain(params string[] args)
        {
            TextWriter output = Console.Out, error = Console.Error;
            StringWriter captured = new StringWriter();
            Console.SetOut(captured);
            // Both streams go to one writer, so the returned text holds errors and normal output
            // in the order they were written.
            Console.SetError(captured);
            try
            {
                // Main is private and static; an exception escaping it would arrive wrapped in
                // TargetInvocationException.
                typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
            }
            finally
            {
                // Restored in finally so that later tests write to the real console even when Main
                // throws.
                Console.SetOut(output);
                Console.SetError(error);
            }
            return captured.ToString();
        }

        [Fact]
        public void StartWithoutLicenceLibraryRefusesAndWritesNothing()
        {
            string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(target);

            Assert.Equal("Invalid product version!", RunMain("/target:" + target).Trim());
            Assert.Empty(Directory.GetFileSystemEntries(target));
        }

        [Fact]
        public void TargetFolderIsTheValueAfterTheColon()
        {
            // Names match case-insensitively, other switches are ignored and only the first colon
            // splits, so later colons stay in the value; a switch without a colon does not count,
            // and a missing one yields an empty string.
            Params param = new Params(new[] { "/other", "/TARGET:/tmp/out:1" });
            Assert.True(param.HasParameter("target"));
            Assert.Equal("/tmp/out:1", param.FetchParamValue("target"));
            Assert.False(new Params(new[] { "/target" }).HasParameter("target"));
            Assert.Equal("", new Params(new string[0]).FetchParamValue("target"));
        }

        [Fact]
        public void FailureIsLoggedAsAnError()
        {
            // Runs Program's static initialization while the file is still present, so the failure
            // provoked below arises inside Main.
            RuntimeHelpers.RunClassConstructor(typeof(Program).TypeHandle);
            string configuration = Path.Combine(ConfigurationFile.DataFolder, "Configuration.xml");
            File.Move(configuration, configuration + ".moved");
            try
            {
                Assert.StartsWith("ERROR: Unexpected exception: ", RunMain());
            }
            finally
            {
                // Moved back in finally, since every manager loads this shared file.
                File.Move(configuration + ".moved", configuration);
            }
        }

        [Fact]
        public void ValidatorWithoutLicenceLibraryKeepsTheRefusingDefaults()
        {
            General.LicenseValidator validator = new General.LicenseValidator("");

            Assert.False(validator.IsValid);
            Assert.True(validator.IsEvaluation);
            Assert.True(validator.IsExpired);
            Assert.False(validator.HasPCI || validator.HasReportPack || validator.HasSyslog || validator.HasW3CLogs || validator.HasConnector);
        }
    }
}
