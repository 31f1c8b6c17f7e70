/*
 * Drives an activity dialog window in which touch drags scroll the sub-activity scroll viewer by
 * hand, scroll buttons move it by a configurable step, and closing may ask the user to confirm.
 * TouchDown records a start point, or none while a combo box dropdown is open. TouchMove scrolls
 * relative to that point, and TouchUp clears it, so a move without a recorded touch-down does
 * nothing. SetContext must supply an ActivityViewModel, whose flags decide whether the close
 * prompt appears.
 */
namespace Peltezo.Naturdata.Client.Views.Tablet
{
    using Peltezo.Naturdata.Client.Infrastructure;
    using Peltezo.Naturdata.Client.ViewModels;
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for ActivityView.xaml
    /// </summary>
    public partial class ActivityView : Window, IView<ActivityViewModel>
    {
        /// <summary>
        /// Cached step for the scroll buttons; it stays zero until ScrollInterval first reads the
        /// configuration.
        /// </summary>
        private double _scrollInterval;
        /// <summary>
        /// Guards TouchMove so its scroll logic does not run re-entrantly; every exit after it is
        /// set resets it to false.
        /// </summary>
        private bool _alreadySwiped;
        private TouchPoint _startPoint;
        /// <summary>
        /// Smallest drag, in TouchMove's divided-by-8 units, that scrolls at all.
        /// </summary>
        private const int SwipeThreshold = 5;

        public ActivityView()
        {
            this.InitializeComponent();

            this.Closing += this.ActivityViewClosing;

            this._subActivityScrollViewer.TouchDown += this.ActivityScrollViewerTouchDown;
            this._subActivityScrollViewer.TouchMove += this.ActivityScrollViewerTouchMove;
            this._subActivityScrollViewer.TouchUp += (_, __) => { this._startPoint = null; };
        }

        private void ActivityScrollViewerTouchMove(object sender, TouchEventArgs e)
        {
            if (this._alreadySwiped || this._startPoint == null)
            {
                return;
            }

            this._alreadySwiped = true;

            // Measured from the touch-down point rather than from the previous move, then scaled
            // down by 8: a 100 px downward drag gives 12.5. Because the start point stays fixed,
            // each move event scrolls by the whole drag so far.
            double diffY = ((e.GetTouchPoint(this._subActivityScrollViewer).Position.Y - this._startPoint.Position.Y) / 8);

            bool isSwipingDown = diffY > 0;
            bool isSwipingUp = diffY < 0;
            // This is a dead zone of ±5 units (40 px). A 30 px drag down gives 3.75 and is
            // ignored, while a 48 px drag up gives -6 and scrolls. A diffY of exactly zero is
            // neither up nor down, so it passes through and scrolls by zero.
            bool isWithinThreshold = (isSwipingDown && diffY <= SwipeThreshold) || (isSwipingUp && (SwipeThreshold + diffY) > 0);

            if (isWithinThreshold)
            {
                // Don't swipe
                this._alreadySwiped = false;
                return;
            }

            // Restrict swipe volume
            const double Threshold = -48;
            // Clamps each step to ±48 units, so drags beyond 384 px in either direction scroll no
            // faster.
            if (diffY < Threshold)
            {
                diffY = -48;
            }

            if (diffY > (-Threshold))
            {
                diffY = +48;
            }

            // Scroll in opposite direction as drag
            double offset = this._subActivityScrollViewer.ContentVerticalOffset - diffY;

            // Don't scroll above content 
            this._subActivityScrollViewer.ScrollToVerticalOffset(Math.Max(offset, 0));

            this._alreadySwiped = false;
            e.Handled = true;
        }

        private void ActivityScrollViewerTouchDown(object sender, TouchEventArgs e)
        {
            // Leaving the start point null while any dropdown is open makes TouchMove ignore the
            // drag, so touching an open combo box list does not scroll the view.
            this._startPoint = ActivityView.IsThereComboBoxOpened(this._subActivityScrollViewer) ? null : e.GetTouchPoint(this._subActivityScrollViewer);
        }

        private void ActivityViewClosing(object sender, CancelEventArgs e)
        {
            var viewModel = this.DataContext as ActivityViewModel;
            // There is no prompt unless the view model asks for confirmation and the dialog is
            // editable; otherwise the window closes normally.
            if (viewModel == null || !viewModel.ConfirmBeforeClosing || !viewModel.IsEditable)
            {
                return;
            }

            var result = MessageBox.Show("Er du sikker på du vil lukke? Ikke gemte opdateringer vil være tabt.", "NaturAppl", MessageBoxButton.OKCancel, MessageBoxImage.Question);

            if (result == MessageBoxResult.OK)
            {
                // On confirmation the tokens are released, and DialogResult reports whether save
                // was pressed.
                viewModel.ReleaseEventTokens();
                this.DialogResult = viewModel.IsSavePressed;
            }
            else
            {
                // On Cancel the view model is marked open again, and the close is cancelled below.
                viewModel.IsOpen = true;
            }

            e.Cancel = result != MessageBoxResult.OK;
        }

        private double ScrollInterval
        {
            get
            {
                // Only a positive cached value short-circuits. A configured value of zero or less
                // is returned as is, but the setting is read again on every access.
                if (this._scrollInterval > 0)
                {
                    return this._scrollInterval;
                }

                var configuredValue = ConfigurationManager.AppSettings["ScrollInterval"];

                // A missing, blank or unparsable ScrollInterval setting falls back to 16.
                if (string.IsNullOrWhiteSpace(configuredValue) || !double.TryParse(configuredValue, out this._scrollInterval))
                {
                    this._scrollInterval = 16;
                }

                return this._scrollInterval;
            }
        }

        private void ScrollUpClicked(object sender, RoutedEventArgs e)
        {
            double offset = this._subActivityScrollViewer.ContentVerticalOffset;
            // Clamped at zero so the up button never targets an offset above the content.
            this._subActivityScrollViewer.ScrollToVerticalOffset(Math.Max(offset - this.ScrollInterval, 0));
        }

        private void ScrollDownClicked(object sender, RoutedEventArgs e)
        {
            double offset = this._subActivityScrollViewer.ContentVerticalOffset;
            this._subActivityScrollViewer.ScrollToVerticalOffset(offset + this.ScrollInterval);
        }

        public void SetContext(ActivityViewModel viewModel)
        {
            this.DataContext = viewModel;
            this.Title = viewModel.DialogTitle;
        }

        /// <summary>
        /// Searches the visual tree depth-first for a ComboBox whose dropdown is open; the children
        /// of a ComboBox itself are not searched.
        /// </summary>
        private static bool IsThereComboBoxOpened(Visual parent)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                Visual child = (Visual)VisualTreeHelper.GetChild(parent, i);
                var combobox = child as ComboBox;
                if (combobox != null)
                {
                    if (combobox.IsDropDownOpen)
                    {
                        return true;
                    }

                    continue;
                }

                if (ActivityView.IsThereComboBoxOpened(child))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
