/*
 * Records speech from the microphone, turns it into bytes and sends them with an expected phrase
 * to a recognition service, then reports the outcome through events. StartRecording fills the
 * AudioSource's clip with mic input. StopRecording copies it into a standalone clip.
 * SendAudioAsync saves that clip, encodes it through BV32Converter, reads the encoded bytes and
 * passes them with the normalized phrase to the QasarSocketHandler singleton. Update polls that
 * singleton each frame to raise the success or failure event. SetQasarHost must run before
 * sending, because it sets the host and both file paths; BV32Encoder and LowPassFilter supply a
 * native encoding path and sample trimming.
 */
using UnityEngine;
using UnityEngine.UI;
using Dramevio.ASR;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using QasarSDK;
using Dramevio.Common.Localization;

namespace Dramevio.ASR
{
    public class AudioRecognitionManager : MonoBehaviour
    {
        /// <summary>
        /// Raised from Update when the handler reports Completed; the argument is the parsed result
        /// list, or null when the response string was empty.
        /// </summary>
        public event SendAudioEventHandler OnRecognitionSuccess;
        /// <summary>
        /// Raised from Update with a null argument when the handler reports Error.
        /// </summary>
        public event SendAudioEventHandler OnRecognitionFailure;

        /// <summary>
        /// Set by StartRecording; _recordingEnd is set by StopRecording, and RecordingTime is the
        /// gap in milliseconds, e.g. a start at 12.000 s and an end at 14.500 s gives 2500.
        /// </summary>
        private DateTime _recordingStart;
        private DateTime _recordingEnd;
        
        /// <summary>
        /// Reset in UpdateMicVolume once more than 0.999 s have passed since the last reset.
        /// </summary>
        private DateTime _volumeLastUpdate;

        private AudioSource _audioSrc;
        private string _qasarHost;
        /// <summary>
        /// Both paths stay empty until SetQasarHost fills them from the persistent data path.
        /// </summary>
        private string _audioEncodedPathStr = string.Empty;
        private string _recordedAudioPathStr = string.Empty;
        /// <summary>
        /// Sample rate passed to Microphone.Start, so a recorded clip holds timeout × 8000 samples.
        /// </summary>
        private const int _FREQUENCY = 8000;
        /// <summary>
        /// Gain applied before squaring in UpdateMicVolume, e.g. a sample of 0.2 becomes 0.6 and
        /// then 0.36.
        /// </summary>
        private const float _MIC_BOOST = 3.0f;
        
        public int RecordingTime => (int)(_recordingEnd - _recordingStart).TotalMilliseconds;

        public void Awake()
        {
            // Reuses an AudioSource already on the object; otherwise adds one that is muted,
            // bypasses effects and does not auto-play, so the mic clip assigned to it is never
            // heard.
            _audioSrc = this.GetComponent<AudioSource>();
            if (!_audioSrc)
            {
                _audioSrc = gameObject.AddComponent<AudioSource>();
                _audioSrc.bypassEffects = true;
                _audioSrc.bypassListenerEffects = true;
                _audioSrc.bypassReverbZones = true;
                _audioSrc.mute = true;
                _audioSrc.playOnAwake = false;
            }

            _volumeLastUpdate = DateTime.UtcNow;
        }

        void Update()
        {
            // Only Completed and Error are acted on, and in both cases the handler is stopped
            // before subscribers are called; any other state leaves this frame untouched.
            if (QasarSocketHandler.Instance.SocketState == QasarSocketHandler.State.Completed)
            {
                QasarSocketHandler.Instance.Stop();
                List<QasarResult> resultsQ = null;
                if (!string.IsNullOrEmpty(QasarSocketHandler.Instance.responsString))
                {
                    resultsQ = QasarSocket.ConvertStringToQasarResults(QasarSocketHandler.Instance.responsString);           
                }

                if (OnRecognitionSuccess != null)
                {
                    OnRecognitionSuccess(resultsQ);
                }
            }
            else if (QasarSocketHandler.Instance.SocketState == QasarSocketHandler.State.Error)
            {
                QasarSocketHandler.Instance.Stop();
                if (OnRecognitionFailure != null)
                {
                    OnRecognitionFailure(null);
                }
            }
        }

