/*
 * Runs a species search window with two keyword boxes and a result grid, keeping keyboard focus
 * and the first-row selection in step with searches. SetContext must run before the window loads,
 * because Loaded starts the first search through the stored view model. After a search the grid
 * regenerates its row containers. The StatusChanged handler then scrolls to the top and, if a
 * keyword was typed, selects and focuses the first cell. _alreadyHandledSelection limits that to
 * once per search. Touch drags and the scroll buttons move the grid's inner ScrollViewer by hand.
 */
namespace Peltezo.Naturdata.Client.Views.Tablet
{
    using Peltezo.Naturdata.Client.Infrastructure;
    using Peltezo.Naturdata.Client.ViewModels;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for SpeciesSearchPerfView.xaml
    /// </summary>
    public partial class SpeciesSearchPerfView : Window, IView<SpeciesSearchViewModel>
    {
        /// <summary>
        /// Set once the first-row handling has run for the current results; the view model's
        /// after-search callback clears it so the next container generation is handled again.
        /// </summary>
        private bool _alreadyHandledSelection;
        private const int SwipeThreshold = 5;
        /// <summary>
        /// Holds the same object as DataContext, kept typed for DoSearch and for Results in the
        /// row-height estimate.
        /// </summary>
        private SpeciesSearchViewModel _context;
        private TouchPoint _startPoint;
        private bool _alreadySwiped;

