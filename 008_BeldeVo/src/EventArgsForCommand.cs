using System;

namespace BeldeVo
{
    /// <summary>
    /// One line the started command wrote to its standard output or error.
    /// </summary>
    public class EventArgsForCommand : EventArgs
    {
        public EventArgsForCommand(string outputData)
        {
            this.OutputData = outputData;
        }

        public string OutputData { get; private set; }
    }
}
