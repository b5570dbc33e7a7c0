/*
 * Chooses the output text encoding. It uses the source encoding when the profile asks for it and
 * one is given, otherwise the custom encoding named in the profile, otherwise UTF-8.
 */
using DataPlus.Engine.Operation.Executor.Shared;

using WelmeLio.Core.Text.TextFile;

using System.Text;

namespace DataPlus.Engine.Helper
{
    public static class TargetExtensions
    {
        public static Encoding CreateEncoding(this DelimetersOutput profileDescriptor, Encoding sourceEncoding)
        {
            Encoding encEncoding = null;

            if (profileDescriptor.UseSourceEncoding && sourceEncoding != null)
            {
                encEncoding = sourceEncoding;
            }

            if (encEncoding == null && profileDescriptor.Encoding == TextFileEncoding.EncodingSupported.Custom && !string.IsNullOrWhiteSpace(profileDescriptor.EncodingSpecific))
            {
                // An unknown encoding name makes Encoding.GetEncoding throw; the error is ignored,
                // and the UTF-8 default below then applies.
                try
                {
                    encEncoding = Encoding.GetEncoding(profileDescriptor.EncodingSpecific);
                }
                catch
                {
                }
            }

            if (encEncoding == null)
            {
                encEncoding = TextFileEncoding.CreateEncoding(TextFileEncoding.EncodingSupported.UTF8, true);
            }

            return encEncoding;
        }
    }
}
