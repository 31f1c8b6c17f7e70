/*
 * Carries a new local file path for a document.
 */
using System;
using System.IO;

namespace Peltezo.Naturdata.Domain.Commands
{
    public class DocumentUpdateDocumentLocalPathFileCommand : CommandBase
    {
        readonly string _localPathFile;

        public DocumentUpdateDocumentLocalPathFileCommand(Guid commandId, string localPathFile)
            : base(commandId)
        {
            // The file must exist when the command is built; a blank path or a missing file gives
            // ArgumentException naming localPathFile, and the check is not repeated later.
            if (string.IsNullOrWhiteSpace(localPathFile) || !File.Exists(localPathFile))
            {
                throw new ArgumentException("Invalid local path file for the document, Path: " + localPathFile, "localPathFile");
            }
            _localPathFile = localPathFile;
        }

        public string LocalPathFile
        {
            get { return _localPathFile; }
        }
    }
}
