using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ApiContracts;
using Peltezo.Naturdata.Domain.ApiContracts.Inventors;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Tasks;
using log4net;

namespace Peltezo.Naturdata.NaturDbService13Proxy
{
    /// <summary>
    /// Refreshes the local inventor list, either through the repository or directly from the
    /// service.
    /// </summary>
    public class GetInventorListTask : MetatadataTaskBase, IProxyTask<InventorItemDto, InventorStructure>
    {
        private readonly IInventorRepository _repository;

        public GetInventorListTask(IInventorRepository repository, IClientMetadataRepository metadataRepository, ILog log) : base(metadataRepository, log)
        {
            if (null == repository)
                throw new ArgumentNullException("repository");

            _repository = repository;
        }

        public override string Title
        {
            get { return "Henter inventører"; }
        }

        /// <summary>
        /// When true, the list is read from the service and the local table is rebuilt here instead
        /// of using the repository download.
        /// </summary>
        public bool IsGettingFromService { get; set; }

        public override IEnumerable<ReceiptStructure> ExecuteWSCall()
        {
            var receipts = IsGettingFromService ? GetMetadataFromService() : DownloadMetadata();
            // The download version is recorded only when every receipt is OK, so a failed refresh
            // is tried again.
            if (IsReceiptOK(receipts))
            {
                UpdateDownloadVersion();
            }

            return receipts;
        }

        private IEnumerable<ReceiptStructure> GetMetadataFromService()
        {
            var url = ApiUrls.GetInventors(false);
            var result = GetApiData<SearchResponse<InventorItemDto>>(url);

            if(result.Success)
            {
                var list = result.Data.Items.Select(p => new InventorStructure()
                {
                    Identifier = p.Id,
                    PersonId = p.PersonId,
                    AuthorityId = p.AuthorityId,
                    FirstName = p.FirstName,
                    LastName = p.LastName,
                    DisplayName = GetDisplayName(p.FirstName, p.LastName),
                    EndDate = p.EndDate,
                    Alias = p.Alias,
                    CVR = p.Cvr,
                    CompanyName = p.CompanyName,
                    Email = p.Email,
                    Telephone = p.Telephone
                }).ToList();

                // The table is dropped only after a successful read, so a failed call leaves the
                // old list in place.
                _repository.DropAndCreateTable();
                _repository.InsertOrReplace(list);
            }

            return result.ToReceipts().ToList();
        }

        /// <summary>
        /// Joins the names with one space, or returns whichever one is present; "Ann" and null give
        /// "Ann", both empty give an empty string.
        /// </summary>
        private static string GetDisplayName(string firstName, string lastName)
        {
            if (!string.IsNullOrEmpty(firstName) && !string.IsNullOrEmpty(lastName))
            {
                return firstName + " " + lastName;
            }
            if (!string.IsNullOrEmpty(firstName))
            {
                return firstName ?? "";
            }
            if (string.IsNullOrEmpty(lastName))
            {
                return string.Empty;
            }

            return lastName ?? "";
        }

        public override IEnumerable<ReceiptStructure> DownloadMetadata()
        {
            _repository.FetchDataFromServer();
            return Enumerable.Empty<ReceiptStructure>();
        }


        public string AppliedForRequiredParameter
        {
            get
            {
                return "Inventors";
            }
        }
    }
}
