// Stand-in for Unity's Microphone. No device is attached until a host or test names one (Device); the device
// then hears the 16-bit PCM WAV file named by InputFile (mixed to mono, taken at the asked frequency by the
// nearest sample), and silence after its end or when there is none. Recording advances with the frame clock.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static partial class Microphone
    {
        /// <summary>The name of the attached device, or null for none (then devices is empty).</summary>
        public static string Device;

        /// <summary>The WAV file the device hears, or null for silence.</summary>
        public static string InputFile;

        private static AudioClip _clip;
        private static float[] _input;
        private static float _start;
        private static int _written;
        private static bool _loop;
        private static bool _recording;

        public static string[] devices
        {
            get { return Device == null ? new string[0] : new[] { Device }; }
        }

        /// <summary>Starts recording into a new clip of lengthSec seconds; null when there is no such device.</summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (!IsDevice(deviceName) || lengthSec <= 0 || frequency <= 0)
            {
                Debug.LogError("Microphone.Start: no such device or bad length/frequency");
                return null;
            }
            End(deviceName);
            _clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            _input = InputFile == null ? new float[0] : ReadWav(InputFile, frequency);
            _start = Time.realtimeSinceStartup;
            _written = 0;
            _loop = loop;
            _recording = true;
            return _clip;
        }

        public static void End(string deviceName)
        {
            if (!IsDevice(deviceName)) return;
            Record();
            _recording = false;
        }

        public static bool IsRecording(string deviceName)
        {
            Record();
            return IsDevice(deviceName) && _recording;
        }

        /// <summary>The sample the recording writes next; 0 when not recording.</summary>
        public static int GetPosition(string deviceName)
        {
            return IsRecording(deviceName) ? _written % _clip.samples : 0;
        }

        private static bool IsDevice(string deviceName)
        {
            return Device != null && (string.IsNullOrEmpty(deviceName) || deviceName == Device);
        }

        // Writes what the device heard since the last call; a clip that does not loop ends recording when full.
        private static void Record()
        {
            if (!_recording) return;
            int heard = (int)((Time.realtimeSinceStartup - _start) * _clip.frequency);
            if (!_loop && heard >= _clip.samples)
            {
                heard = _clip.samples;
                _recording = false;
            }
            for (; _written < heard; _written++)
            {
                _clip.Data[_written % _clip.samples] = _written < _input.Length ? _input[_written] : 0f;
            }
        }

        // The samples of a 16-bit PCM WAV, mixed to mono and taken at the given frequency.
        private static float[] ReadWav(string path, int frequency)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF" || reader.ReadInt32() < 0
                    || Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")
                {
                    throw new InvalidDataException(path + " is not a WAV file");
                }
                int channels = 0, rate = 0;
                while (true)
                {
                    string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    int size = reader.ReadInt32();
                    if (id == "fmt ")
                    {
                        var fmt = reader.ReadBytes(size);
                        channels = BitConverter.ToInt16(fmt, 2);
                        rate = BitConverter.ToInt32(fmt, 4);
                        if (BitConverter.ToInt16(fmt, 0) != 1 || BitConverter.ToInt16(fmt, 14) != 16)
                        {
                            throw new InvalidDataException(path + " is not 16-bit PCM");
                        }
                    }
                    else if (id == "data" && channels > 0)
                    {
                        var data = reader.ReadBytes(size);
                        int frames = data.Length / (2 * channels);
                        var samples = new float[(int)((long)frames * frequency / rate)];
                        for (int i = 0; i < samples.Length; i++)
                        {
                            int at = (int)((long)i * rate / frequency) * channels;
                            for (int c = 0; c < channels; c++)
                            {
                                samples[i] += BitConverter.ToInt16(data, (at + c) * 2) / 32768f / channels;
                            }
                        }
                        return samples;
                    }
                    else
                    {
                        reader.BaseStream.Seek(size + (size & 1), SeekOrigin.Current);
                    }
                }
            }
        }
    }
}
