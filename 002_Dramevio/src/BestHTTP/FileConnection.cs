/*
 * Serves a local file as if it had arrived over HTTP. ThreadFunc opens the file named by the
 * request's Uri, puts a made-up 200 response header in front of its bytes, and passes the combined
 * stream to HTTPResponse to be parsed like any other response. Exceptions set the request to
 * Aborted, TimedOut or Error, depending on the connection state. The finally block then closes the
 * connection and settles any request still marked Processing.
 */
using System;
using System.IO;

namespace BestHTTP
{
    /// <summary>
    /// Connects to a local file specified by the Uri.
    /// </summary>
    internal sealed class FileConnection : ConnectionBase
    {
        public FileConnection(string serverAddress)
            : base(serverAddress)
        {
        }

        protected override void ThreadFunc(object param)
        {
            try
            {
                // The stream list pairs an in-memory buffer for the header with the opened file,
                // so the response reads as one header-plus-body stream.
                using (FileStream fs = new FileStream(this.CurrentRequest.CurrentUri.LocalPath, FileMode.Open, FileAccess.Read))
                using (StreamList responseHeaderWithData = new StreamList(new System.IO.MemoryStream(), fs))
                {
                    // Build a fake response header
                    responseHeaderWithData.Write("HTTP/1.1 200 Ok\r\n");
                    responseHeaderWithData.Write("Content-Type: application/octet-stream\r\n");
                    // The length comes from the open file, so a 1024-byte file gives
                    // "Content-Length: 1024" and the parser reads exactly the file's bytes as the
                    // body.
                    responseHeaderWithData.Write("Content-Length: " + fs.Length.ToString() + "\r\n");
                    responseHeaderWithData.Write("\r\n");
                    // Rewinds so the parser starts at the status line rather than after the header
                    // just written.
                    responseHeaderWithData.Seek(0, System.IO.SeekOrigin.Begin);

                    this.CurrentRequest.Response = new HTTPResponse(this.CurrentRequest, responseHeaderWithData, this.CurrentRequest.UseStreaming, false);
                    // A false result means no usable response, so Response is cleared and the
                    // finally block will mark the request as Error.
                    if (this.CurrentRequest.Response.Receive(-1, true) == false)
                        this.CurrentRequest.Response = null;
                }

                return;
            }
            catch (Exception e)
            {
                if (this.CurrentRequest != null)
                {
                    // Something gone bad, drop response
                    this.CurrentRequest.Response = null;

                    switch (State)
                    {
                        // If Abort called, set the request's state accordingly
                        case HTTPConnectionStates.AbortRequested:
                            this.CurrentRequest.State = HTTPRequestStates.Aborted;
                            break;

                        case HTTPConnectionStates.TimedOut:
                            this.CurrentRequest.State = HTTPRequestStates.TimedOut;
                            break;

                        default:
                            this.CurrentRequest.Exception = e;
                            this.CurrentRequest.State = HTTPRequestStates.Error;
                            break;
                    }
                }
                return;
            }
            finally
            {
                // Runs after both the normal and the exception path; a request still Processing
                // ends as Finished only if a Response survived.
                State = HTTPConnectionStates.Closed;

                if (this.CurrentRequest.State == HTTPRequestStates.Processing)
                {
                    // Do we have any response?
                    if (this.CurrentRequest.Response != null)
                        this.CurrentRequest.State = HTTPRequestStates.Finished;
                    else
                        this.CurrentRequest.State = HTTPRequestStates.Error;
                }
            }
        }
    }
}
