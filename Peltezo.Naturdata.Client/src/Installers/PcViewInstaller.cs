/*
 * Maps each view model's IView<T> service to its desktop view in the Windsor container, so
 * resolving the view for a view model gives a concrete view. Every registration is transient, so
 * each resolve builds a new view. OnCreate hooks then set window ownership, size or placement
 * right after construction. The admin inventor edit and create dialogs look for an admin inventor
 * list window that is already open at that moment, so they get an owner only when they are
 * resolved while that list is showing.
 */
namespace Peltezo.Naturdata.Client.Installers
{
    #region

    using System.Linq;
    using System.Windows;

    using Castle.MicroKernel.Registration;
    using Castle.MicroKernel.SubSystems.Configuration;
    using Castle.Windsor;

    using Peltezo.Naturdata.Client.Infrastructure;
    using Peltezo.Naturdata.Client.ViewModels;
    using Peltezo.Naturdata.Client.ViewModels.Inventor;
    using Peltezo.Naturdata.Client.ViewModels.MainArea;
    using Peltezo.Naturdata.Client.Views;
    using Peltezo.Naturdata.Client.Views.Inventor;
    using Peltezo.Naturdata.Client.Views.MainArea;

    #endregion

    public class PcViewInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(Component.For<IView<PinpointMatrixViewModel>>()
                .ImplementedBy<PinpointMatrixView>()
                .LifestyleTransient());

            container.Register(Component.For<IView<SpeciesSearchViewModel>>()
                .ImplementedBy<SpeciesSearchView>()
                .LifestyleTransient());

            container.Register(Component.For<IView<SelectPointsViewModel>>()
                .ImplementedBy<Views.UserControls.SelectPointsView>()
                .LifestyleTransient());

            container.Register(Component.For<IView<BugReportViewModel>>()
                .ImplementedBy<BugReportView>()
                .LifestyleTransient());

            container.Register(Component.For<IView<DocumentCreateViewModel>>()
                .ImplementedBy<CreateDocumentView>()
                .LifestyleTransient());

            container.Register(Component.For<IView<DocumentUpdateViewModel>>()
                .ImplementedBy<UpdateDocumentView>()
                .LifestyleTransient());

            container.Register(Component.For<IView<AdminInventorListViewModel>>()
                .ImplementedBy<AdminInventorListView>()
                .LifestyleTransient());
            // The new edit window is owned by the first open window whose exact runtime type is
            // AdminInventorListView, so subclasses do not match. If no such window is open,
            // FirstOrDefault returns null and the window gets no owner, so WPF does not keep it
            // above the list or minimize it along with the list.
            container.Register(Component.For<IView<AdminInventorEditViewModel>>()
                .ImplementedBy<AdminInventorEditView>()
                .OnCreate(v =>
                          { 
                              ((AdminInventorEditView)v).Owner = Application.Current.Windows.Cast<Window>().Where(p => p.GetType() == typeof(AdminInventorListView)).FirstOrDefault(); ;  
                          })
                .LifestyleTransient());

            // This uses the same owner lookup as the edit view. With two list windows open, the
            // one that comes earlier in Application.Current.Windows becomes the owner; with none
            // open, Owner stays null.
            container.Register(Component.For<IView<AdminInventorCreateViewModel>>()
                .ImplementedBy<AdminInventorCreateView>()
                .OnCreate(v =>
                {
                    ((AdminInventorCreateView)v).Owner = Application.Current.Windows.Cast<Window>().Where(p => p.GetType() == typeof(AdminInventorListView)).FirstOrDefault();
                })
                .LifestyleTransient());

            container.Register(Component.For<IView<MainAreaListViewModel>>()
                .ImplementedBy<MainAreaListView>()
                .OnCreate(v =>
                          {
                               
                          })
                .LifestyleTransient());
            
            container.Register(Component.For<IView<ActivityViewModel>>()
                .ImplementedBy<ActivityView>()
                .OnCreate(v =>
                          {
                              // The cast gives the typed window so that window properties can be
                              // set on it. Here it is Views.ActivityView, the only ActivityView
                              // imported in this file.
                              var view = (Views.ActivityView)v;
                              // Unlike the main window below, the activity window is only centred,
                              // not maximized.
                              view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                          })
                .LifestyleTransient());

            container.Register(Component.For<IView<MainWindowViewModel>>()
                .ImplementedBy<MainWindow>()
                .OnCreate(v =>
                          {
                              var view = (MainWindow)v;
                              // Each resolve builds a fresh main window, so it is maximized and
                              // centred every time it is created.
                              view.WindowState = WindowState.Maximized;
                              view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                          })
                .LifestyleTransient());
        }
    }
}
