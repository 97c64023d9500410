/*
 * Sends encoded audio and its expected phrase to a speech-scoring server over raw TCP, then turns
 * the reply into scores and points. QasarSocketHandler.SendAsync starts a thread that calls
 * QasarSocket.SendRecieve. That method connects through GetQasarSocket, writes one packet, reads
 * until "]]" and hands the text to HandleResponse. Results travel through the handler singleton:
 * responsString holds the reply, SocketState moves to Completed, Error or None, and each change
 * raises OnQasarSocketStateChanged on whichever thread made it. ConvertStringToQasarResults parses
 * the reply into QasarResult objects, and ScoreToPoints maps a score to points by try number.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

namespace Dramevio.ASR
{
    /// <summary>
    /// One scored entry of the reply, kept as the eight raw text fields in the order
    /// ConvertStringToQasarResults reads them.
    /// </summary>
    public class QasarResult
    {
        public QasarResult()
        {
            this.phrase = string.Empty;
            this.wordTag = string.Empty;
            this.totalScore = string.Empty;
            this.pronScore = string.Empty;
            this.recTone = string.Empty;
            this.unknown1 = string.Empty;
            this.pitchData = string.Empty;
            this.unknown3 = string.Empty;
        }

        public QasarResult(string phrase, string wordTag, string totalScore, string pronScore, string recTone, string unknown1, string pitchData, string unknown3)
        {
            this.phrase = phrase;
            this.wordTag = wordTag;
            this.totalScore = totalScore;
            this.pronScore = pronScore;
            this.recTone = recTone;
            this.unknown1 = unknown1;
            this.pitchData = pitchData;
            this.unknown3 = unknown3;
        }

        public string phrase { get; set; }
		public string wordTag { get; set; }
		public string totalScore { get; set; }
		public string pronScore { get; set; }
		public string recTone { get; set; }
		public string unknown1 { get; set; }
		public string pitchData { get; set; }
		public string unknown3 { get; set; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[QasarResult] ");
            sb.Append("phrase-");
            sb.Append(this.phrase);
            sb.Append(" wordTag-");
            sb.Append(this.wordTag);
            sb.Append(" totalScore-");
            sb.Append(this.totalScore);
            sb.Append(" pronScore-");
            sb.Append(this.pronScore);
            sb.Append(" recTone-");
            sb.Append(this.recTone);
            sb.Append(" unknown1-");
            sb.Append(this.unknown1);
            sb.Append(" pitchData-");
            sb.Append(this.pitchData);
            sb.Append(" unknown3-");
            sb.Append(this.unknown3);
            return sb.ToString();
        }

        /// <summary>
        /// totalScore must hold an integer string; int.Parse throws FormatException on text such as
        /// "85.5" or an empty value.
        /// </summary>
        public int ToPoints(int tryNum)
        {
            return ScoreToPoints(int.Parse(this.totalScore), tryNum);
        }

        /// <summary>
        /// The matrix row is the try number and the column is the ScoreLevel value. For example,
        /// score 85 on tryNum 1 is good (2), and row 1 is {0, 4, 6, 8}, so it earns 6 points. A
        /// tryNum of 3 or more earns 0.
        /// </summary>
        public static int ScoreToPoints(int score, int tryNum)
        {
            if (tryNum < 3)
            {
                return DRAMEVIO_POINT_MATRIX[tryNum, (int)QasarScoreToDramevioScoreLevel(score)];
            }

            return 0;
        }

        /// <summary>
        /// Converts percent Qasar score (integer value in [0, 100]) to score level
        /// </summary>
        public static ScoreLevel QasarScoreToDramevioScoreLevel(float qasarScore)
        {
            // Each threshold is an inclusive lower bound: 90 is excellent, 89.9 is good, 55 is
            // fair and 54.9 is poor.
            if (qasarScore >= 90f)
            {
                return ScoreLevel.excellent;
            }
            else if (qasarScore >= 80f)
            {
                return ScoreLevel.good;
            }
            else if (qasarScore >= 55f)
            {
                return ScoreLevel.fair;
            }
            else
            {
                return ScoreLevel.poor;
            }
        }

        public static string QasarScoreToDramevioScoreLevelIdentifier(float qasarScore)
        {
            if (qasarScore >= 90f)
            {
                return "e";
            }
            else if (qasarScore >= 80f)
            {
                return "g";
            }
            else if (qasarScore >= 55f)
            {
                return "f";
            }
            else
            {
                return "p";
            }
        }

        /// <summary>
        /// A poor result earns 0 on every try, and each later try pays less for the same level.
        /// </summary>
        public static int[,] DRAMEVIO_POINT_MATRIX = new int[3, 4] { { 0, 6, 8, 10 }, { 0, 4, 6, 8 }, { 0, 1, 2, 3 } };
        /// <summary>
        /// These numeric values are the column indexes into DRAMEVIO_POINT_MATRIX, so changing them
        /// changes the points awarded.
        /// </summary>
        public enum ScoreLevel { excellent = 3, good = 2, fair = 1, poor = 0 };
    }

    public class QasarSocket
    {
        private const int _SOCKET_TIMEOUT = 15;     // seconds

        /// <summary>
        /// Together with _DELIMITER this frames the text part of the request,
        /// AUDIO;==;Q;==;locale;==;phrase;==;, which comes before the length prefix and the audio.
        /// </summary>
        private const string _HEADER = "AUDIO;==;";
        private const string _DELIMITER = ";==;";

        private static readonly char[] _COMMA_CHAR = new char[1] { ',' };
        /// <summary>
        /// Splitting on this string consumes the closing bracket of every result array except the
        /// last.
        /// </summary>
        private static readonly string[] _JSON_ARRAY_DELIMITER = new string[1] { "]," };

        /// <summary>
        /// State passed through BeginReceive, so each OnReceiveCallBack call can reach the socket,
        /// reuse the buffer and add to the text gathered so far.
        /// </summary>
        public class StateObject
        {
            // Client socket.
            public Socket workSocket = null;
            // Size of receive buffer.
            public int bufferSize = 0;
            // Receive buffer.
            public byte[] buffer;
            // Received data string.
            public StringBuilder sb = new StringBuilder();

            public StateObject(Socket _s, int _bufferSize)
            {
                bufferSize = _bufferSize;
                workSocket = _s;
                buffer = new byte[bufferSize];
            }
        }

        //----------
        public QasarSocket()
        {
        }

        /// <summary>
        /// Resolves the host and tries each address in turn, returning the first socket that
        /// connects. A refused address is closed and skipped. Any other failure, such as a DNS
        /// error, returns null, and so does running out of addresses. The port comes from the Uri,
        /// so a host given without one gets 80.
        /// </summary>
        public static Socket GetQasarSocket(Uri uri, int socketTimeoutMs)
        {
            Debug.Log("Get socket " + uri);

            try
            {
                IPHostEntry heserver = Dns.GetHostEntry(uri.DnsSafeHost);
                foreach (IPAddress ipAddress in heserver.AddressList)
                {
                    IPEndPoint ipEndPoint = new IPEndPoint(ipAddress, uri.Port);

                    Socket tempSocket = new Socket(ipEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    tempSocket.SendTimeout = socketTimeoutMs;
                    tempSocket.ReceiveTimeout = socketTimeoutMs;

                    // Connect to the remote endpoint; one that refuses leaves the next address to try.
                    try
                    {
                        tempSocket.Connect(ipEndPoint);
                    }
                    catch (SocketException)
                    {
                        tempSocket.Close();
                        continue;
                    }
                    if (tempSocket.Connected)
                    {
                        Debug.Log("<color=cyan>Connected at " + ipEndPoint.Address + "</color>");
                        return tempSocket;
                    }
                }
            }
            catch
            {
                return null;
            }

            return null;
        }

        public static void OnReceiveCallBack(IAsyncResult ar)
        {

            // When it's not waiting, it means it's timed out
            if (QasarSocketHandler.Instance.SocketState != QasarSocketHandler.State.Waiting)
            {
                Debug.Log("<color=olive>TIMEOUT</color>");
                return;
            }
            try
            {
                StateObject so = (StateObject)ar.AsyncState;
                Socket s = so.workSocket;

                int read = s.EndReceive(ar);

                // A read of 0 means the peer closed the connection; the code then falls through
                // and hands over whatever text was gathered.
                if (read > 0)
                {
                    // Store received data
                    so.sb.Append(Encoding.UTF8.GetString(so.buffer, 0, read));
                    string received = so.sb.ToString();
                    // Each chunk is decoded on its own and appended. Receiving goes on with the
                    // same state object until "]]" appears anywhere in the gathered text.
                    if (received.Contains("]]") == false)
                    {
                        //didn't got terminator. look again.
                        s.BeginReceive(so.buffer, 0, so.bufferSize, SocketFlags.None, OnReceiveCallBack, so);
                        return;
                    }
                }

                // Reached on the terminator or on a closed connection. More than one character
                // counts as a reply, even without the terminator; otherwise the handler goes back
                // to None.
                if (so.sb.Length > 1)
                {
                    string strContent = so.sb.ToString();
                    HandleResponse(strContent);
                }
                else
                {
                    QasarSocketHandler.Instance.Stop();
                    Debug.LogError("Qasar server returned 0 length data");
                }
            }
            catch (Exception ex)
            {
                //timeout can occur while the socket is placed in here.
                QasarSocketHandler.Instance.Stop();
                Debug.LogError("EXCEPTION ERROR : " + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Stores the reply before changing the state, so a listener woken by Completed can already
        /// read responsString.
        /// </summary>
        private static void HandleResponse(string respsStr)
        {
            Debug.Log("<color=lime>" + respsStr + "</color>");

            QasarSocketHandler.Instance.responsString = respsStr;
            QasarSocketHandler.Instance.SocketState = QasarSocketHandler.State.Completed;
        }

        /// <summary>
        /// Send and receive
        /// </summary>
        public static void SendRecieve(string qasarHost, string targetLocale, string phrase, byte[] bv32EncodedAudio)
        {
            // Used when no host is given. A given host is read as host[:port] behind an http
            // scheme.
            Uri qasarDefaultAddress = new Uri("http://asr.api-server.example:443/");
            if (string.IsNullOrEmpty(qasarHost) == false)
                qasarDefaultAddress = new Uri("http://" + qasarHost);

            Socket s = GetQasarSocket(qasarDefaultAddress, _SOCKET_TIMEOUT * 1000);

            StringBuilder packetReceiver = new StringBuilder();

            if (s != null)
            {
                Debug.Log("Socket connected");
                MemoryStream packet = new MemoryStream();
                StringBuilder contentBuilder = new StringBuilder();
                contentBuilder.Append(_HEADER);
                contentBuilder.Append("Q");
                contentBuilder.Append(_DELIMITER);
                contentBuilder.Append(targetLocale.Replace("_", "-"));
                contentBuilder.Append(_DELIMITER);
                contentBuilder.Append(phrase);
                contentBuilder.Append(_DELIMITER);

                byte[] contentBytes = Encoding.UTF8.GetBytes(contentBuilder.ToString());
                packet.Write(contentBytes, 0, contentBytes.Length);

                // Four-byte length of the audio in big-endian order. On a little-endian machine
                // the bytes are reversed, so 1000 bytes is sent as 00 00 03 E8.
                byte[] lengthOfData = System.BitConverter.GetBytes(bv32EncodedAudio.Length);
                if (System.BitConverter.IsLittleEndian)
                    System.Array.Reverse(lengthOfData);

                packet.Write(lengthOfData, 0, lengthOfData.Length);
                packet.Write(bv32EncodedAudio, 0, bv32EncodedAudio.Length);
                Debug.Log(string.Format("Trying to send stream ({0} bytes)", packet.Length));
                // Sending
                int numSent = s.Send(packet.ToArray(), 0);
                // A partial send is only logged; reading the reply goes ahead either way.
                if (numSent != packet.Length)
                {
                    Debug.LogError("====> socket.send length does not match. Data = " + packet.Length + ". Num sent = " + numSent);
                }
                else
                {
                    Debug.Log("<color=cyan>socket.send : Data = " + packet.Length + ". Num sent = " + numSent + "</color>");
                }

                int bytesRead = 0;
                int RECIEVE_PACKET_SIZE = 256;        // 256 bytes should be enough.
                byte[] recievedBytes = new byte[RECIEVE_PACKET_SIZE];

                Debug.Log("Trying to receive response");
                try     // We have to close the socket before we throw exception.
                {
                    // Reads 256-byte chunks until the peer closes (a read of 0) or "]]" appears. A
                    // read that outlasts the receive timeout throws; the socket is still closed in
                    // finally, and the exception reaches Send.
                    do
                    {
                        bytesRead = s.Receive(recievedBytes, recievedBytes.Length, SocketFlags.None);
                        packetReceiver.Append(Encoding.UTF8.GetString(recievedBytes, 0, bytesRead));
                        Debug.Log(String.Format("Received {0} bytes", bytesRead));

                    } while (bytesRead > 0 && packetReceiver.ToString().Contains("]]") == false);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    s.Close();
                }
            }
            else
            {
                // Send catches this exception and sets Error again, so listeners get the state
                // event twice.
                QasarSocketHandler.Instance.SocketState = QasarSocketHandler.State.Error;
                throw new Exception("Socket could not connect");
            }

            // Reached only after an exchange without exceptions. Whatever text came back, even
            // empty, is stored and the state becomes Completed.
            HandleResponse(packetReceiver.ToString());
        }

        /// <summary>
        /// Expects one character before the arrays and three after them, as in [[...]]\r\n. For
        /// example, [["yes, sir","w","85",...]]\r\n loses the trailing "]\r\n" and the leading "[",
        /// drops its quotes and splits on "]," into entries. Brackets are stripped and the comma
        /// split gives nine parts. Parts beyond eight count as extra and are joined back into the
        /// phrase, giving "yes, sir" again. Fewer than eight parts throws IndexOutOfRangeException.
        /// </summary>
        public static List<QasarResult> ConvertStringToQasarResults(string str)
        {
            List<QasarResult> results = new List<QasarResult>();

            string resultsStr = str.Substring(0, str.Length - 3).Substring(1).Replace("\"", string.Empty);
            string[] splitArray = resultsStr.Split(_JSON_ARRAY_DELIMITER, StringSplitOptions.RemoveEmptyEntries);
            foreach (var v in splitArray)
            {
                string arrString = v.Replace("[", string.Empty).Replace("]", string.Empty);
                string[] splitStringArray = arrString.Split(_COMMA_CHAR);
                int extra = Math.Max(0, splitStringArray.Length - 8);
                results.Add(new QasarResult(string.Join(",", splitStringArray, 0, extra + 1), splitStringArray[extra + 1], splitStringArray[extra + 2], splitStringArray[extra + 3], splitStringArray[extra + 4], splitStringArray[extra + 5], splitStringArray[extra + 6], splitStringArray[extra + 7]));
            }

            return results;
        }
    }

    public class QasarSocketHandler
    {
        public enum State { None, Waiting, Completed, InProgress, Error };

        /// <summary>
        /// Created lazily on first access through Instance.
        /// </summary>
        private static QasarSocketHandler _instance = null;
        public string responsString = string.Empty;
        private State _socketState = State.None;


        private QasarSocketHandler()
        {
        }

        public static QasarSocketHandler Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new QasarSocketHandler();
                return _instance;
            }
        }
        /// <summary>
        /// Every assignment raises OnQasarSocketStateChanged, even when the value does not change.
        /// The event runs on the assigning thread, which may be a background or socket-callback
        /// thread.
        /// </summary>
        public State SocketState
        {
            get { return _socketState; }
            set
            {
                _socketState = value;
                if (OnQasarSocketStateChanged != null)
                    OnQasarSocketStateChanged.Invoke(_socketState);
            }
        }

        /// <summary>
        /// Besides resetting the state, setting None makes a pending OnReceiveCallBack treat its
        /// data as timed out.
        /// </summary>
        public void Stop()
        {
            Instance.SocketState = State.None;
        }

        public void SendAsync(string qasarHost, string p, string normalizedPhrase, byte[] bv32EncodedAudio)
        {
            // Audio under 100 bytes is not sent. Instead a failure reply in the server's own
            // format is stored and Completed is set at once on the calling thread, so parsing
            // works unchanged.
            if (bv32EncodedAudio.Length < 100)
            {
                Instance.responsString = "[[\"#failed#\",\"ERROR_AUDIO_BROKEN\",\"0\",\"0\",\"0\",\"0\",\"0\",\"1\"]]" + "\r\n";
                Instance.SocketState = State.Completed;
            }
            else
            {
                AudioRecognizeEventArgs args = new AudioRecognizeEventArgs
                {
                    qasarHost = qasarHost,
                    p = p,
                    normalizedPhrase = normalizedPhrase,
                    bv32EncodedAudio = bv32EncodedAudio
                };
                // The blocking exchange runs on its own thread, so the caller is not held up for
                // as long as the 15-second socket timeouts.
                System.Threading.Thread t = new System.Threading.Thread(Send);
                t.Start(args);
            }
        }

        /// <summary>
        /// Thread body; p is passed on as the target locale. Any exception, including a failed
        /// connect, ends in State.Error.
        /// </summary>
        void Send(object arg)
        {
            AudioRecognizeEventArgs args = arg as AudioRecognizeEventArgs;
            try
            {
                QasarSocket.SendRecieve(args.qasarHost, args.p, args.normalizedPhrase, args.bv32EncodedAudio);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex + ex.StackTrace);
                Instance.SocketState = State.Error;
            }
        }

        /// <summary>
        /// Bundles the four arguments because a thread start takes a single object.
        /// </summary>
        class AudioRecognizeEventArgs
        {
            public string qasarHost { get; set; }
            public string p { get; set; }
            public string normalizedPhrase { get; set; }
            public byte[] bv32EncodedAudio { get; set; }
        }

        public event QasarSocketStateHandler OnQasarSocketStateChanged;
    }
}
