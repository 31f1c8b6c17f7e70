/*
 * Builds and fills the view model behind an activity's core data. A container-resolved instance
 * first gets its required-field flags. Fluent extension calls then copy the dates, journal number
 * and note from the activity, and rebuild the inventor and purpose choice lists. Both lists come
 * from repositories resolved from the shared container and are narrowed by the logged-in user's
 * municipality, roles and saved preferences. BuildInventors reads the view model's current
 * StartDate and earlier selections, so WithActivity calls it after InitializeDate.
 */
using Castle.Windsor;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Client.ViewModels;
using Peltezo.Naturdata.Domain;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Models;
using Peltezo.Naturdata.Domain.Metadata;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Client.Builders
{
    public static class ActivityCoreDataBuilder
    {
        /// <summary>
        /// Resolved once when the class is first used, and shared by every method here.
        /// </summary>
        private static readonly IWindsorContainer _container = Infrastructure.IoC.Container.Current;
        public static ActivityCoreDataViewModel BuildCoreDataFromDefinitions(ActivityStructure activity)
        {
            // The anonymous object supplies the activity as the constructor argument named
            // activity.
            var coreDataViewModel = _container.Resolve<ActivityCoreDataViewModel>(new
            {
                activity = activity
            });
            // Of these flags, only the purpose is required; the dates, inventor and journal id are
            // optional, and both dates hide their time part.
            coreDataViewModel.IsStartDateRequired = false;
            coreDataViewModel.IsEndDateRequired = false;
            coreDataViewModel.IsInventorRequired = false;
            coreDataViewModel.IsPurposeRequired = true;
            coreDataViewModel.IsJournalIdRequired = false;
            coreDataViewModel.IsShowTimeInEndDate = false;
            coreDataViewModel.IsShowTimeInStartDate = false;
            return coreDataViewModel;
        }

        public static ActivityCoreDataViewModel WithActivity(this ActivityCoreDataViewModel coreDataViewModel, ActivityStructure activity)
        {
            // A default StartDateTime counts as no start date and is passed as null; the end date
            // is passed as it stands.
            coreDataViewModel.InitializeDate(activity.StartDateTime == default(DateTime) ? (DateTime?)null : activity.StartDateTime, activity.EndDateTime);
            coreDataViewModel.JournalId = activity.JournalNumber;
            coreDataViewModel.Note = activity.NoteText;
            // Runs after InitializeDate because the inventor filter compares end dates with the
            // StartDate just set.
            coreDataViewModel.BuildInventors(activity);
            BuildPurpose(coreDataViewModel, activity);
            return coreDataViewModel;
        }

        public static ActivityCoreDataViewModel BuildInventors(this ActivityCoreDataViewModel coreDataViewModel, ActivityStructure activity)
        {
            // Keeps the ids ticked before the rebuild so they stay ticked if still offered; this
            // is empty on a first build, when Inventors is null.
            var currentSelectedIds = coreDataViewModel.Inventors == null ? new List<int>() : coreDataViewModel.Inventors.Where(p => p.IsSelected).Select(p => p.Identifier).ToList();
            List<int> specialInventorIds = null;

            /* Contruction of Activity and no inventors set => Default logged user's authority (selected in profile) is used. */
            var inventorRepository = _container.Resolve<IInventorRepository>();

            // Stays empty, offering no inventors, when an existing activity has no AuthorityId
            // above zero.
            var inventorStructures = new List<InventorStructure>();

            //Contruction of Activity
            if (activity == null || activity.Identifier == 0 || activity.Id == Guid.Empty)
            {
                // A new activity (null, zero Identifier or empty Id) offers the owners of the
                // logged-in user's municipality, and the ids saved in the user's preference are
                // later marked Special.
                inventorStructures = inventorRepository.GetOwners(ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityID).OrderBy(p => p.Alias).ToList();
                var userPreference = AppConfigManager.Instance.GetUserPreference();
                specialInventorIds = userPreference.InventorIds;
            }
            else if (activity.AuthorityId > 0)
            {
                // An existing activity offers the owners of its own authority instead.
                inventorStructures = inventorRepository.GetOwners(activity.AuthorityId).OrderBy(p => p.Alias).ToList();
            }

            // An inventor with an EndDate stays only if StartDate is set and falls on or before
            // that day. For example, one ending on the 1st stays for a start on the 1st but not on
            // the 2nd; with no StartDate, every ended inventor is dropped.
            inventorStructures = inventorStructures.Where(p => !p.EndDate.HasValue || (coreDataViewModel.StartDate.HasValue && (coreDataViewModel.StartDate.Value.Date <= p.EndDate.Value.Date))).ToList();

            // An item is selected if it was ticked before or, when the activity lists inventors,
            // if it appears there. Ordering puts Special first, then selected, then by name.
            coreDataViewModel.Inventors = new ObservableCollection<InventorSelectionItemViewModel>(from x in inventorStructures
                                                                                                   select new InventorSelectionItemViewModel
                                                                                                   {
                                                                                                       Name = x.Alias,
                                                                                                       Identifier = x.Identifier,
                                                                                                       EndDate = x.EndDate,
                                                                                                       IsSelected = activity == null || activity.InventorStructures == null || activity.InventorStructures.Count == 0 ? currentSelectedIds.Contains(x.Identifier) : activity.InventorStructures.Any(s => s.Identifier == x.Identifier) || currentSelectedIds.Contains(x.Identifier),
                                                                                                       Special = specialInventorIds != null && specialInventorIds.Count > 0 && specialInventorIds.Contains(x.Identifier)
                                                                                                   } into table
                                                                                                   orderby table.Special descending, table.IsSelected descending, table.Name
                                                                                                   select table);
            return coreDataViewModel;
        }

        public static ActivityCoreDataViewModel Editable(this ActivityCoreDataViewModel coreDataViewModel, bool editable)
        {
            coreDataViewModel.IsEditable = editable;
            return coreDataViewModel;
        }

        /// <summary>
        /// Fills the purpose choices allowed by the user's roles and picks the selected purpose;
        /// activity must not be null, as its PurposeId is read directly.
        /// </summary>
        private static void BuildPurpose(ActivityCoreDataViewModel coreDataViewModel, ActivityStructure activity)
        {
            var roles = ApplicationContext.Current.LoggedInUser.UserMetadata.Roles;
            var allPurposeItems = _container.Resolve<IPurposeRepository>().GetAll();
            // A purpose is offered when any of its roles is one of the user's roles, in SortOrder.
            var purposeItems = allPurposeItems
                .Where(p => p.PurposeRoles.Any(r => roles.Contains(r.RoleName)))
                .OrderBy(p => p.SortOrder)
                .Select(p => new IdTextItemModel { Id = p.Id, Text = p.Name })
                .ToList();
            var selectedPurposeId = activity.PurposeId;
            var userPreference = AppConfigManager.Instance.GetUserPreference();

            // Null or zero means no purpose yet; the preferred purpose replaces it only when it is
            // among the offered items, otherwise the selection stays unset.
            if (((selectedPurposeId == null) || (selectedPurposeId == 0)))
            {
                if (purposeItems.Any(p => p.Id == userPreference.PurposeId))
                {
                    selectedPurposeId = userPreference.PurposeId;
                }
            }

            //if user don't have role for existing activity's purpose add purpose item to choice.
            if (activity != null && activity.Id != Guid.Empty && activity.PurposeId != null && activity.AuthorityId != ApplicationContext.Current.LoggedInUser.UserMetadata.MunicipalityID)
            {
                // For a saved activity of another authority whose purpose the user's roles don't
                // offer, the view turns read-only and that purpose is appended so it can still be
                // shown.
                if (!purposeItems.Any(p => p.Id == selectedPurposeId))
                {
                    coreDataViewModel.IsEditable = false;
                    // SingleOrDefault throws if several purposes share the id; when none matches,
                    // the list stays as is.
                    var selectedPurposeItem = allPurposeItems.SingleOrDefault(p => p.Id == selectedPurposeId);
                    if (selectedPurposeItem != null)
                    {
                        purposeItems.Add(new IdTextItemModel
                        {
                            Id = selectedPurposeItem.Id,
                            Text = selectedPurposeItem.Name
                        });
                    }
                }
            }
            coreDataViewModel.PurposeItems = new ObservableCollection<IdTextItemModel>(purposeItems);
            // This id can be missing from PurposeItems when no purpose with that id exists in the
            // full list.
            coreDataViewModel.SelectedPurposeId = selectedPurposeId;
        }
    }
}
