using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using BeldeVo;
using Xunit;

namespace SOLRETOR.Tests
{
    /// <summary>
    /// The translator window (008 BeldeVo) runs RSTranslator.exe through LaunchCommandAsProcess and
    /// shows each line it writes. The window itself needs a screen and is tried under Xvfb.
    /// </summary>
    public class BeldeVoTests
    {
        [Fact]
        public void TheTranslatorBesideTheProgramRunsAndItsRefusalIsRaisedBeforeTheExit()
        {
            var run = Launch("RSTranslator.exe", " -holdingssourcetype csv -securitiessourcetype csv -outputfiletype rml4");

            // Here the translator refuses its licence, and that refusal is its output.
            Assert.Equal(new[] { "The current license key does not support RSTranslator. Please contact TalsaVel." }, run.Lines);
            Assert.Equal(2, run.ExitCode);
        }

        [Fact]
        public void ErrorLinesAreRaisedTooAndTheExitComesAfterTheLastLine()
        {
            var run = Launch("/bin/sh", "-c \"echo a; echo b >&2; echo c; exit 3\"");

            Assert.Equal(3, run.Lines.Count);
            Assert.Contains("b", run.Lines);
            Assert.Equal(new[] { "a", "c" }, run.Lines.FindAll(l => l != "b"));
            Assert.Equal(3, run.ExitCode);
        }

        private class Run
        {
            public List<string> Lines = new List<string>();
            public int ExitCode = -1;
        }

        private static Run Launch(string fileName, string arguments)
        {
            var run = new Run();
            var lines = new List<string>();
            var exited = new ManualResetEventSlim();
            var launch = new LaunchCommandAsProcess(null, fileName, arguments);
            launch.OutputReceived += (sender, e) => { lock (lines) lines.Add(e.OutputData); };
            // Only the lines raised before the exit are kept.
            launch.ProcessExited += sender =>
            {
                lock (lines) run.Lines.AddRange(lines);
                run.ExitCode = ((Process)sender).ExitCode;
                exited.Set();
            };

            launch.Start();

            Assert.True(exited.Wait(30000));
            return run;
        }
    }
}