        public void SetQasarHost(string qasarHost)
        {
            _qasarHost = qasarHost;
            // Both files are deleted and rewritten on every SendAudioAsync call.
            _recordedAudioPathStr = DramevioFileUtils.PersistentDataPath + "/asr_mono.wav";
            _audioEncodedPathStr = DramevioFileUtils.PersistentDataPath + "/asr_encoded.wav";
        }
        
        public bool StartRecording(int timeout)
        {
            // Needs at least one capture device and the AudioSource from Awake; the empty device
            // name selects the default microphone, and with looping off the recording ends by
            // itself after timeout seconds.
            if (Microphone.devices.Length > 0 && _audioSrc != null)
            {
                Debug.Log("Start recording...");

                _recordingStart = DateTime.UtcNow;
                _audioSrc.clip = Microphone.Start(string.Empty, false, timeout, _FREQUENCY);
                
                // Microphone.Start yields null when it cannot open the device.
                if (_audioSrc.clip == null)
                {
                    Debug.LogError("Can't get mic access");
                    return false;
                }
                
                return true;
            }
            
            Debug.LogError("Can't start rec, device has no mic");
            return false;
        }

        public AudioClip StopRecording()
        {
            // Expects StartRecording to have set the clip. The copy covers the whole clip buffer,
            // e.g. timeout 5 gives 40000 samples, and the new clip is mono at the mic clip's
            // frequency.
            if (Microphone.devices.Length > 0)
            {
                AudioClip micClip = null;
                Microphone.End(string.Empty);
                _recordingEnd = DateTime.UtcNow;

                float[] samples = new float[_audioSrc.clip.samples];
                _audioSrc.clip.GetData(samples, 0);
                
                micClip = AudioClip.Create("bloop", samples.Length, 1, _audioSrc.clip.frequency, false);
                micClip.SetData(samples, 0);
                
                return micClip;
            }
        
            Debug.Log("Can't stop rec, device has no mic =(");

            return null;
        }

        /// <summary>
        /// Ends capture without setting _recordingEnd, so RecordingTime keeps its earlier value.
        /// </summary>
        void CancelRecording()
        {
            if (Microphone.devices.Length > 0)
            {
                Microphone.End(string.Empty);
            }
        }

        /// <summary>
        /// Saving, encoding and file reading all run on the calling thread; only the final hand-off
        /// goes to QasarSocketHandler.SendAsync along with the host from SetQasarHost.
        /// </summary>
        public void SendAudioAsync(string phrase, AudioClip audioClip, string languageCode = "en_US")
        {
            var starttime = Time.realtimeSinceStartup;
            Debug.Log("SendAudioAsync START " + Time.realtimeSinceStartup);
            
            // Deleting first ensures the later File.ReadAllBytes cannot pick up output left by an
            // earlier call.
            ClearFile(_recordedAudioPathStr);
            SavWav.Save(_recordedAudioPathStr, audioClip);
            
            ClearFile(_audioEncodedPathStr);
            byte[] byteBuffer = null;
            // SendAudioAsync passes the WAV path as the first argument and reads the encoded
            // result from the second.
            bool rez = BV32Converter.EncodeFile(_recordedAudioPathStr, _audioEncodedPathStr);
            Debug.Log("encode rez = " + rez);
            byteBuffer = File.ReadAllBytes(_audioEncodedPathStr);
            
            // Bracket alternatives are resolved before punctuation is stripped, e.g. "[x,Hi
            // y,there]!" becomes "Hi there!" and then "hi there".
            var formatAsPhonemes = FormatAsPhonemes(phrase);
            var normalized = Normalize(formatAsPhonemes);
            
            Debug.Log("SendAudioAsync FINISH " + (Time.realtimeSinceStartup - starttime));
            
            QasarSocketHandler.Instance.SendAsync(_qasarHost, languageCode, normalized, byteBuffer);
        }

        void ClearFile(string path) {
            if (File.Exists(path)) {
                File.Delete (path);
            }
        }

