/*
 * Small in-memory implementations of client interfaces that the service task tests hand to the
 * tasks. SignedInToken runs its callback only while ApiTokenProvider reports a valid sign-in, and
 * TestUser always reports authority 101. The recording repositories keep what a task writes so a
 * test can inspect it afterwards. Members that the tests never reach throw NotSupportedException,
 * so a task calling one of them makes the test fail instead of quietly getting empty data.
 */
using System;
using System.Collections.Generic;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.Tests.Service
{
    /// <summary>Runs the action while the sign-in is valid, as the client's token request does once signed in.</summary>
    internal class SignedInToken : IRequestSecurityToken
    {
        /// <summary>
        /// A new-user token request behaves exactly like a normal one, including the cancel
        /// callback.
        /// </summary>
        public void RequestNewUserToken(Action afterHavingToken, Action onCancelledLoginForm) { RequestToken(afterHavingToken, onCancelledLoginForm); }

        /// <summary>
        /// Passes no cancel callback, so with no valid sign-in nothing runs at all.
        /// </summary>
        public void RequestToken(Action afterHavingToken) { RequestToken(afterHavingToken, null); }

        /// <summary>
        /// With a valid sign-in only afterHavingToken runs. Otherwise only the cancel callback
        /// runs, and only if one was given.
        /// </summary>
        public void RequestToken(Action afterHavingToken, Action onCancelledLoginForm)
        {
            if (ApiTokenProvider.IsValid()) afterHavingToken();
            else if (onCancelledLoginForm != null) onCancelledLoginForm();
        }
    }

    internal class TestUser : ICurrentUser
    {
        /// <summary>
        /// Path is left unset, which differs from MetadataStore's user.
        /// </summary>
        public UserMetadata GetMetadata() { return new UserMetadata { CommonName = "Karen Testbruger", MunicipalityID = 101 }; }
    }

    internal class RecordingLocationRepository : ILocationRepository
    {
        /// <summary>
        /// Each InsertBulk call adds one list, so tests can check page sizes and order.
        /// </summary>
        public readonly List<List<LocationDto>> Pages = new List<List<LocationDto>>();
        /// <summary>
        /// What GetLastUpdatedAt returns. It starts null, which the tests treat as never updated.
        /// </summary>
        public DateTime? LastUpdatedAt;
        public int Drops;

        public void FetchDataFromServer() { throw new NotSupportedException(); }
        /// <summary>
        /// Counts drops and clears the recorded pages, as a dropped table would lose its rows.
        /// </summary>
        public void DropAndCreateTable() { Drops++; Pages.Clear(); }
        public void InsertBulk(List<StedStructure> locations) { throw new NotSupportedException(); }
        public void InsertBulk(List<LocationDto> locations) { Pages.Add(locations); }
        public List<StedStructure> Search(int maxItems, string keyword, int? programId, List<int> geomTypes) { throw new NotSupportedException(); }
        public DateTime? GetLastUpdatedAt() { return LastUpdatedAt; }
    }

    internal class RecordingClientMetadataRepository : IClientMetadataRepository
    {
        /// <summary>
        /// Keyed by ObjectName, so a later entry with the same name replaces the earlier one.
        /// </summary>
        public readonly Dictionary<string, ClientMetadata> Stored = new Dictionary<string, ClientMetadata>();

        public void FetchDataFromServer() { throw new NotSupportedException(); }
        public void CreateIfNotExists() { }
        /// <summary>
        /// Inserting is the same as upserting each item in turn.
        /// </summary>
        public void Insert(List<ClientMetadata> metadatas) { metadatas.ForEach(Upsert); }
        public void Upsert(ClientMetadata metadata) { Stored[metadata.ObjectName] = metadata; }
        public void Delete(ClientMetadata metadata) { Stored.Remove(metadata.ObjectName); }
        public List<string> GetExistingMetadatas() { return new List<string>(Stored.Keys); }
        public List<ClientMetadata> GetAll() { return new List<ClientMetadata>(Stored.Values); }
        /// <summary>
        /// An unknown name yields null.
        /// </summary>
        public ClientMetadata GetBy(string objectName) { ClientMetadata m; return Stored.TryGetValue(objectName, out m) ? m : null; }
    }

    internal class RecordingInventorRepository : IInventorRepository
    {
        public List<InventorStructure> Table = new List<InventorStructure>();

        public void FetchDataFromServer() { throw new NotSupportedException(); }
        /// <summary>
        /// Replaces the list, so a reference taken before the drop keeps the old rows.
        /// </summary>
        public void DropAndCreateTable() { Table = new List<InventorStructure>(); }
        /// <summary>
        /// Appends without checking ids, so a duplicate inserted twice appears twice.
        /// </summary>
        public void InsertOrReplace(List<InventorStructure> inventors) { Table.AddRange(inventors); }
        public InventorStructure GetBy(int id, int authorityId) { throw new NotSupportedException(); }
        public List<InventorStructure> GetBy(List<int> ids) { throw new NotSupportedException(); }
        public List<InventorStructure> GetByAuthorityId(int authorityId) { throw new NotSupportedException(); }
        public List<InventorStructure> GetByPersonId(int personId) { throw new NotSupportedException(); }
        public List<int> GetOtherAuthorityIdsByPersonId(int personId, int ownerAuthorityId) { throw new NotSupportedException(); }
        public List<InventorStructure> GetOwners(int ownerAuthorityId) { throw new NotSupportedException(); }
        public List<InventorStructure> GetOthers(List<int> ownerPersonIds, int ownerAuthorityId) { throw new NotSupportedException(); }
    }
}
