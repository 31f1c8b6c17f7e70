/*
 * Runs the server-search jobs through the criteria view model, without the search window. A
 * committed activity's journal number and program 10 become a search request. The list and facet
 * tasks run through UserJobsTests.Run, and the hit is then fetched, stored locally and given map
 * images. The map test converts a drawn polygon to 4326 and counts the hits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Domain.ApiContracts.Exports;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.CommandBus;
using Peltezo.Naturdata.Domain.Commands;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.Domain.Services;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.NaturDbService13Proxy;
using Peltezo.Naturdata.Tests.TestSupport;
using Xunit;

namespace Peltezo.Naturdata.Tests.Client
{
    /// <summary>
    /// Search on the server and download of hits (the export tasks are tested in ServiceTaskTests). SearchActivityViewModel
    /// holds WPF types in its fields (map popup), so under Mono it can't load: the criteria come from the criteria view model it
    /// is given, and the tasks are those its commands build.
    /// </summary>
    [Collection(NaturDbServerCollection.Name)]
    public class SearchJobsTests
    {
        public SearchJobsTests()
        {
            // Reading ClientSession.User runs the sign-in before any test resolves from the
            // container.
            var user = ClientSession.User;
        }

        private static ISearchActivityCriteriaViewModel Criteria(string journal)
        {
            var criteria = Container.Current.Resolve<ISearchActivityCriteriaViewModel>();
            criteria.JournalIdentifier = journal;
            // Choosing program 10 also sets activity type 11, which the first test checks.
            criteria.SelectedProgram = criteria.Programs.Single(p => p.Identifier == 10);
            return criteria;
        }

        [Fact]
        public void Search_TheCriteriaViewFindsTheHitAndItsFacet_AndTheHitNotStoredLocallyIsDownloaded()
        {
            var activity = ActivityJobsTests.Committed();
            // Deleting the local copy makes the hit count as not stored locally, so the download
            // path runs.
            Container.Current.Resolve<ICommandSender>().Send(new DeleteActivityCommand(activity.Id));
            var criteria = Criteria(activity.JournalNumber);
            Assert.Equal(11, ((Peltezo.Naturdata.Client.ViewModels.SearchActivityCriteriaViewModel)criteria).SelectedActivityType.Identifier);

            // SearchActivity(0) and LoadActivityTreeNode(null)
            criteria.Page = 0;
            criteria.PageSize = 100;
            ActivitySearchResultStructure found = null;
            IList<ActivityTreeNodeStructure> tree = null;
            // The facet request works on a clone, so setting FacetType does not change the list
            // search's criterion.
            var facet = criteria.SearchCriterion.Clone();
            facet.FacetType = 1;
            UserJobsTests.Run(new ITask[] { new SearchActivityListTask(ClientSession.Log, criteria.SearchCriterion.ToSearchRequest(), r => found = r), new SearchActivityTreeNodesTask(ClientSession.Log, facet.ToSearchRequest(), n => tree = n) });
            var hit = found.SearchResultStructures.Single();
            Assert.Equal(activity.Identifier, hit.ActivityId);
            // The journal number is unique, so type node 11 counts exactly this one activity.
            Assert.Equal(1, tree.Single(n => n.Id == 11).TotalActivities);

            // DoGetActivity: the hits not stored locally, each fetched, stored and given its map images
            var service = Container.Current.Resolve<IActivityService>();
            Assert.False(service.ActivityExists(hit.ActivityId));
            var images = new Peltezo.Naturdata.Client.Tasks.GenerateActivityImagesTask(hit.ActivityId, ClientSession.Log);
            var stored = Guid.Empty;
            // The fetched activity is saved and handed to the image task. StopOnFailed keeps the
            // image task from running when the fetch fails.
            UserJobsTests.Run(new ITask[] { new GetActivityByIdentifierTask(hit.ActivityId, r => { images.Activity = r; stored = service.SaveLocallyNewActivity(r); }, ClientSession.Log) { StopOnFailed = true }, images });
            Assert.True(service.ActivityExists(hit.ActivityId));
            var local = Container.Current.Resolve<IActivityReadModelFacade>().GetById(stored);
            Assert.Equal(activity.Identifier, local.Identifier);
            // An activity downloaded from the server is stored with status Committed.
            Assert.Equal(LocalActivityStatus.Committed, local.LocalStatus);
        }

        [Fact]
        public void MapSearch_APolygonDrawnInLonLat_FindsTheActivityInsideIt_AndNotOneOnlyInsideItsBoundingBox()
        {
            var activity = ActivityJobsTests.Committed();
            Func<string, int> hits = polygon =>
            {
                // MapSearchViewModel draws in 4326 and hands the shape to the criteria's WithInLocation
                var criteria = Criteria(activity.JournalNumber);
                // The polygon is written in 25832 and converted to 4326, the system the map draws
                // in.
                criteria.WithInLocation = Container.Current.Resolve<IGeometryService>().TransformCoordinateSystem(polygon, 25832, 4326);
                ActivitySearchResultStructure found = null;
                UserJobsTests.Run(new ITask[] { new SearchActivityListTask(ClientSession.Log, criteria.SearchCriterion.ToSearchRequest(), r => found = r) });
                return found.Total;
            };
            // A square of 1000 units around (550000, 6200000) contains the point.
            Assert.Equal(1, hits("POLYGON ((549500 6199500, 550500 6199500, 550500 6200500, 549500 6200500, 549500 6199500))"));
            // The triangle's slanted edge runs along x + y = 6749900. A point at (550000, 6200000)
            // has x + y = 6750000, so it lies outside the triangle but inside its bounding box
            // (549500–550400, 6199500–6200400).
            Assert.Equal(0, hits("POLYGON ((549500 6199500, 550400 6199500, 549500 6200400, 549500 6199500))"));
        }
    }
}