        /// <summary>
        /// Returns -1 with no device or no active recording, and 0 before enough samples exist.
        /// Otherwise it returns the peak of the squared, boosted last 128 samples; average holds
        /// that peak, not a mean. Peaks under 0.1 become 0, and peaks over 1 become 1.
        /// </summary>
        public float UpdateMicVolume()
        {
            if (Microphone.devices.Length <= 0)
            {
                return -1.0f;
            }
            
            if (_audioSrc == null || _audioSrc.clip == null || !Microphone.IsRecording(string.Empty))
            {
                return -1.0f;
            }

            int sampleDataLength = 128;
            var data = new float[sampleDataLength];
            
            // The window ends one sample before the write position; with fewer than 129 samples
            // written, e.g. position 100 gives pos -29, the method returns 0.
            int pos = Microphone.GetPosition(string.Empty) - (sampleDataLength + 1);
            if (pos < 0) return 0;
            _audioSrc.clip.GetData(data, pos);
            float average = 0.0f;
            for (int i = 0; i < sampleDataLength; ++i)
            {
                // Squaring makes the sign irrelevant, e.g. -0.2 gives 0.36, while 0.1 gives 0.09
                // and is later floored to 0.
                float realData = Mathf.Pow(data[i] * _MIC_BOOST, 2);
                if (average < realData)
                {
                    average = realData;
                }
            }
            
            if ((DateTime.UtcNow - _volumeLastUpdate).TotalSeconds > 0.999)
            {
                _volumeLastUpdate = DateTime.UtcNow;
            }

            if (average < 0.1f)
            {
                average = 0.0f;
            }

            if (average > 1)
            {
                average = 1;
            }

            return average;
        }
        
        /// <summary>
        /// Keeps underscores, apostrophes and every non-punctuation character, then lowercases,
        /// e.g. "It's, ok_now!" becomes "it's ok_now".
        /// </summary>
        public static string Normalize(string grammar)
        {
            var sb = new System.Text.StringBuilder();
            foreach (char c in grammar)
            {
                if (c == '_' || c == '\'' || !char.IsPunctuation(c))
                    sb.Append(c);
            }
            
            return sb.ToString().ToLower();
        }

        /// <summary>
        /// Replaces each [..] block, whose space-separated items look like "a,b", with the
        /// part after each comma. "[x,hi y,there]" becomes "hi there". An item without a comma
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static string FormatAsPhonemes(string grammar)
        {
            // Each pass resolves the first bracket pair and recurses until none remain;
            // string.Replace swaps every identical copy of that block at once.
            var bracketedText = GetBracketedText(grammar);
            if (bracketedText == string.Empty)
            {
                return grammar;
            }
            
            var phonemes = bracketedText.Split(' ');
            var resolvedText = string.Empty;
            int i = 0;
            // Every item but the last gets a trailing space, so the joined text has no space at
            // its end.
            for (; i < phonemes.Length-1; ++i)
            {
                resolvedText += phonemes[i].Split(',')[1] + " ";
            }

            if (i != phonemes.Length)
            {
                resolvedText += phonemes[i].Split(',')[1];
            }
            
            return FormatAsPhonemes(grammar.Replace("["+bracketedText+"]", resolvedText));
        }
        
        /// <summary>
        /// Returns the text between the first '[' and the first ']', e.g. "a [b,c] d" gives start 3
        /// and length 3, so "b,c". If either character is missing, it returns empty, and "[]" also
        /// yields empty, which FormatAsPhonemes treats as having no brackets.
        /// </summary>
        private static string GetBracketedText(string grammar)
        {
            int startIndex = grammar.IndexOf('[');
            int endIndex = grammar.IndexOf(']');

            if (startIndex == -1 || endIndex == -1)
            {
                return string.Empty;
            }

            int indexStart = startIndex + 1;
            int indexEnd = endIndex - indexStart;

            return grammar.Substring(indexStart, indexEnd);
        }

        /// <summary>
        /// Stops the handler, halts the AudioSource if it holds a clip and ends default-device
        /// capture.
        /// </summary>
        void OnDestroy()
        {
            QasarSocketHandler.Instance.Stop();
            
            if (_audioSrc.clip)
            {
                _audioSrc.Stop();
            }
            
            Microphone.End(string.Empty);
        }
    
        /// <summary>
        /// Ends capture and stops the handler in one call.
        /// </summary>
        public void Cancel()
        {
            CancelRecording();
            QasarSocketHandler.Instance.Stop();
        }
    }

    /// <summary>
    /// Streams a file through the native "tmfe30" library in the order Init, Open, Start, SendData
    /// with Detect, Stop, Close, Exit. The library returns output through datahandler, which
    /// appends it to outputPath.
    /// </summary>
    public class BV32Encoder : MonoBehaviour {
        /// <summary>
        /// Every native return code is compared against this value.
        /// </summary>
        private static int MFE_SUCCESS = 0;      // MSR_SUCCESS

