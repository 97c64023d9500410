/*
 * Writes a Unity AudioClip to disk as a 16-bit PCM WAV file. Save adds ".wav" when it is missing
 * and creates the folder. CreateEmpty then reserves 44 zero bytes and ConvertAndWrite appends the
 * samples. Only after that does WriteHeader seek back and fill in the header, since the RIFF size
 * comes from the finished file length. These three calls must run in this order on one open
 * stream.
 */
using System;
using System.IO;
using UnityEngine;

namespace Dramevio.ASR
{
    public static class SavWav
    {
        /// <summary>
        /// CreateEmpty reserves exactly this many bytes, so the sample data always starts at offset
        /// 44 where WriteHeader expects it.
        /// </summary>
        const int HEADER_SIZE = 44;

        /// <summary>
        /// Returns true whenever it gets to the end; file errors come out as exceptions. The
        /// extension check ignores case, so "take.WAV" is kept as is. The path needs a directory
        /// part, because CreateDirectory is given the result of GetDirectoryName.
        /// </summary>
        public static bool Save(string filename, AudioClip clip)
        {
            if (!filename.ToLower().EndsWith(".wav"))
            {
                filename += ".wav";
            }

            Directory.CreateDirectory(Path.GetDirectoryName(filename));

            using (var fileStream = CreateEmpty(filename))
            {

                ConvertAndWrite(fileStream, clip);

                WriteHeader(fileStream, clip);
            }

            return true;
        }

        static FileStream CreateEmpty(string filepath)
        {
            var fileStream = new FileStream(filepath, FileMode.Create);
            byte emptyByte = new byte();

            for (int i = 0; i < HEADER_SIZE; i++) //preparing the header
            {
                fileStream.WriteByte(emptyByte);
            }

            return fileStream;
        }

        static void ConvertAndWrite(FileStream fileStream, AudioClip clip)
        {

            var samples = new float[clip.samples * clip.channels];

            clip.GetData(samples, 0);

            int n = 0;
            for (n = 0; n < samples.Length; n++)
            {
                // Every sample is scaled to 80% before conversion, so a full-scale 1.0 is stored
                // as 0.8 * 32767 = 26213 after truncation rather than 32767.
                samples[n] *= 0.8f;
            }

            Int16[] intData = new Int16[samples.Length];
            //converting in 2 float[] steps to Int16[], //then Int16[] to Byte[]

            Byte[] bytesData = new Byte[samples.Length * 2];
            //bytesData array is twice the size of
            //dataSource array because a float converted in Int16 is 2 bytes.

            int rescaleFactor = 32767; //to convert float to Int16

            for (int i = 0; i < samples.Length; i++)
            {
                // The cast truncates toward zero. For example, a raw 0.5 becomes 0.4 after
                // scaling, and 0.4 * 32767 = 13106.8 is stored as 13106.
                intData[i] = (short)(samples[i] * rescaleFactor);
                Byte[] byteArr = new Byte[2];
                byteArr = BitConverter.GetBytes(intData[i]);
                byteArr.CopyTo(bytesData, i * 2);
            }

            fileStream.Write(bytesData, 0, bytesData.Length);
        }

        static void WriteHeader(FileStream fileStream, AudioClip clip)
        {

            var hz = clip.frequency;
            var channels = clip.channels;
            var samples = clip.samples;

            fileStream.Seek(0, SeekOrigin.Begin);

            Byte[] riff = System.Text.Encoding.UTF8.GetBytes("RIFF");
            fileStream.Write(riff, 0, 4);

            // Taken from the whole file length minus the 8 bytes of "RIFF" and this field. A
            // one-second mono 44100 Hz clip gives 88244 - 8 = 88236. Only the first four bytes of
            // the long are written.
            Byte[] chunkSize = BitConverter.GetBytes(fileStream.Length - 8);
            fileStream.Write(chunkSize, 0, 4);

            Byte[] wave = System.Text.Encoding.UTF8.GetBytes("WAVE");
            fileStream.Write(wave, 0, 4);

            Byte[] fmt = System.Text.Encoding.UTF8.GetBytes("fmt ");
            fileStream.Write(fmt, 0, 4);

            Byte[] subChunk1 = BitConverter.GetBytes(16);
            fileStream.Write(subChunk1, 0, 4);

            UInt16 one = 1;

            Byte[] audioFormat = BitConverter.GetBytes(one);
            fileStream.Write(audioFormat, 0, 2);

            Byte[] numChannels = BitConverter.GetBytes(channels);
            fileStream.Write(numChannels, 0, 2);

            Byte[] sampleRate = BitConverter.GetBytes(hz);
            fileStream.Write(sampleRate, 0, 4);

            Byte[] byteRate = BitConverter.GetBytes(hz * channels * 2); // sampleRate * bytesPerSample*number of channels, here 44100*2*2
            fileStream.Write(byteRate, 0, 4);

            UInt16 blockAlign = (ushort)(channels * 2);
            fileStream.Write(BitConverter.GetBytes(blockAlign), 0, 2);

            UInt16 bps = 16;
            Byte[] bitsPerSample = BitConverter.GetBytes(bps);
            fileStream.Write(bitsPerSample, 0, 2);

            Byte[] datastring = System.Text.Encoding.UTF8.GetBytes("data");
            fileStream.Write(datastring, 0, 4);

            // Data size in bytes, two per sample per channel. It matches what ConvertAndWrite
            // wrote because both use clip.samples * clip.channels.
            Byte[] subChunk2 = BitConverter.GetBytes(samples * channels * 2);
            fileStream.Write(subChunk2, 0, 4);

        }
    }
}
