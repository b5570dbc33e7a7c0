// Stand-in for the DataApp.Shared library, which is not available: only the members this project calls.
namespace DataApp.Shared.Engine.FormatList
{
    /// <summary>
    /// How files of one extension are read: header row and delimiters ("", "CR", "NL", "Tab", "Space" or the character).
    /// </summary>
    public class DataProfile
    {
        /// <summary>
        /// the file extension the profile is for, without the dot
        /// </summary>
        public string Extension { get; set; }

        public bool FirstRowHeader { get; set; }

        public string FieldOpen { get; set; }

        public string FieldClose { get; set; }

        public string FieldSeparate { get; set; }

        public string EscapeCharacter { get; set; }
    }
}
