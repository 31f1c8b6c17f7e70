/*
 * Form view model for creating or editing one inventor record inside an authority. Three
 * constructors choose the mode: edit an existing record, create from another authority's record of
 * the same person, or create from typed names. Each one chains to the base constructor and then
 * calls BindData to load fields and the authority-specific description texts. Saving first
 * requests a security token, then runs a worker with an upsert task followed by a refresh of the
 * inventor list; on completion the form is marked saved, closed, and OnSaved is invoked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Domain.ApiContracts.Inventors;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Tasks;
using Peltezo.Naturdata.NaturDbService13Proxy;
using log4net;
using Microsoft.Practices.Prism.Commands;

namespace Peltezo.Naturdata.Client.ViewModels.Inventor
{
    public class AdminInventorInputViewModel : AdminInventorEditableViewModel
    {
        private const string HEADER_DESCRIPTION = "Inventørens unikke navn i Naturdatabasen";
        /// <summary>
        /// {0} is filled with the target authority's name in BindData.
        /// </summary>
        private const string INVENTOR_DESCRIPTION_PATTERN = "Inventørens informationer hos {0}";
        private const string END_DATE_DESCRIPTION_PATTERN = "Slutdato for inventørarbejde for {0}";

        private readonly ILog _log;
        private readonly IRequestSecurityToken _requestSecurityToken;
        private readonly IInventorRepository _inventorRepository;
        private readonly IAuthorityRepository _authorityRepository;

        #region Properties        
        public int Id { get; set; }
        public int PersonId { get; set; }
        public int AuthorityId { get; set; }

        private string _firstName;
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                if (value == _firstName) return;
                _firstName = value;
                RaisePropertyChanged(() => FirstName);
                // CanSaving depends on this name, so the binding is told to re-evaluate it.
                RaisePropertyChanged(() => CanSaving);
            }
        }

        private string _lastName;
        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (value == _lastName) return;
                _lastName = value;
                RaisePropertyChanged(() => LastName);
                RaisePropertyChanged(() => CanSaving);
            }
        }

        /// <summary>
        /// EndDate takes no part in CanSaving, so no CanSaving notification is raised.
        /// </summary>
        private DateTime? _endDate;
        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                if (value == _endDate) return;
                _endDate = value;
                RaisePropertyChanged(() => EndDate);
            }
        }

        private string _alias;
        public string Alias
        {
            get { return _alias; }
            set
            {
                if (value == _alias) return;
                _alias = value;
                RaisePropertyChanged(() => Alias);
                RaisePropertyChanged(() => CanSaving);
            }
        }

        private int? _cvr;
        public int? CVR
        {
            get { return _cvr; }
            set
            {
                if (value == _cvr) return;
                _cvr = value;
                RaisePropertyChanged(() => CVR);
            }
        }

        private string _companyName;
        public string CompanyName
        {
            get { return _companyName; }
            set
            {
                if (value == _companyName) return;
                _companyName = value;
                RaisePropertyChanged(() => CompanyName);
            }
        }

        private string _email;
        public string Email
        {
            get { return _email; }
            set
            {
                if (value == _email) return;
                _email = value;
                RaisePropertyChanged(() => Email);
            }
        }

        private string _telephone;
        public string Telephone
        {
            get { return _telephone; }
            set
            {
                if (value == _telephone) return;
                _telephone = value;
                RaisePropertyChanged(() => Telephone);
            }
        }

        private string _headerDescription;
        public string HeaderDescription
        {
            get { return _headerDescription; }
            set
            {
                if (value == _headerDescription) return;
                _headerDescription = value;
                RaisePropertyChanged(() => HeaderDescription);
            }
        }

        private string _inventorDescription;
        public string InventorDescription
        {
            get { return _inventorDescription; }
            set
            {
                if (value == _inventorDescription) return;
                _inventorDescription = value;
                RaisePropertyChanged(() => InventorDescription);
            }
        }

        private string _endDateDescription;
        public string EndDateDescription
        {
            get { return _endDateDescription; }
            set
            {
                if (value == _endDateDescription) return;
                _endDateDescription = value;
                RaisePropertyChanged(() => EndDateDescription);
            }
        }

        /// <summary>
        /// When IsEditable is true, first name, last name and alias are all required; otherwise
        /// only the alias is. For example, IsEditable false with empty names and Alias "A" gives
        /// true.
        /// </summary>
        public bool CanSaving 
        {
            get
            {
                if (IsEditable)
                {
                    return !String.IsNullOrEmpty(FirstName) && !String.IsNullOrEmpty(LastName) && !String.IsNullOrEmpty(Alias);
                }

                return !String.IsNullOrEmpty(Alias);
            }
        }
        #endregion

        /// <summary>
        /// Shared setup for all modes: stores the dependencies, creates the commands and opens the
        /// form. Only the two repositories are null-checked.
        /// </summary>
        public AdminInventorInputViewModel(log4net.ILog log, IRequestSecurityToken requestSecurityToken, IInventorRepository inventorRepository, IAuthorityRepository authorityRepository)
        {
            if (inventorRepository == null)
                throw new ArgumentNullException("inventorRepository");
            if (authorityRepository == null)
                throw new ArgumentNullException("authorityRepository");

            _log = log;
            _requestSecurityToken = requestSecurityToken;
            _inventorRepository = inventorRepository;
            _authorityRepository = authorityRepository;

            _saveCommand = new DelegateCommand(DoSave);
            _closeCommand = new DelegateCommand(DoClose);

            IsOpen = true;
        }

        public AdminInventorInputViewModel(log4net.ILog log, IRequestSecurityToken requestSecurityToken, IInventorRepository inventorRepository, IAuthorityRepository authorityRepository, int authorityId, int inventorId, int personId)
            : this(log, requestSecurityToken, inventorRepository, authorityRepository)
        {
            Id = inventorId;
            PersonId = personId;
            AuthorityId = authorityId;

            // Names become editable only when GetOtherAuthorityIdsByPersonId returns no other
            // authority for this person.
            var otherAuthorityIds = _inventorRepository.GetOtherAuthorityIdsByPersonId(personId, authorityId);
            IsEditable = !otherAuthorityIds.Any();
            // isNew false loads every stored field of the existing record, including alias, end
            // date and contact data.
            BindData(AuthorityId, inventorId, false);
        }

        public AdminInventorInputViewModel(log4net.ILog log, IRequestSecurityToken requestSecurityToken, IInventorRepository inventorRepository, IAuthorityRepository authorityRepository, int authorityId, int otherAuthorityId, int otherInventorId, int otherPersonId)
            : this(log, requestSecurityToken, inventorRepository, authorityRepository)
        {
            // Id stays 0 while PersonId is the other person's; BuildTasks passes both to
            // InventorUpdateTask and the upsert request.
            Id = 0;
            PersonId = otherPersonId;
            AuthorityId = authorityId;
            IsEditable = false;
            // With isNew true, only the names and the other record's DisplayName (as alias) are
            // copied; end date, CVR and contact fields start empty.
            BindData(otherAuthorityId, otherInventorId, true);
        }

        public AdminInventorInputViewModel(log4net.ILog log, IRequestSecurityToken requestSecurityToken, IInventorRepository inventorRepository, IAuthorityRepository authorityRepository, int authorityId, string firstName, string lastName)
            :this(log, requestSecurityToken, inventorRepository, authorityRepository)
        {
            AuthorityId = authorityId;
            FirstName = firstName;
            LastName = lastName;
            // The alias defaults to the two names joined by a space, e.g. "A" and "B" give "A B".
            Alias = String.Format("{0} {1}", firstName, lastName);
            // Zero ids are used so that the description texts get set; if GetBy returns a record
            // for them, its names and display name overwrite the typed values.
            BindData(0, 0, true);
        }

        #region Data Bindings

        /// <summary>
        /// Writes backing fields directly, so no change notifications are raised; this works
        /// because it only runs inside constructors. authorityId and inventorId select the source
        /// record, which may belong to another authority.
        /// </summary>
        private void BindData(int authorityId, int inventorId, bool isNew)
        {
            var current = _inventorRepository.GetBy(inventorId, authorityId);
            if (current != null)
            {
                _firstName = current.FirstName;
                _lastName = current.LastName;

                if (isNew)
                {
                    _alias = current.DisplayName;
                }
                else
                {
                    _endDate = current.EndDate;
                    _alias = current.Alias;
                    _cvr = current.CVR;
                    _companyName = current.CompanyName;
                    _email = current.Email;
                    _telephone = current.Telephone;
                }
            }

            _log.Info(String.Format("Admin inventor BindData: currentAuthorityId({0}), authorityId({1}), id({2})",
                AuthorityId, authorityId, inventorId));
            // The descriptions use the AuthorityId property (the target authority), not the
            // authorityId parameter that picked the source record.
            var authority = _authorityRepository.GetBy(AuthorityId);
            _headerDescription = HEADER_DESCRIPTION;
            _inventorDescription = String.Format(INVENTOR_DESCRIPTION_PATTERN, authority.Name);
            _endDateDescription = String.Format(END_DATE_DESCRIPTION_PATTERN, authority.Name);
        }

        #endregion

        #region Save Command

        private readonly ICommand _saveCommand;
        public ICommand SaveCommand { get { return _saveCommand; } }
        private void DoSave()
        {
            // Guards against the command firing while required fields are empty.
            if(!CanSaving) return;

            // ExecuteSaveInventor runs only inside the token callback.
            _requestSecurityToken.RequestToken(ExecuteSaveInventor);
        }
        #endregion

        #region Close Command

        private readonly ICommand _closeCommand;
        public ICommand CloseCommand { get { return _closeCommand; } }
        private void DoClose()
        {
            IsOpen = false;
        }
        #endregion

        #region Database Execution

        private void ExecuteSaveInventor()
        {
            var tasks = BuildTasks();
            var worker = new Worker(new ScenarioImpl("", tasks), _log) { InvokeOnCompleteCloseButtonClicked = true };
            worker.WorkerCompleted += w =>
            {
                // Order matters: IsSaved is set before closing and before OnSaved runs, so
                // listeners see the saved state.
                IsSaved = true;
                IsOpen = false;
                OnSaved?.Invoke();
            };

            worker.Run();
        }

        private IEnumerable<ITask> BuildTasks()
        {
            var tasks = new List<ITask>();

            var inventorData = new UpsertInventorRequest
            {
                FirstName = FirstName,
                LastName = LastName,
                EndDate = EndDate?.ToString("o"),
                Alias = Alias,
                Cvr = CVR,
                CompanyName = CompanyName,
                Telephone = Telephone,
                Email = Email,
                PersonId = PersonId
            };

            var inventorTask = new InventorUpdateTask(Logger.Current, Id, inventorData);
            tasks.Add(inventorTask);

            // The registered task is cast to the concrete GetInventorListTask, and the cast throws
            // if the container resolves another type. It is added after the update task and set to
            // fetch from the service.
            var inventorMetaTask = (GetInventorListTask)IoC.Container.Current.Resolve<IProxyTask<Domain.ApiContracts.Inventors.InventorItemDto, Domain.InventorStructure>>();
            inventorMetaTask.IsGettingFromService = true;
            tasks.Add(inventorMetaTask);

            return tasks;
        }
        #endregion
    }
}
