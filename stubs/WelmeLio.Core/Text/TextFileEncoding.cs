// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System.IO;
using System.Text;

namespace WelmeLio.Core.Text.TextFile
{
    /// <summary>
    /// The encodings a text file may be read or written in, made and detected.
    /// </summary>
    public class TextFileEncoding
    {
        public enum EncodingSupported
        {
            Default,
            UTF8,
            Unicode,
            BigEndianUnicode,
            UTF32,
            Custom
        }

        static TextFileEncoding()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public static Encoding CreateEncoding(EncodingSupported encoding, bool withBom)
        {
            switch (encoding)
            {
                case EncodingSupported.UTF8:
                    return new UTF8Encoding(withBom);
                case EncodingSupported.Unicode:
                    return new UnicodeEncoding(false, withBom);
                case EncodingSupported.BigEndianUnicode:
                    return new UnicodeEncoding(true, withBom);
                case EncodingSupported.UTF32:
                    return new UTF32Encoding(false, withBom);
                default:
                    return Encoding.Default;
            }
        }

        /// <summary>
        /// the encoding named by the file's byte order mark, else the fallback
        /// </summary>
        public static EncodingSupported DetectFileEncoding(string fileName, EncodingSupported fallback)
        {
            byte[] bom = new byte[4];
            int read;
            using (FileStream stream = File.OpenRead(fileName))
                read = stream.Read(bom, 0, 4);

            if (read >= 4 && bom[0] == 0xFF && bom[1] == 0xFE && bom[2] == 0 && bom[3] == 0)
                return EncodingSupported.UTF32;
            if (read >= 3 && bom[0] == 0xEF && bom[1] == 0xBB && bom[2] == 0xBF)
                return EncodingSupported.UTF8;
            if (read >= 2 && bom[0] == 0xFF && bom[1] == 0xFE)
                return EncodingSupported.Unicode;
            if (read >= 2 && bom[0] == 0xFE && bom[1] == 0xFF)
                return EncodingSupported.BigEndianUnicode;
            return fallback;
        }
    }
}
