/*
 * Immutable outcome of a connection string check: a success flag, a message, a message type and
 * the connection string the check settled on.
 */
namespace SOLRETOR.Common.Helpers.ConnectionStringValidators
{
    public class ConnectionStringValidationResult
    {
        /// <summary>
        /// In the shown validators, Long marks messages that embed paths, connection strings or
        /// exception text.
        /// </summary>
        public enum MessageType { Undefined, Long, Short };
        public bool Succeeded { get; private set; }
        public string Message { get; private set; }
        public MessageType MsgType { get; private set; }
        public string ConnectionString { get; private set; }

        /// <summary>
        /// Shorthand for success with an empty message and MessageType.Undefined; the validators
        /// use it for their final success.
        /// </summary>
        public ConnectionStringValidationResult(string connectionString)
        {
            Succeeded = true;
            Message = string.Empty;
            MsgType = MessageType.Undefined;
            ConnectionString = connectionString;            
        }

        public ConnectionStringValidationResult(bool succeeded, string message, MessageType messageType, string connectionString)
        {
            Succeeded = succeeded;
            Message = message;
            MsgType = messageType;
            ConnectionString = connectionString;
        }

    } //Class
} //Namespace
