/*
 * Runs startup setup. The IoC container is built first because the domain event publisher is
 * created over it. Then the message box button captions are set and the error handler is
 * installed.
 */
using Castle.MicroKernel.Registration;
using Peltezo.Naturdata.Client.Installers.ChildContainer;
using Peltezo.Naturdata.Client.Infrastructure.IoC;
using Peltezo.Naturdata.Domain.DomainEvents;
using Peltezo.Naturdata.Infrastructure;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    using System.Windows.Forms;

    public static class Bootstrapper
    {
        public static void Initialize()
        {
            Container.Initialize();
            DomainEventPublisher.SetDefaultPublisher(new DomainEventPublisher(Container.Current));

            // MessageBoxManager button texts
            MessageBoxManager.Unregister();
            MessageBoxManager.Yes = "Ja";
            MessageBoxManager.No = "Nej";
            MessageBoxManager.Cancel = "Annullér";
            MessageBoxManager.Register();
            ErrorHandlerFactory.SetErrorHandler(new ErrorHandler());
        }
    }
}
