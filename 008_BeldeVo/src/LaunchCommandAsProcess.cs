using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace BeldeVo
{
    public delegate void CommandOutputReceivedEventHandler(object sendingProcess, EventArgsForCommand e);

    public delegate void CommandProcessExitedEventHandler(object sendingProcess);

    /// <summary>
    /// Runs a command as a separate process with no window, raises OutputReceived for each line it
    /// writes (standard output and error) and ProcessExited once it has exited and all its output
    /// has been raised. The events are raised on the owner's thread when the owner has a handle.
    /// </summary>
    public class LaunchCommandAsProcess
    {
        ISynchronizeInvoke owner;
        string fileName;
        string arguments;

        // Standard output, standard error and the exit itself: ProcessExited follows the last.
        int pendingEnds = 3;

        public event CommandOutputReceivedEventHandler OutputReceived;
        public event CommandProcessExitedEventHandler ProcessExited;

        public LaunchCommandAsProcess(ISynchronizeInvoke owner, string fileName, string arguments)
        {
            this.owner = owner;
            // A file name without a folder is taken from the folder of the running program, where
            // the program's own executables are.
            this.fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            this.arguments = arguments;
        }

        public void Start()
        {
            var process = new Process();

            process.StartInfo.FileName = this.fileName;
            process.StartInfo.Arguments = this.arguments;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.EnableRaisingEvents = true;
            process.SynchronizingObject = this.owner;

            process.OutputDataReceived += process_DataReceived;
            process.ErrorDataReceived += process_DataReceived;
            process.Exited += (sender, e) => OnEnd(sender);

            process.Start();

            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        void process_DataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null line marks the end of that stream.
            if (e.Data == null)
            {
                OnEnd(sender);
                return;
            }

            OutputReceived?.Invoke(sender, new EventArgsForCommand(e.Data));
        }

        void OnEnd(object sender)
        {
            if (Interlocked.Decrement(ref this.pendingEnds) == 0)
            {
                ProcessExited?.Invoke(sender);
            }
        }
    }
}
