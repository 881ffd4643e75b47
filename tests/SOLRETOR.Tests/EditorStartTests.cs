/*
 * Checks the editor program's command-line handling and console run mode through Program's static
 * members. ProcessCommandLine fills runModeType, passedOnArgs and rsrGeneratorCommandLine, and
 * RunAsConsoleApplication starts the translator with the command line built there. The parsing
 * tests call ProcessCommandLine in the test process and read those fields right after it. The last
 * test runs parsing and start together in a separate application domain. That domain's
 * configuration file names a script, copied into a temporary folder, which records the arguments
 * it is started with.
 */
using System;
using System.Diagnostics;
using System.IO;
using RSRMapper;
using Xunit;

namespace SOLRETOR.Tests
{
    /// <summary>
    /// The editor's start (009 RSRMapper.exe): its command line and the console run mode. The main
    /// window itself needs a screen and is tried under Xvfb.
    /// </summary>
    public class EditorStartTests
    {
        [Fact]
        public void GuiRunModeHandsTheProjectArgumentToTheEditor()
        {
            // "-runmode gui" is taken as the mode switch; everything after it is passed on
            // unchanged.
            Program.ProcessCommandLine(new[] { "-runmode", "gui", "x.solretor4" });

            Assert.Equal(RunModeType.Gui, Program.runModeType);
            Assert.Equal(new[] { "x.solretor4" }, Program.passedOnArgs);
        }

        [Fact]
        public void ConsoleRunModeQuotesAnArgumentWithSpaces()
        {
            // In console mode the arguments are prefixed with -waitforuserinput, and each is
            // followed by a space; one containing a space is wrapped in quotes, hence "\"my
            // map.xml\"" and the trailing space.
            Program.ProcessCommandLine(new[] { "-runmode", "console", "my map.xml", "results.rml" });

            Assert.Equal("-waitforuserinput \"my map.xml\" results.rml ", Program.rsrGeneratorCommandLine);
        }

        [Fact]
        public void AnEmptyArgumentIsRefused()
        {
            // An empty string among the arguments raises InvalidDataException rather than being
            // passed on.
            Assert.Throws<InvalidDataException>(() => Program.ProcessCommandLine(new[] { "-runmode", "gui", "" }));
        }

        [Fact]
        public void ConsoleRunModeStartsTheTranslatorWithItsArgumentsAndWaitsForIt()
        {
            // A stand-in translator that records its arguments, named by RSRGeneratorFileName in a
            // .config of a separate app domain (the test process's settings are read-only).
            string folder = Path.Combine(Path.GetTempPath(), "EditorStart" + Guid.NewGuid().ToString("N"));
            // A folder unique to this run keeps args.txt from mixing with other runs.
            Directory.CreateDirectory(folder);
            string translator = Path.Combine(folder, "RSTranslator.exe");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "EditorStart", "fake-translator.sh"), translator);
            // WaitForExit makes sure the execute bit is set before the editor tries to start the
            // copied script.
            Process.Start("chmod", "+x " + translator).WaitForExit();
            string config = Path.Combine(folder, "RSRMapper.exe.config");
            // The configuration names the script by absolute path under RSRGeneratorFileName.
            File.WriteAllText(config, "<configuration><appSettings><add key=\"RSRGeneratorFileName\" value=\"" + translator + "\" /></appSettings></configuration>");

            AppDomain domain = AppDomain.CreateDomain("EditorStart", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                // DoCallBack runs the static RunConsoleMode in the new domain, so no test-instance
                // state has to cross into it.
                domain.DoCallBack(RunConsoleMode);
            }
            finally
            {
                AppDomain.Unload(domain);
            }

            // Trim removes the trailing space and line end; map.xml arrives unquoted because it
            // has no space.
            Assert.Equal("-waitforuserinput map.xml results.rml", File.ReadAllText(Path.Combine(folder, "args.txt")).Trim());
            Directory.Delete(folder, true);
        }

        private static void RunConsoleMode()
        {
            // Parsing must happen in this domain too, since the fields RunAsConsoleApplication
            // reads belong to the domain's own copy of Program.
            Program.ProcessCommandLine(new[] { "-runmode", "console", "map.xml", "results.rml" });
            // Starts the translator named in this domain's configuration and waits for it, so
            // args.txt is written before the assertions read it.
            Program.RunAsConsoleApplication();
        }
    }
}