        // Define callback func type and global callback variable
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void MessageCallbackDelegate(uint message, Int64 wParam, Int64 lParam);
        /// <summary>
        /// Native side delivers output as a pointer and a byte count.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DataCallbackDelegate(IntPtr buff, int len);

        [DllImport("tmfe30")]
        private static extern int MSR_Init(int rate, int format);

        [DllImport("tmfe30")]
        private static extern int MSR_Open(
            [MarshalAs(UnmanagedType.FunctionPtr)] MessageCallbackDelegate messageProc,
            [MarshalAs(UnmanagedType.FunctionPtr)] DataCallbackDelegate dataProc);

        [DllImport("tmfe30")]
        private static extern void MSR_SetCallbackDatLen(int len);

        [DllImport("tmfe30")]
        private static extern int MSR_Start();

        [DllImport("tmfe30")]
        private static extern int MSR_SendData(IntPtr buffer, int len);

        [DllImport("tmfe30")]
        private static extern int MSR_Detect();

        [DllImport("tmfe30")]
        private static extern int MSR_GetDetectState(int detect_flag, ref int noisy_flag,ref int jf_ratio );

        [DllImport("tmfe30")]
        private static extern int MSR_Stop();

        [DllImport("tmfe30")]
        private static extern int MSR_Close();

        [DllImport("tmfe30")]
        private static extern int MSR_Exit();

        /// <summary>
        /// Shared by Encode and datahandler; Encode sets it before any data arrives.
        /// </summary>
        static string outputPath = String.Empty;
        
        /// <summary>
        /// Static fields keep the delegates referenced for as long as the native side may call the
        /// function pointers made from them.
        /// </summary>
        static MessageCallbackDelegate processCallback;
        static DataCallbackDelegate dataCallback;

        /// <summary>
        /// Native messages are received and ignored.
        /// </summary>
        internal static void processhandler(uint message, Int64 wParam, Int64 lParam)
        {
        }


        // Asr data callback
        internal static void datahandler(IntPtr buf, int len)
        {
            // A zero pointer or a non-positive length creates or truncates the output file. Any
            // other call copies the native bytes into a managed array and appends them.
            Debug.Log("data handler received " + len + " bytes");
            // Logging into file
            if (buf == IntPtr.Zero || len <= 0) {
                    
                Debug.Log ("create file at " + outputPath);
                FileStream fs = File.Create(outputPath);
                fs.Close ();
                return;
            }

            Byte[] outbuf = new byte[len];
            Marshal.Copy(buf, outbuf, 0, len);

            using (var stream = File.Open(outputPath, FileMode.Append)) {

                BinaryWriter writer = new BinaryWriter (stream);
                writer.Write (outbuf);
                Debug.Log (outbuf.Length + " bytes were written");
            }
        }

        public static void Encode(string inputFile, string outputFile) {
            byte[] src = File.ReadAllBytes (inputFile);
            int sourceLen = src.Length;
            outputPath = outputFile;

            // 8000 matches the recording rate used by AudioRecognitionManager.
            int fr = 8000;
            int format = 0;

            var ret = MSR_Init(fr, format);

            if (ret != MFE_SUCCESS) {
                Debug.Log("SYS initial fail.\n");
                return;
            };

            if (processCallback == null) {
                processCallback = new MessageCallbackDelegate(BV32Encoder.processhandler);
            }

            if (dataCallback == null) {
                dataCallback = new DataCallbackDelegate(BV32Encoder.datahandler);
            }

            ret = MSR_Open(processCallback, dataCallback);

            if (ret != MFE_SUCCESS) {
                Debug.Log("Invalid msr handle.\\n");
                return;
            }

            ret = MSR_Start ();

            if (ret != MFE_SUCCESS) {
                Debug.Log ("start asr failed");
                return;
            }

            // Callback chunk length is set after a successful start.
            MSR_SetCallbackDatLen(1200);

            // Called directly so the output file starts empty before any encoded data is appended.
            datahandler(IntPtr.Zero, 0);
            int ONCE_FRAME_LEN = 1024;
            int speech_count = 0;
            int noisy_count = 0;
            // Streaming skips the first 44 bytes, then sends 1024-byte chunks; e.g. a 3000-byte
            // file sends 1024 at 44, 1024 at 1068 and 908 at 2092.
            int pos = 44;
            for (; pos < sourceLen; pos+=ONCE_FRAME_LEN) {
                int len = sourceLen - pos;
                if (len >= ONCE_FRAME_LEN) {
                    len = ONCE_FRAME_LEN;
                }

                IntPtr buffer = Marshal.AllocHGlobal(len);
                Marshal.Copy(src, pos, buffer, len);

                MSR_SendData(buffer, len);
                Marshal.FreeHGlobal(buffer);
                int detect_flag = MSR_Detect();
                // A detect result of 2 or more ends streaming early.
                if (detect_flag >= 2) {
                    break;
                }
            }
            
            MSR_Stop();
            
            cleanup();
        }

