/*
 * Moves activities between the command pipeline and XML files, using XMLize over a
 * List<ActivityStructure>. Export replaces each structure's DocumentStructures with an empty list,
 * serialises the structures and writes the text to the file. Import reads the file, sends one
 * delete command covering the activities whose server identifier is above 0, and then sends a
 * batch of create commands flagged FromImport for all of the activities. GetImportingActivities
 * only reads and deserialises the file, without sending any commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Services;
using System.Linq;

namespace Peltezo.Naturdata.Domain.Impl
{
    public class ImportExportActivityService : IImportExportActivityService
    {
        private readonly ICommandSender _commandSender;

        public ImportExportActivityService(ICommandSender commandSender)
        {
            if (commandSender == null)
            {
                throw new ArgumentNullException("commandSender");
            }
            _commandSender = commandSender;

        }
        public void ExportActivities(IEnumerable<ActivityStructure> activityStructures, string filename)
        {
            if (activityStructures == null)
            {
                throw new ArgumentNullException("activityStructures");
            }

            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("filename");
            }
	       // ToList enumerates the input once, so the structures whose documents are cleared in
	       // the loop are the same ones that get serialised.
	       var toExport=activityStructures.ToList();
            foreach (var activityStructure in toExport)
            {
                activityStructure.DocumentStructures = new List<DocumentStructure>();
            }
            var xmlizeService = new XMLize<List<ActivityStructure>>();
            string ss = xmlizeService.MakeXML(toExport);
            File.WriteAllText(filename, ss);
        }

        public void ImportActivities(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("filename");
            }
            if (!File.Exists(filename))
            {
                throw new ArgumentException("File doesn't exist. Path: " + filename);
            }

            string text = File.ReadAllText(filename);

            var  xmlizeService = new XMLize<List<ActivityStructure>>();
            var activityStructures=xmlizeService.MakeClass(text);
            // Activities with an Identifier of 0 or below are left out of the delete but are still
            // created below. The delete is sent before the creates.
            var deleteCommand = new DeleteActivityByServerIdsCommand(Guid.NewGuid(), activityStructures.Where(activityStructure => activityStructure.Identifier > 0).Select(activityStructure => activityStructure.Identifier));
            _commandSender.Send(deleteCommand);
            // Each create command gets its own new Guid. ToArray builds every command before the
            // single batch is sent.
            var createCommands = activityStructures.Select(activityStructure => new CreateActivityCommand(Guid.NewGuid(), activityStructure){FromImport = true}).ToArray();
            _commandSender.SendBatch(createCommands);
        }
        public IEnumerable<ActivityStructure> GetImportingActivities(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("filename");
            }
            if (!File.Exists(filename))
            {
                throw new ArgumentException("File doesn't exist. Path: " + filename);
            }
            string text = File.ReadAllText(filename);

            var xmlizeService = new XMLize<List<ActivityStructure>>();
            return xmlizeService.MakeClass(text);
        }
    }
}
