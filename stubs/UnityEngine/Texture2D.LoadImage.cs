// Stand-in for Unity's Texture2D.LoadImage: keeps the PNG or JPEG bytes and takes the size from the PNG IHDR
// chunk or the JPEG SOF segment. Nothing is decoded or drawn.
namespace UnityEngine
{
    public partial class Texture2D
    {
        /// <summary>False, with the texture unchanged, when the data is neither PNG nor JPEG.</summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!PngSize(data, out w, out h) && !JpegSize(data, out w, out h))
                return false;
            ImageBytes = data;
            width = w;
            height = h;
            return true;
        }

        private static int BigEndian(byte[] d, int at, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
                value = (value << 8) | d[at + i];
            return value;
        }

        private static bool PngSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            byte[] signature = { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A };
            if (d == null || d.Length < 24 || d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R')
                return false;
            for (int i = 0; i < signature.Length; i++)
                if (d[i] != signature[i])
                    return false;
            w = BigEndian(d, 16, 4);
            h = BigEndian(d, 20, 4);
            return w > 0 && h > 0;
        }

        private static bool JpegSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
                return false;
            int at = 2;
            while (at + 9 <= d.Length && d[at] == 0xFF)
            {
                int marker = d[at + 1];
                if (marker == 0xFF)
                {
                    at++;
                    continue;
                }
                // SOF0-SOF15 carry the frame size; C4 (DHT), C8 (JPG) and CC (DAC) are not frames.
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = BigEndian(d, at + 5, 2);
                    w = BigEndian(d, at + 7, 2);
                    return w > 0 && h > 0;
                }
                at += 2 + BigEndian(d, at + 2, 2);
            }
            return false;
        }
    }
}
