/*
 * Tests when ActivityStatusChecker lets the current user edit an activity and when it demands
 * required data. Both answers come from a list-backed status repository and a user whose
 * municipality is 851. The activity is edited only when its authority matches that municipality
 * and its status allows editing. A new activity (status 0) is judged by the start action's
 * from-status.
 */
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Impl;
using Peltezo.Naturdata.Domain.Metadata;
using Xunit;

namespace Peltezo.Naturdata.Tests.Domain
{
    public class ActivityStatusCheckerTests
    {
        /// <summary>
        /// Serves statuses straight from its own list, so a change made to an entry is seen on the
        /// next lookup.
        /// </summary>
        private class Statuses : List<StatusStructure>, IStatusRepository
        {
            public List<StatusStructure> GetAll() { return this; }
            public StatusStructure GetBy(int id) { return this.FirstOrDefault(s => s.Id == id); }
            public void FetchDataFromServer() { }
        }

        private class User : ICurrentUser
        {
            /// <summary>
            /// 851 is the authority that the editable cases use.
            /// </summary>
            public UserMetadata GetMetadata() { return new UserMetadata { MunicipalityID = 851 }; }
        }

        /// <summary>
        /// One editable status that requires data, keyed by the start action's from-status, and
        /// status 40, which is neither editable nor requires data.
        /// </summary>
        private readonly Statuses _statuses = new Statuses
        {
            new StatusStructure { Id = ConstantProvider.StartActionRole.FromStatusID, IsEditable = true, HasRequiredData = true },
            new StatusStructure { Id = 40, IsEditable = false, HasRequiredData = false }
        };

        [Theory]
        [InlineData(20, 851, true)]
        [InlineData(20, 147, false)]  // another authority's activity
        [InlineData(20, 0, false)]    // no authority
        [InlineData(40, 851, false)]  // status not editable
        [InlineData(99, 0, true)]     // unknown status
        public void IsEditable_NeedsEditableStatusAndTheUsersOwnAuthority(int status, int authority, bool editable)
        {
            var checker = new ActivityStatusChecker(new User(), _statuses);
            Assert.Equal(editable, checker.IsEditable(new ActivityStructure { StatusCode = status, AuthorityId = authority }));
        }

        [Fact]
        public void HasRequiredData_ANewActivityIsJudgedByTheStartActionsFromStatus()
        {
            var checker = new ActivityStatusChecker(new User(), _statuses);
            // Status 0 is looked up as the start action's from-status, so it takes that entry's
            // HasRequiredData.
            Assert.True(checker.HasRequiredData(new ActivityStructure { StatusCode = 0 }));
            Assert.False(checker.HasRequiredData(new ActivityStructure { StatusCode = 40 }));

            // The checker holds this same list, so its next answer for status 0 follows this
            // change.
            _statuses[0].HasRequiredData = false;
            Assert.False(checker.HasRequiredData(new ActivityStructure { StatusCode = 0 }));
        }
    }
}
