/*
 * Tracks popup user controls laid over the application's windows. Controls that implement
 * IPopupDialog are added to a window's root Grid and recorded by InstanceId in a static
 * dictionary. They are later removed by id or, for WaitPopup, all at once. The last grid used is
 * kept in _parent and is the fallback container when a control's Parent is not a Panel. All state
 * is static and shared, with no locking.
 */
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Views.UserControls;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Peltezo.Naturdata.Client.Helpers
{
    public static class AppWindowHelper
    {
        #region private variables

        /// <summary>
        /// Keyed by IPopupDialog.InstanceId. Dictionary.Add throws when the same id is added twice.
        /// </summary>
        private static readonly Dictionary<Guid, UserControl> Children = new Dictionary<Guid, UserControl>();

        /// <summary>
        /// Set by CurrentActiveGrid or by the last successful add. Removal methods do nothing until
        /// it is set.
        /// </summary>
        private static Grid _parent;
        #endregion

        #region private properties

        /// <summary>
        /// Returns the root Grid of the active window, otherwise of any window whose content is a
        /// Grid. It returns null when no window's content is a Grid.
        /// </summary>
        private static Grid ActiveContentGrid
        {
            get
            {
                var windows = Application.Current.Windows.Cast<Window>();

                // Prefer the active window hosting a grid
                Window window = windows.FirstOrDefault(x => x.IsActive && x.Content is Grid);
                if (window == null)
                {
                    window = windows.FirstOrDefault(x => x.Content is Grid);
                }

                if (window == null && Application.Current.Windows.Count > 0)
                {
                    window = Application.Current.Windows[Application.Current.Windows.Count - 1];
                }

                if (window == null || !(window.Content is Grid))
                {
                    return null;
                }

                return window.Content as Grid;
            }
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Get the proper parent
        /// </summary>
        public static Grid CurrentActiveGrid
        {
            get
            {
                // The first grid found is cached. Later reads return it until
                // AddControlToContentGrid replaces it.
                if (_parent == null)
                {
                    _parent = ActiveContentGrid;
                }

                return _parent;
            }
        }

        public static void AddControlToCurrentActiveContentGrid(IPopupDialog control)
        {
            // Looks the grid up afresh rather than using the cached _parent.
            AddControlToContentGrid(AppWindowHelper.ActiveContentGrid, control as System.Windows.Controls.UserControl);
        }

        /// <summary>
        /// Add a control to to content gird
        /// </summary>
        public static void AddControlToContentGrid(Grid contentGrid, UserControl control)
        {
            // With no grid the control is neither shown nor recorded, so removing it by id later
            // does nothing.
            if (contentGrid == null)
            {
                return;
            }

            contentGrid.Children.Add(control);
            // The control must implement IPopupDialog, otherwise the cast below throws after it
            // has already been added to the grid.
            _parent = contentGrid;

            // And record ....
            Children.Add(((IPopupDialog)control).InstanceId, control);
        }

        /// <summary>
        /// Remove the control
        /// 
        /// NOTE: some control (e.g: MPaintControl) need to be dispose
        /// explicitly. This is because our selfdefined rules mapping between XAML 
        /// and the Dispose() method of some 3rd custom control so it works!
        /// </summary>
        public static void RemovePopupControl(Guid instanceId)
        {
            // Nothing has ever been added, so there is nothing to remove.
            if (_parent == null)
            {
                return;
            }

            UserControl control;
            // Unknown ids are ignored.
            if (!Children.TryGetValue(instanceId, out control))
            {
                return;
            }

            // SharpMap controls inside the popup are disposed before it leaves the visual tree.
            XamlHelper.DisposeSharpMaps(control);

            (control.Parent as Panel ?? _parent).Children.Remove(control);
            // Dropping the record lets the same InstanceId be added again.
            Children.Remove(instanceId);
        }

        /// <summary>
        /// Kill all WaitingDialogs
        /// </summary>
        public static void KillWaitingDialog()
        {
            if (_parent == null || Children.Count == 0)
            {
                return;
            }

            // The WaitPopups are copied to a list first so the dictionary can be changed inside
            // the loop.
            List<WaitPopup> waitDialogs = Children.Select(x => x.Value).OfType<WaitPopup>().ToList();

            if (waitDialogs.Count == 0)
            {
                return;
            }

            // An exception stops the loop and is only logged, so later popups may stay on screen.
            try
            {
                foreach (var control in waitDialogs)
                {
                    (control.Parent as Panel ?? _parent).Children.Remove(control);
                    Children.Remove(control.InstanceId);
                }
            }
            catch (Exception ex)
            {
                Logger.Current.Error("KillWaitingDialog", ex);
            }
        }

        /// <summary>
        /// True only when the Mode setting is "Test", in any letter case.
        /// </summary>
        public static bool IsTestMode()
        {
            string mode = System.Configuration.ConfigurationManager.AppSettings["Mode"];

            return !string.IsNullOrWhiteSpace(mode) && mode.Equals("Test", StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
