namespace Peltezo.Naturdata.Client.ViewModels.Inventor
{
    using System;

    using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
    using Peltezo.Naturdata.Domain.Metadata;

    using log4net;

    using Microsoft.Practices.Prism.ViewModel;

    /// <summary>
    ///   The admin inventor edit view model.
    /// </summary>
    public class AdminInventorEditViewModel : NotificationObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdminInventorEditViewModel"/> class.
        /// </summary>
        /// <param name="log">
        /// log.
        /// </param>
        /// <param name="requestSecurityToken">
        /// requestSecurityToken.
        /// </param>
        /// <param name="inventorRepository">
        /// The inventor Repository.
        /// </param>
        /// <param name="authorityRepository">
        /// The authority repository.
        /// </param>
        /// <param name="authorityId">
        /// The authority Id.
        /// </param>
        /// <param name="inventorId">
        /// The inventor id.
        /// </param>
        /// <param name="personId">
        /// The person Id.
        /// </param>
        public AdminInventorEditViewModel(
            ILog log,
            IRequestSecurityToken requestSecurityToken,
            IInventorRepository inventorRepository,
            IAuthorityRepository authorityRepository,
            int authorityId,
            int inventorId,
            int personId)
        {
            if (inventorRepository == null)
            {
                throw new ArgumentNullException("inventorRepository");
            }

            if (authorityRepository == null)
            {
                throw new ArgumentNullException("authorityRepository");
            }

            if (inventorId <= 0)
            {
                throw new ArgumentException("inventorId");
            }

            this.ContentView = new AdminInventorInputViewModel(
                log,
                requestSecurityToken,
                inventorRepository,
                authorityRepository,
                authorityId,
                inventorId,
                personId);

            this.ContentView.OnSaved = () =>
                {
                    if (this.OnSaved != null)
                    {
                        this.OnSaved();
                    }
                };
        }

        /// <summary>
        ///   Gets the content view.
        /// </summary>
        public AdminInventorEditableViewModel ContentView { get; private set; }

        public Action OnSaved { get; set; }
    }
}
