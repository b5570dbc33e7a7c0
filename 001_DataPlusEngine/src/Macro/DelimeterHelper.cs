/*
 * Builds source and target descriptors for delimited text files from delimiter rule objects. A
 * source descriptor pairs a directory container with a CSV instance whose encoding, auto-detect,
 * lines-to-skip and cell-size settings come from the rule. Its header flag and its four tokens
 * come from a profile when the optional resolver returns one for the file's extension, and
 * otherwise from the rule. The target descriptor pairs a directory container that is set to create
 * its directory with a CSV target instance whose encoding and tokens come from the output rule.
 * Each call makes new GUIDs for the container and profile IDs.
 */
using DataPlus.Engine.Operation.Definition.Shared;
using DataApp.Shared.Engine.Exchange.Source.Descriptor;
using DataApp.Shared.Engine.Exchange.Source.Instance.Container;
using DataApp.Shared.Engine.Exchange.Source.Instance.Profile;
using WelmeLio.Core.Text.Constant;
using System;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Source.Common;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataApp.Shared.Engine.Exchange.Target.Common;
using DataApp.Shared.Engine.Exchange.Target.Descriptor;
using DataApp.Shared.Engine.Exchange.Target.Instance.Container;
using DataApp.Shared.Engine.Exchange.Target.Instance.Target;
using WelmeLio.Core.TextTable.Shared;
using DataApp.Shared.Engine.FormatList;

namespace DataPlus.Engine.Macro
{
    public static class DelimeterHelper
    {
        /// <summary>
        /// Splits a full path into directory and file name and hands both to the four-argument
        /// overload; for example "data/in/orders.csv" gives location "data/in" and name
        /// "orders.csv".
        /// </summary>
        public static ISourceDescriptor CreateSourceDescriptor(
            DelimitersRuleSource delimetersSource,
            string fileLocation,
            Func<String, DataProfile> funcResolveProfile = null)
        {
            string strLocation = System.IO.Path.GetDirectoryName(fileLocation);
            string strName = System.IO.Path.GetFileName(fileLocation);

            return CreateSourceDescriptor(delimetersSource, strLocation, strName, funcResolveProfile);
        }

