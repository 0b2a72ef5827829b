/*
 * The server end of the named pipe over which the silent setup reports its progress. Connect waits
 * for the setup, Listen raises MessageArrived for each line until the setup closes its end, and
 * Disconnect releases the pipe. Errors are reported through PipeError.
 */
using System;
using System.IO;
using System.IO.Pipes;

namespace InstallationAssistant.Tool.Piping
{
    public class PipeCommunication
    {
        /// <summary>
        /// The setup connects to this name.
        /// </summary>
        public const string PipeName = "InstallationAssistantPipe";

        /// <summary>
        /// Created in the constructor and disposed by Disconnect, after which it can't be used
        /// again, so one instance serves one connection.
        /// </summary>
        private NamedPipeServerStream _server;

        public PipeCommunication()
        {
            // Inbound only, with at most one server instance, so constructing a second
            // PipeCommunication while this pipe exists throws from the constructor rather than
            // through PipeError.
            _server = new NamedPipeServerStream(PipeName, PipeDirection.In, 1);
        }

        public void Connect()
        {
            try
            {
                // Blocks the calling thread until the setup connects; failures are not thrown to
                // the caller but raised as PipeError.
                _server.WaitForConnection();
            }
            catch (Exception ex)
            {
                OnPipeError(ex);
            }
        }

        /// <summary>
        /// Call after Connect; it blocks and raises MessageArrived on the calling thread for each
        /// line.
        /// </summary>
        public void Listen()
        {
            try
            {
                // Disposing the reader also disposes _server, so after Listen the pipe is already
                // closed and Disconnect disposes it a second time.
                using (StreamReader reader = new StreamReader(_server))
                {
                    string line;
                    // ReadLine returns null once the setup closes its end; a client that writes a,
                    // newline, b and then closes yields a, then b, then the loop ends.
                    while ((line = reader.ReadLine()) != null)
                        OnMessageArrived(line);
                }
            }
            catch (Exception ex)
            {
                OnPipeError(ex);
            }
        }

        public void Disconnect()
        {
            try
            {
                _server.Dispose();
            }
            catch (Exception ex)
            {
                OnPipeError(ex);
            }
        }

        public class MessageArrivedEventArgs : EventArgs
        {
            public string Text;

            public MessageArrivedEventArgs(string text)
            {
                Text = text;
            }
        }

        public delegate void MessageArrivedEventHandler(object sender, MessageArrivedEventArgs e);
        public event MessageArrivedEventHandler MessageArrived;

        protected virtual void OnMessageArrived(string text)
        {
            if (MessageArrived != null)
                MessageArrived(this, new MessageArrivedEventArgs(text));
        }

        public class PipeErrorEventArgs : EventArgs
        {
            public Exception ErrorException;

            public PipeErrorEventArgs(Exception errorException)
            {
                ErrorException = errorException;
            }
        }

        public delegate void PipeErrorEventHandler(object sender, PipeErrorEventArgs e);
        public event PipeErrorEventHandler PipeError;

        protected virtual void OnPipeError(Exception ex)
        {
            if (PipeError != null)
                PipeError(this, new PipeErrorEventArgs(ex));
        }
    }
}
