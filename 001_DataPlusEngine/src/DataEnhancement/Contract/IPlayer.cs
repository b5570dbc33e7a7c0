/*
 * Declares a player: a content type and a string encoder, Initialise and Finalise calls, and
 * methods that read a TextReader for a URL to extract paths, produce output values or format a
 * result.
 */
namespace DataPlus.Engine.DataEnhancement.Contract
{
    using System.IO;

    using System;

    internal interface IPlayer
    {
        string ContentType { get; }
        Func<string, string> ContentEncoder { get; }

        void Initialise();
        void Finalise();

        string[] ExtractPaths(string url, TextReader streamSource);
        string[] Process(string url, TextReader streamSource, string[] outputPaths);
        string FormatResult(string result);
    }
}