        public SpeciesSearchPerfView()
        {
            this.InitializeComponent();

            this.Loaded += (sender, e) =>
            {
                Keyboard.Focus(this.txtDkKeyword);
                this._context.DoSearch();
            };

            this.txtDkKeyword.GotFocus += (sender, e) =>
            {
                this.txtDkKeyword.SelectAll();
            };

            this.txtLatinKeyword.GotFocus += (sender, e) =>
            {
                this.txtLatinKeyword.SelectAll();
            };

            // Returns focus to the Danish keyword box whenever the close button loses keyboard
            // focus.
            this.btClose.LostKeyboardFocus += (sender, e) =>
            {
                Keyboard.Focus(this.txtDkKeyword);
            };

            this._resultGrid.TouchDown += this.ResultGridTouchDown;
            this._resultGrid.TouchMove += this.ResultGridTouchMove;
            this._resultGrid.TouchUp += (_, __) => this._startPoint = null;

            this._resultGrid.ItemContainerGenerator.StatusChanged += (sender, e) =>
            {
                if (this._alreadyHandledSelection)
                {
                    return;
                }

                var generator = sender as System.Windows.Controls.ItemContainerGenerator;
                if (generator == null)
                {
                    return;
                }

                // Only the ContainersGenerated status is acted on; other status changes are
                // ignored.
                if (generator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                {
                    return;
                }

                if (this._resultGrid.Items.Count <= 0)
                {
                    return;
                }

                // Expects the grid's first visual child to be a Decorator wrapping the
                // ScrollViewer; with any other layout the scroll to the top is skipped.
                var border = VisualTreeHelper.GetChild(this._resultGrid, 0) as Decorator;
                if (border != null)
                {
                    var scrollViewer = border.Child as ScrollViewer;
                    if (scrollViewer != null)
                    {
                        scrollViewer.ScrollToTop();
                    }
                }

                // With both keyword boxes empty the first row is not selected, but the flag below
                // is still set.
                if (!string.IsNullOrEmpty(this.txtDkKeyword.Text) || !string.IsNullOrEmpty(this.txtLatinKeyword.Text))
                {
                    // select first row
                    var row = (DataGridRow)generator.ContainerFromItem(this._resultGrid.Items[0]);
                    // A row with no container yet returns before the flag is set, so a later
                    // status change tries again.
                    if (row == null)
                    {
                        return;
                    }

                    this._resultGrid.SelectedItem = row;
                    this._resultGrid.SelectedIndex = 0;

                    var presenter = GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(row);
                    if (presenter == null)
                    {
                        return;
                    }

                    // Keyboard focus goes to the first cell of the first row, not just to the row.
                    var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(0);
                    if (cell == null)
                    {
                        return;
                    }

                    Keyboard.Focus(cell);
                    cell.IsSelected = true;
                }

                this._alreadyHandledSelection = true;
            };

            this.DataContextChanged += (sender, e) =>
            {
                var viewModel = e.NewValue as SpeciesSearchViewModel;
                if (viewModel == null)
                {
                    return;
                }

                viewModel.UiActionAfterInserted = this.SetFocus;
                // If the previous results were already handled, the grid gets focus and its first
                // row at once. The flag is then cleared so the StatusChanged handler runs for the
                // new containers.
                viewModel.UiActionAfterSearched = () =>
                {
                    if (this._alreadyHandledSelection)
                    {
                        this._resultGrid.Focus();
                        this._resultGrid.SelectedIndex = 0;
                    }

                    this._alreadyHandledSelection = false;
                };
            };
        }

        public void SetContext(SpeciesSearchViewModel viewModel)
        {
            this.DataContext = viewModel;
            this._context = viewModel;
        }

        private void ResultGridTouchMove(object sender, TouchEventArgs e)
        {
            if (this._alreadySwiped || this._startPoint == null)
            {
                return;
            }

            this._alreadySwiped = true;

            var point = e.GetTouchPoint(this._resultGrid);
            double blockSwipeAtHeight = this._resultGrid.ActualHeight / 3;
            // Measured from touch-down and scaled by 8, with a ±5 unit dead zone below: a 30 px
            // drag gives 3.75 and is ignored.
            double diffY = ((point.Position.Y - this._startPoint.Position.Y) / 8);
            bool isSwipingDown = diffY > 0;
            bool isSwipingUp = diffY < 0;
            bool disableSwipe = (isSwipingDown && diffY <= SpeciesSearchPerfView.SwipeThreshold) || (isSwipingUp && (SpeciesSearchPerfView.SwipeThreshold + diffY) > 0);

            if (disableSwipe)
            {
                // Don't swipe
                this._alreadySwiped = false;
                return;
            }

            // Restrict swipe volume
            if (diffY > blockSwipeAtHeight)
            {
                diffY = blockSwipeAtHeight;
            }

            if ((diffY + blockSwipeAtHeight) < 0)
            {
                diffY = -blockSwipeAtHeight;
            }

            // Without a ScrollViewer in the visual tree nothing scrolls; the guard flag is reset
            // so later moves still run.
            var scrollView = GetVisualChild<ScrollViewer>(this._resultGrid);
            if (scrollView == null)
            {
                this._alreadySwiped = false;
                return;
            }

            // Scroll in opposite direction as drag
            double offset = scrollView.ContentVerticalOffset - diffY;

            // Don't scroll above content 
            scrollView.ScrollToVerticalOffset(Math.Max(offset, 0));

            this._alreadySwiped = false;
            e.Handled = true;
        }

        private void ResultGridTouchDown(object sender, TouchEventArgs e)
        {
            // No open-dropdown check is made here, so any touch-down starts a drag.
            this._startPoint = e.GetTouchPoint(this._resultGrid);
        }

        private void SetFocus()
        {
            if (!string.IsNullOrWhiteSpace(this.txtDkKeyword.Text))
            {
                Keyboard.Focus(this.txtDkKeyword);
                return;
            }

            if (!string.IsNullOrWhiteSpace(this.txtLatinKeyword.Text))
            {
                Keyboard.Focus(this.txtLatinKeyword);
                return;
            }

            Keyboard.Focus(this.txtDkKeyword);
        }

        /// <summary>
        /// Searches depth-first in pre-order, descending into each child before trying its later
        /// siblings, and returns the first descendant of type T, or null when none is found.
        /// </summary>
        private static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = null;
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T ?? GetVisualChild<T>(v);

                if (child != null)
                {
                    break;
                }
            }

            return child;
        }

        private void ScrollUp(object sender, RoutedEventArgs e)
        {
            var scrollView = GetVisualChild<ScrollViewer>(this._resultGrid);
            if (scrollView == null)
            {
                return;
            }

            // Clamped at zero so scrolling up stops at the top.
            double offset = scrollView.ContentVerticalOffset - this.CalculateOffset();

            scrollView.ScrollToVerticalOffset(Math.Max(offset, 0));
        }

        private void ScrollDown(object sender, RoutedEventArgs e)
        {
            var scrollView = GetVisualChild<ScrollViewer>(this._resultGrid);
            if (scrollView == null)
            {
                return;
            }

            double offset = scrollView.ContentVerticalOffset + this.CalculateOffset();

            scrollView.ScrollToVerticalOffset(Math.Max(offset, 0));
        }

        /// <summary>
        /// Estimates four rows' worth of pixels by sharing the grid height evenly among all
        /// results: 400 px and 20 results give 20 px per row, so 80.
        /// </summary>
        private double CalculateOffset()
        {
            double height = this._resultGrid.ActualHeight;
            int numberOfRows = this._context.Results.Count;
            return (height / numberOfRows) * 4;
        }
    }
}
