// Stands in for the speech (ASR) server the game reaches at qasarHost: a TCP listener on 127.0.0.1
// that reads one request per connection as QasarSocket.SendRecieve writes it and answers as
// QasarSocket.ConvertStringToQasarResults reads it, then closes. The scores come from the loudness
// of the audio received: the "encoded" audio is the 16-bit PCM WAV that SavWav writes.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
    internal sealed class SpeechServer : IDisposable
    {
        // The request: "AUDIO;==;Q;==;<locale>;==;<phrase>;==;", an int32 big-endian length, the audio.
        private const string DELIMITER = ";==;";
        private const int HEADER_FIELDS = 4;
        private const int WAV_HEADER_SIZE = 44;
        // A sample under 1% of full scale is silence.
        private const int SILENCE = 328;
        // The client's own entry for audio it cannot use (QasarSocketHandler.SendAsync).
        private const string BROKEN_AUDIO = "[[\"#failed#\",\"ERROR_AUDIO_BROKEN\",\"0\",\"0\",\"0\",\"0\",\"0\",\"1\"]]\r\n";

        private readonly TcpListener _listener;

        // Port 0 takes a free port.
        public SpeechServer(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            {
                client.ReceiveTimeout = 15000;
                try
                {
                    var stream = new BufferedStream(client.GetStream());
                    var phrase = ReadHeader(stream)[3];
                    var length = new byte[4];
                    stream.ReadExactly(length);
                    var audio = new byte[BinaryPrimitives.ReadInt32BigEndian(length)];
                    stream.ReadExactly(audio);

                    var reply = Encoding.UTF8.GetBytes(Answer(phrase, audio));
                    client.GetStream().Write(reply, 0, reply.Length);
                }
                catch (IOException)
                {
                    // The client went away or stalled: nothing to answer.
                }
            }
        }

        // Reads up to the fourth delimiter; returns the fields (AUDIO, Q, locale, phrase).
        private static string[] ReadHeader(Stream stream)
        {
            var bytes = new List<byte>();
            var delimiter = Encoding.ASCII.GetBytes(DELIMITER);
            for (int found = 0; found < HEADER_FIELDS;)
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    throw new EndOfStreamException();
                }
                bytes.Add((byte)b);
                if (bytes.Count >= delimiter.Length && bytes.Skip(bytes.Count - delimiter.Length).SequenceEqual(delimiter))
                {
                    found++;
                }
            }
            return Encoding.UTF8.GetString(bytes.ToArray()).Split(DELIMITER);
        }

        // One entry for the whole phrase, then one per word, each scored by the loudness of its share
        // of the voiced span (first to last sample above silence), split evenly across the words.
        private static string Answer(string phrase, byte[] audio)
        {
            var samples = ReadWav(audio);
            if (samples == null)
            {
                return BROKEN_AUDIO;
            }

            int first = Array.FindIndex(samples, s => Math.Abs((int)s) >= SILENCE);
            int last = Array.FindLastIndex(samples, s => Math.Abs((int)s) >= SILENCE);
            int span = first < 0 ? 0 : last - first + 1;
            var words = phrase.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            var entries = new List<string> { Entry(phrase, Score(samples, first, span)) };
            for (int i = 0; i < words.Length; i++)
            {
                int from = first + span * i / words.Length;
                entries.Add(Entry(words[i], Score(samples, from, first + span * (i + 1) / words.Length - from)));
            }
            return "[" + string.Join(",", entries) + "]\r\n";
        }

        private static string Entry(string text, int score)
        {
            return "[\"" + string.Join("\",\"", text, "OK", score, score, 0, 0, 0, 0) + "\"]";
        }

        // RMS level mapped to 0..100: -60 dBFS or quieter (or no samples) is 0, -20 dBFS or louder is 100.
        private static int Score(short[] samples, int from, int count)
        {
            if (count <= 0)
            {
                return 0;
            }
            double sum = 0;
            for (int i = from; i < from + count; i++)
            {
                sum += (double)samples[i] * samples[i];
            }
            double db = 20 * Math.Log10(Math.Sqrt(sum / count) / 32768 + 1e-9);
            return (int)Math.Round(Math.Clamp((db + 60) * 2.5, 0, 100));
        }

        // The samples of a 16-bit PCM WAV with the 44-byte header SavWav writes, or null for other bytes.
        private static short[] ReadWav(byte[] audio)
        {
            if (audio.Length < WAV_HEADER_SIZE || Encoding.ASCII.GetString(audio, 0, 4) != "RIFF"
                || Encoding.ASCII.GetString(audio, 8, 4) != "WAVE" || BitConverter.ToInt16(audio, 20) != 1
                || BitConverter.ToInt16(audio, 34) != 16)
            {
                return null;
            }
            var samples = new short[(audio.Length - WAV_HEADER_SIZE) / 2];
            Buffer.BlockCopy(audio, WAV_HEADER_SIZE, samples, 0, samples.Length * 2);
            return samples;
        }
    }
}
