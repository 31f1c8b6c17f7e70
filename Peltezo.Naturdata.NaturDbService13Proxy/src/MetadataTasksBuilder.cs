using System;
using System.Collections.Generic;
using Castle.Windsor;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.Inventors;
using Peltezo.Naturdata.Domain.ApiContracts.Metadata;
using Peltezo.Naturdata.Domain.Tasks;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Will resolve metadata objects into tasks ready to be run by the service dispatcher
    /// </summary>
    public static class MetadataTasksBuilder
    {
        /// <summary>
        /// Turns each ClientMetadata into the task registered for its ObjectName and attaches that
        /// metadata to the task. Names that are not listed are skipped silently. Each entry gets
        /// its own transient instance, so duplicate names give duplicate tasks.
        /// </summary>
        public static IEnumerable<IMetatadataTask> BuildTaskList(
            IWindsorContainer container, IEnumerable<ClientMetadata> clientMetadatas)
        {
            if (container == null) throw new ArgumentNullException("container");
            if (clientMetadatas == null) throw new ArgumentNullException("clientMetadatas");

            var list = new List<IMetatadataTask>();

            foreach (var clientMeta in clientMetadatas)
            {
                IMetatadataTask metaTask = null;

                // Names are matched exactly and case-sensitively, and each must equal the
                // AppliedForRequiredParameter of the task it resolves. Resolve throws if a listed
                // type has no registered component.
                switch (clientMeta.ObjectName)
                {
                    case "Programs":
                        metaTask = container.Resolve<IProxyTask<ProgramDto, ProgramStructure>>();
                        break;

                    case "Inventors":
                        metaTask = container.Resolve<IProxyTask<InventorItemDto, InventorStructure>>();
                        break;

                    case "Codes":
                        metaTask = container.Resolve<IProxyTask<CodeDto, CodeStructure>>();
                        break;

                    case "NatureTypes":
                        metaTask = container.Resolve<IProxyTask<NatureTypeDto, NatureTypeStructure>>();
                        break;

                    case "Species":
                        metaTask = container.Resolve<IProxyTask<SpeciesDto, SpeciesStructure>>();
                        break;

                    case "Taxonomies":
                        metaTask = container.Resolve<IProxyTask<TaxonomyDto, TaxonomyStructure>>();
                        break;

                    case "Authorities":
                        metaTask = container.Resolve<IProxyTask<AuthorityDto, AuthorityStructure>>();
                        break;

                    case "Statuses":
                        metaTask = container.Resolve<IProxyTask<StatusDto, StatusStructure>>();
                        break;

                    case "ActivityDefinitions":
                        metaTask = container.Resolve<IProxyTask<ActivityDefinitionDto, ActivityDefinitionStructure>>();
                        break;

                    case "VisibleByStatuses":
                        metaTask = container.Resolve<IProxyTask<VisibleByStatusDto, VisibleByStatusStructure>>();
                        break;

                    case "VisibleByValues":
                        metaTask = container.Resolve<IProxyTask<VisibleByValueDto, VisibleByValueStructure>>();
                        break;

                    case "MainAreas":
                        metaTask = container.Resolve<IProxyTask<MainAreaDto, MainAreaStructure>>();
                        break;

                    case "Regions":
                        metaTask = container.Resolve<IProxyTask<RegionDto, RegionStructure>>();
                        break;

                    case "Purposes":
                        metaTask = container.Resolve<IProxyTask<PurposeDto, PurposeStructure>>();
                        break;

                    case "ActionRoles":
                        metaTask = container.Resolve<IProxyTask<ActionRoleDto, ActionRoleStructure>>();
                        break;

                    case "Locations":
                        metaTask = container.Resolve<IProxyTask<LocationDto, StedStructure>>();
                        break;
                }

                // Tasks are returned in the same order as the input metadata.
                if (metaTask != null)
                {
                    metaTask.ClientMetadata = clientMeta;
                    list.Add(metaTask);
                }
            }

            return list;
        }
    }
}