        public static ISourceDescriptor CreateSourceDescriptor(
            DelimitersRuleSource delimetersSource,
            string strLocation,
            string strName,
            Func<String, DataProfile> funcResolveProfile = null)
        {
            DirectorySourceContainer sourceContainerDescriptor = new DirectorySourceContainer() { ContainerID = System.Guid.NewGuid(), Location = strLocation };
            CSVSourceInstance sourceInstanceDescriptor;

            // Builds the profile lookup key with leading dots removed and in lower case, so
            // "Orders.TXT" becomes "txt".
            string extension = System.IO.Path.GetExtension(strName).TrimStart(new char[]{ '.' }).ToLower();
            // The resolver is optional; when it is null, or it returns null for this extension,
            // the else branch uses the rule's own header flag and tokens.
            DataProfile profile = funcResolveProfile?.Invoke(extension);
            if (profile != null)
            {
                // Only HasHeader and the four tokens come from the profile here, and every other
                // setting still comes from the rule. The two initializers must therefore be kept
                // in step when a setting is added.
                sourceInstanceDescriptor = new CSVSourceInstance()
                {
                    ProfileID = Guid.NewGuid(),
                    Encoding = delimetersSource.Encoding,
                    EncodingSpecific = delimetersSource.EncodingSpecific,
                    AutoDetectEnabled = delimetersSource.AutoDetectEnabled,
                    AutoDetectUseProfileOpenClose = delimetersSource.AutoDetectUseProfileOpenClose,
                    AutoDetectUseProfileEscape = delimetersSource.AutoDetectUseProfileEscape,
                    LinesToSkip = delimetersSource.LinesToSkip,
                    HasHeader = profile.FirstRowHeader,
                    MaxCellSize = delimetersSource.MaxCellSize.ToMaxCellSizeChars(),
                    Tokens = new DelimeterSet()
                    {
                        FieldOpenString = profile.FieldOpen,
                        FieldCloseString = profile.FieldClose,
                        FieldSeparateString = profile.FieldSeparate,
                        EscapeCharacterString = profile.EscapeCharacter
                    }
                };
            }
            else
            {
                // Fallback with no profile: the header flag and the open, close, separate and
                // escape strings are all taken from the source rule.
                sourceInstanceDescriptor = new CSVSourceInstance()
                {
                    ProfileID = Guid.NewGuid(),
                    Encoding = delimetersSource.Encoding,
                    EncodingSpecific = delimetersSource.EncodingSpecific,
                    AutoDetectEnabled = delimetersSource.AutoDetectEnabled,
                    AutoDetectUseProfileOpenClose = delimetersSource.AutoDetectUseProfileOpenClose,
                    AutoDetectUseProfileEscape = delimetersSource.AutoDetectUseProfileEscape,
                    LinesToSkip = delimetersSource.LinesToSkip,
                    HasHeader = delimetersSource.FirstRowIsHeader,
                    MaxCellSize = delimetersSource.MaxCellSize.ToMaxCellSizeChars(),
                    Tokens = new DelimeterSet()
                    {
                        FieldOpenString = delimetersSource.FieldOpen,
                        FieldCloseString = delimetersSource.FieldClose,
                        FieldSeparateString = delimetersSource.FieldSeparate,
                        EscapeCharacterString = delimetersSource.EscapeCharacter
                    }
                };
            }

            // The location is passed both inside the container and as a separate argument,
            // together with the bare file name.
            return new CSVSourceDescriptor(sourceContainerDescriptor, sourceInstanceDescriptor, strLocation, strName);
        }

        /// <summary>
        /// Takes one full output path; its directory becomes the container path, and the whole path
        /// is passed to the descriptor.
        /// </summary>
        public static ITargetDescriptor CreateTargetDescriptor(
            DelimitersRuleOutput delimetersOutput,
            string fileLocation)
        {
            // CreateDirectory is set, so the output folder does not have to exist beforehand.
            DirectoryTargetContainer targetContainerDescriptor = new DirectoryTargetContainer()
                { ContainerID = Guid.NewGuid(), DirectoryPath = System.IO.Path.GetDirectoryName(fileLocation), CreateDirectory = true };

            // Line and cell separators are both fixed to the Unix format, no extra final line is
            // appended and no shaper is set, whatever the output rule holds. Encoding,
            // skipped-line handling, surrounding and tokens come from the rule.
            CSVTargetInstanceDescriptor targetDescriptor = new CSVTargetInstanceDescriptor()
            {
                ProfileID = Guid.NewGuid(),
                ShaperID = null,
                UseSourceEncoding = delimetersOutput.UseSourceEncoding,
                Encoding = delimetersOutput.Encoding,
                EncodingSpecific = delimetersOutput.EncodingSpecific,
                LineSeperator = WelmeLio.Core.Text.Extensions.LineBreak.Format.Unix,
                CellSeperator = WelmeLio.Core.Text.Extensions.LineBreak.Format.Unix,
                KeepSkippedLines = delimetersOutput.KeepSkippedLines,
                AlwaysSurround = delimetersOutput.AlwaysSurroundField,
                AppendExtraLine = false,
                Tokens = new DelimeterSet()
                {
                    FieldOpenString = delimetersOutput.FieldOpen,
                    FieldCloseString = delimetersOutput.FieldClose,
                    FieldSeparateString = delimetersOutput.FieldSeparate,
                    EscapeCharacterString = delimetersOutput.EscapeCharacter
                }
            };

            return new CSVTargetDescriptor(targetContainerDescriptor, targetDescriptor, fileLocation);
        }
    }
}
