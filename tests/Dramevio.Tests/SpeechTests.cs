/*
 * Drives AudioRecognitionManager end to end. The Microphone reads a WAV file when InputFile is set
 * and is silent otherwise. Say records, sends the audio, and pumps frames until one of the two
 * recognition events fires, and each test then checks the scored phrases or the failure flag.
 * Every test starts its own server, and Dispose resets the microphone so the next test begins
 * silent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Dramevio.ASR;
using UnityEngine;
using Xunit;

namespace Dramevio.Tests
{
    /// <summary>
    /// The speech recogniser as the ASR task drives it: record from the microphone, send for a phrase, and wait
    /// frames for the answer of the speech-server stand-in, started on free ports for each test.
    /// </summary>
    public class SpeechTests : World
    {
        /// <summary>
        /// The handle supplies the SpeechPort the tests connect to and is disposed together with
        /// the test.
        /// </summary>
        private readonly GameServer.ServerHandle _server = GameServer.Server.Start(0, 0);
        private readonly AudioRecognitionManager _asr;
        /// <summary>
        /// This stays null until the success event fires. Say's loop and the refused-connection
        /// test both rely on that null.
        /// </summary>
        private List<QasarResult> _results;
        private bool _failed;

        public SpeechTests()
        {
            Microphone.Device = "Headset";
            _asr = new GameObject("AudioRecognitionManager").AddComponent<AudioRecognitionManager>();
            _asr.OnRecognitionSuccess += results => _results = results;
            // Only the flag matters here; the results passed to the failure handler are ignored.
            _asr.OnRecognitionFailure += results => _failed = true;
        }

        public override void Dispose()
        {
            Microphone.Device = null;
            Microphone.InputFile = null;
            _server.Dispose();
            base.Dispose();
        }

        /// <summary>Records two seconds of what the microphone hears, sends them for the phrase and waits for the answer.</summary>
        private void Say(string qasarHost, string phrase)
        {
            _asr.SetQasarHost(qasarHost);
            Assert.True(_asr.StartRecording(10));
            Frames(20);
            _asr.SendAudioAsync(phrase, _asr.StopRecording());
            // Runs at most 1000 rounds of a 2 ms sleep plus a 0.02 s engine step and stops as soon
            // as either event has fired. If neither fires, _results stays null and the test fails
            // at its asserts.
            for (int i = 0; i < 1000 && _results == null && !_failed; i++)
            {
                Thread.Sleep(2);
                EngineLoop.Step(0.02f);
            }
        }

        /// <summary>A second of a 440 Hz tone of the given amplitude, 16-bit mono at 8 kHz.</summary>
        internal static string Tone(string folder, short amplitude)
        {
            var path = Path.Combine(folder, "tone.wav");
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write("RIFF".ToCharArray());
                // The RIFF size counts the 36 header bytes after this field plus 16000 data bytes,
                // which is 8000 samples of 2 bytes each.
                w.Write(36 + 16000);
                w.Write("WAVEfmt ".ToCharArray());
                w.Write(16);
                w.Write((short)1);
                w.Write((short)1);
                // At 8000 Hz the byte rate is 8000 × 1 channel × 2 bytes = 16000, with a block
                // align of 2 and 16 bits per sample.
                w.Write(8000);
                w.Write(16000);
                w.Write((short)2);
                w.Write((short)16);
                w.Write("data".ToCharArray());
                w.Write(16000);
                // Each sample is amplitude × sin(2π·440·i/8000). With 16384 the peak stays within
                // short's range, and i = 0 gives 0.
                for (int i = 0; i < 8000; i++) w.Write((short)(amplitude * Math.Sin(2 * Math.PI * 440 * i / 8000)));
            }
            return path;
        }

        [Fact]
        public void ASpokenPhraseComesBackScoredHighForTheWholeAndEachWord()
        {
            Microphone.InputFile = Tone(DataPath, 16384);

            Say("127.0.0.1:" + _server.SpeechPort, "Good morning, sir!");

            // The whole phrase comes first, lowercased and without punctuation, and each word
            // follows in order.
            Assert.Equal(new[] { "good morning sir", "good", "morning", "sir" }, _results.Select(r => r.phrase));
            Assert.All(_results, r => Assert.InRange(int.Parse(r.totalScore), 80, 100));
        }

        [Fact]
        public void ASilentRecordingScoresLow()
        {
            // No InputFile is set, so the recording is silent. The server still answers with four
            // entries, but all of them score between 0 and 19.
            Say("127.0.0.1:" + _server.SpeechPort, "Good morning, sir!");

            Assert.Equal(4, _results.Count);
            Assert.All(_results, r => Assert.InRange(int.Parse(r.totalScore), 0, 19));
        }

        [Fact]
        public void ARefusedConnectionReachesTheFailureHandler()
        {
            // Binding port 0 lets the system choose a free port. Stopping the listener leaves a
            // port nothing listens on, so the connection is refused.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var closedPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Say("127.0.0.1:" + closedPort, "Good morning, sir!");

            Assert.True(_failed);
            Assert.Null(_results);
        }

        [Fact]
        public void EveryGrammarGroupIsResolvedToItsWords()
        {
            // Each bracket group holds comma-separated "x,word" items, and only the word after
            // each comma is kept, in order. Punctuation outside the groups stays.
            Assert.Equal("Good morning evening, sir madam!",
                AudioRecognitionManager.FormatAsPhonemes("Good [m,morning e,evening], [s,sir m,madam]!"));
        }
    }
}