        /// <summary>
        /// MSR_Exit runs only if MSR_Close reports success.
        /// </summary>
        public static void cleanup() {
            var ret = MSR_Close();
            if (ret != MFE_SUCCESS) {
                return;
            }

            MSR_Exit ();
        }
    }

    /// <summary>
    /// Calls static methods of a Java class through AndroidJavaClass and returns their bool result,
    /// so it only works where that Java class is loaded.
    /// </summary>
    public static class BV32Converter
    {
        public static bool DecodeFile(string encodedAudioPathStr, string decodedAudioPathStr) {
            var jc = new AndroidJavaClass("cn.thinkit.libtmfe.Wrapper");
            return jc.CallStatic<bool>("Decode", encodedAudioPathStr, decodedAudioPathStr);
        }
        
        public static bool EncodeFile(string encodedAudioPathStr, string decodedAudioPathStr) {
            var jc = new AndroidJavaClass("cn.thinkit.libtmfe.Wrapper");
            return jc.CallStatic<bool>("Encode", encodedAudioPathStr, decodedAudioPathStr);
        }
    }

    /// <summary>
    /// Trims quiet lead-in and tail from a sample array using a one-pole smoothing filter, keeping
    /// padding on both sides.
    /// </summary>
    public static class LowPassFilter {
            
        /// <summary>
        /// Filter weight: each step is y = 0.025·x + 0.975·y.
        /// </summary>
        const float beta = 0.025f;
        /// <summary>
        /// Samples kept beyond each detected edge.
        /// </summary>
        const int addBorders = 1000;
        /// <summary>
        /// Smoothed magnitude at which sound counts as started or ended.
        /// </summary>
        const float maxValue = 0.02f;
        
        public static float[] ApplySimpleLowPassAndCut(float[] samplesData) {
            // Null or empty input is logged and returned as is.
            if (samplesData == null || samplesData.Length == 0) {
                Debug.LogError("samples array is null or empty");
                return samplesData;
            }
            
            // If the smoothed value never reaches maxValue, the start stays at 1 and the end stays
            // at Length.
            var startCuttingIndex = 1;
            var endCuttingIndex = samplesData.Length;
            var alpha = 1f - beta;
            var y = samplesData[0];
            for (int i = 1; i < samplesData.Length; i++) {
                y = beta * samplesData[i] + alpha * y;
                if (Mathf.Abs(y) >= maxValue) {
                    startCuttingIndex = i;
                    break;
                }
            }
            
            // Runs the recurrence backwards from the last sample; a zero sample resets y to 0. The
            // first index from the end whose value reaches maxValue becomes the end.
            y = samplesData[samplesData.Length - 1];
            for (int i = samplesData.Length - 1; i >= startCuttingIndex; i--) {
                if (samplesData[i] == 0f) {
                    y = 0.0f;
                }
                else {
                    y = (y - beta * samplesData[i]) / alpha;
                    if (Mathf.Abs(y) >= maxValue) {
                        endCuttingIndex = i;
                        break;
                    }
                }
            }
            
            // Pads by 1000 and clamps to [0, Length-1], e.g. 20000 samples with edges 3000 and
            // 15000 copy 2000..16000, which is 14000 samples.
            endCuttingIndex = endCuttingIndex + addBorders;
            if (endCuttingIndex > samplesData.Length - 1) {
                endCuttingIndex = samplesData.Length - 1;
            }
            
            startCuttingIndex = startCuttingIndex - addBorders;
            if (startCuttingIndex < 0) {
                startCuttingIndex = 0;
            }

            var resultSignal = new float[endCuttingIndex - startCuttingIndex];
            Array.Copy(samplesData, startCuttingIndex, resultSignal, 0, endCuttingIndex - startCuttingIndex);
            return resultSignal;
        }
    }
}
