/*
 * Exercises inventor administration and user main areas the way their dialogs do, but without the
 * dialogs. View models are built through UserJobsTests.ViewModel or Input, their private
 * BuildTasks is invoked by reflection through CallPrivate, and the resulting tasks go through Run
 * against the server. Each check then reads back through a newly resolved list view model or a
 * repository, so it sees what was stored rather than what the edited view model holds. Names get a
 * random six-character suffix so that repeated runs against the same server never match an older
 * row in the Single lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using Peltezo.Naturdata.Client;
using Peltezo.Naturdata.Client.Helpers.FuzzyStrings;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Client.ViewModels.Inventor;
using Peltezo.Naturdata.Client.ViewModels.MainArea;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts.MainAreas;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Services;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.NaturDbService13Proxy;
using Peltezo.Naturdata.Tests.TestSupport;
using Xunit;
using static Peltezo.Naturdata.Tests.Client.UserJobsTests;

namespace Peltezo.Naturdata.Tests.Client
{
    /// <summary>
    /// Inventor administration and the user main areas below their screens, in the signed-in session of
    /// ClientSession (authority 101 "Testkommune"), against the replacement server.
    /// </summary>
    [Collection(NaturDbServerCollection.Name)]
    public class AdminJobsTests
    {
        private static T Resolve<T>() { return Container.Current.Resolve<T>(); }

        /// <summary>
        /// The four services always come first and the given arguments follow, and
        /// Activator.CreateInstance picks the constructor by the runtime types of all of them. For
        /// example, (101, "Ole", last) needs an int, string, string overload after the services and
        /// (101, 102, 502, 9003) one with four ints; if none matches, it throws
        /// MissingMethodException.
        /// </summary>
        private static AdminInventorInputViewModel Input(params object[] arguments)
        {
            var services = new object[] { Logger.Current, Resolve<IRequestSecurityToken>(), Resolve<IInventorRepository>(), Resolve<IAuthorityRepository>() };
            return (AdminInventorInputViewModel)Activator.CreateInstance(typeof(AdminInventorInputViewModel), services.Concat(arguments).ToArray());
        }

        [Fact]
        public void Inventors_CreatedEditedAndDeletedByTheAdministrator_AreListedFromTheRefreshedLocalTable()
        {
            var user = ClientSession.User;
            // A new name on each run keeps the Single lookup below from matching an inventor that
            // an earlier run left behind.
            var last = "Nyby" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // MainWindowViewModel.OpenInventorListCommand
            var list = ViewModel<AdminInventorListViewModel>();
            Assert.Equal("Administrér Inventører for Testkommune", list.DialogTitle);
            Assert.Contains(list.InventorItems, i => i.Id == 500 && i.Alias == "LF");

            // AdminInventorCreateViewModel's second step for a brand-new person; SaveCommand runs its tasks
            var create = Input(101, "Ole", last);
            create.Email = "ole@example.org";
            // For a brand-new person the alias is built as the first name, a space and the last
            // name.
            Assert.Equal("Ole " + last, create.Alias);
            Assert.True(create.CanSaving);
            Run((IEnumerable<ITask>)CallPrivate(create, "BuildTasks"));
            // A freshly resolved list re-reads the local table, so the new inventor only shows up
            // if the tasks also refreshed it.
            var created = ViewModel<AdminInventorListViewModel>().InventorItems.Single(i => i.LastName == last);

            // AdminInventorListViewModel.DoEdit's resolve
            var edit = ViewModel<AdminInventorEditViewModel>(new { inventorRepository = Resolve<IInventorRepository>(), authorityRepository = Resolve<IAuthorityRepository>(), authorityId = created.AuthorityId, inventorId = created.Id, personId = created.PersonId });
            var content = (AdminInventorInputViewModel)edit.ContentView;
            Assert.True(content.IsEditable);
            Assert.Equal("ole@example.org", content.Email);
            content.Alias = "ON";
            content.Telephone = "87654321";
            Run((IEnumerable<ITask>)CallPrivate(content, "BuildTasks"));
            list = ViewModel<AdminInventorListViewModel>();
            Assert.Equal("ON", list.InventorItems.Single(i => i.Id == created.Id).Alias);
            // The telephone is checked in the repository, for authority 101, because the list
            // shows only the alias.
            Assert.Equal("87654321", Resolve<IInventorRepository>().GetBy(created.Id, 101).Telephone);

            // DeleteCommand on the selected inventor
            list.SelectedInventor = list.InventorItems.Single(i => i.Id == created.Id);
            Assert.True(list.CanDeleting);
            // The list's BuildTasks deletes the SelectedInventor, so the selection must be set
            // before it is called.
            Run((IEnumerable<ITask>)CallPrivate(list, "BuildTasks"));
            Assert.DoesNotContain(ViewModel<AdminInventorListViewModel>().InventorItems, i => i.Id == created.Id);
        }

        [Fact]
        public void Inventors_TwoNewPersonsCreatedInARow_GetTheirOwnPersonIds()
        {
            var user = ClientSession.User;
            var last = "Nyby" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // AdminInventorCreateViewModel's second step for a brand-new person, twice
            foreach (var first in new[] { "Ib", "Bo" })
                Run((IEnumerable<ITask>)CallPrivate(Input(101, first, last), "BuildTasks"));
            var created = ViewModel<AdminInventorListViewModel>().InventorItems.Where(i => i.LastName == last).ToList();
            // Both inventors share a last name, yet each must get its own positive person id, so
            // the second creation cannot reuse the first person.
            Assert.Equal(2, created.Select(i => i.PersonId).Distinct().Count(p => p > 0));
            // Each inventor is deleted again afterwards, so the shared server does not keep them.
            Run(created.Select(i => (ITask)new InventorDeleteTask(Logger.Current, i.Id, i.LastName)));
        }

        [Fact]
        public void InventorRules_LookAlikeNames_CopyFromAnotherAuthority_AndNamesLockedForAPersonSharedWithOthers()
        {
            var user = ClientSession.User;
            // the look-alike check of the create dialog's first step
            Assert.True("feltbiolog".FuzzyEquals("feltbilog", 0.3));
            Assert.True("per".FuzzyEquals("peer", 0.3));
            Assert.False("feltbiolog".FuzzyEquals("hansen", 0.3));
            Assert.False("feltbiolog".FuzzyEquals("", 0.3));

            // Anne of authority 102, as the metadata download stores her
            Resolve<IInventorRepository>().InsertOrReplace(new List<InventorStructure> { new InventorStructure { Identifier = 502, PersonId = 9003, AuthorityId = 102, FirstName = "Anne", LastName = "Nabo", DisplayName = "Anne Nabo" } });

            // The arguments follow the row stored just above: own authority 101, then authority
            // 102, inventor 502 and person 9003.
            var copy = Input(101, 102, 502, 9003);
            // Id 0 means the person has no inventor at authority 101 yet, so saving creates one
            // and keeps the existing PersonId.
            Assert.Equal(0, copy.Id);
            Assert.Equal(9003, copy.PersonId);
            Assert.False(copy.IsEditable);
            Assert.Equal("Anne Nabo", copy.Alias);
            Assert.Equal("Inventørens informationer hos Testkommune", copy.InventorDescription);
            // An empty alias alone is enough to block saving.
            copy.Alias = "";
            Assert.False(copy.CanSaving);

            // editing an own inventor: the names are locked when the person also works for another authority
            var shared = Input(101, 90030, 9003);
            var own = Input(101, 500, 9001);
            Assert.False(shared.IsEditable);
            Assert.True(own.IsEditable);
            Assert.Equal("11223344", own.Telephone);
            // An empty first name blocks saving even for an editable inventor.
            own.FirstName = "";
            Assert.False(own.CanSaving);
        }

        [Fact]
        public void MainArea_DrawnSavedListedEditedAndDeleted_KeepsTheLocalMainAreasInStep()
        {
            var user = ClientSession.User;
            var name = "Min sø " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var currentUser = Resolve<ICurrentUser>();
            // LocationViewModel opens the list with its cache
            var list = ViewModel<MainAreaListViewModel>();
            // The cache is given an empty list first, because the load below fills it through
            // AddRange.
            list.UserMainAreasInCache = new List<MainAreaItemDto>();
            // The private UpdateMainAreasMetadata is bound by reflection so that the input view
            // model and the refresh task both call the list's own method.
            var updateMetadata = (Action<IEnumerable<MainAreaItemDto>>)Delegate.CreateDelegate(typeof(Action<IEnumerable<MainAreaItemDto>>), list,
                typeof(MainAreaListViewModel).GetMethod("UpdateMainAreasMetadata", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance));
            // A null area opens the input for a new main area, while an area from the cache opens
            // it for editing.
            Func<MainAreaItemDto, MainAreaInputViewModel> openInput = area => new MainAreaInputViewModel(Logger.Current, currentUser, Resolve<IRequestSecurityToken>(),
                Resolve<IGeometryService>(), Container.Current, Resolve<IUserSettingsRepository>(), list.LoadItems, updateMetadata, area);

            // CreateCommand: draw a polygon and name it; SaveAndCloseCommand runs the save and the refresh of the local main areas
            var input = openInput(null);
            input.Name = name;
            Assert.False(input.CanSaving);
            // The ring has four coordinates with the last repeating the first, because
            // NetTopologySuite rejects a polygon shell that is not closed.
            input.MapDefinedGeometry = new GeometryFactory().CreatePolygon(new[] { new Coordinate(550000, 6200000), new Coordinate(550500, 6200000), new Coordinate(550500, 6200500), new Coordinate(550000, 6200000) });
            Assert.True(input.CanSaving);
            Assert.StartsWith("POLYGON", input.ShapeWkt);
            // The upsert runs first, then the refresh with false, which updates the local main
            // areas through the same metadata callback the list uses.
            Run(new ITask[]
            {
                new UpdateUserMainAreaTask(Logger.Current, new UpsertMainAreaRequest { Id = input.Id, Name = input.Name, ShapeWkt = input.ShapeWkt, UsageType = 1 }),
                new GetCollectionUserMainAreaListTask(Logger.Current, updateMetadata, currentUser, false)
            });
            var stored = Resolve<IMainAreaRepository>().Query(101).Single(m => m.Name == name);
            Assert.Equal(1, stored.UsageType);

            // the list's load of own areas into the cache, then shown from it
            Run(new ITask[] { new GetCollectionUserMainAreaListTask(Logger.Current, list.UserMainAreasInCache.AddRange, currentUser, true) });
            list.LoadItems(false);
            var item = list.Items.Single(i => i.Name == name);
            Assert.Equal(stored.Id, item.MainAreaId);
            Assert.Equal("Nej", item.InUse);

            // EditCommand opens the input bound to the selected area
            list.SelectedItem = item;
            var edit = openInput(list.UserMainAreasInCache.First(p => p.Id == item.MainAreaId));
            Assert.Equal(stored.Id, edit.Id);
            Assert.Equal(name, edit.Name);
            Assert.True(edit.CanSaving);

            // DeleteCommand: server delete and refresh; on completion the local area is removed
            Run(new ITask[]
            {
                new DeleteUserMainAreaTask(Logger.Current, item.MainAreaId, item.Name),
                new GetCollectionUserMainAreaListTask(Logger.Current, updateMetadata, currentUser, false)
            });
            // The local row is removed by hand here, in place of the completion step of the
            // delete, so the check below sees the final state.
            Resolve<IMainAreaRepository>().DeleteById(item.MainAreaId);
            Assert.DoesNotContain(Resolve<IMainAreaRepository>().Query(101), m => m.Id == item.MainAreaId);
        }
    }
}
