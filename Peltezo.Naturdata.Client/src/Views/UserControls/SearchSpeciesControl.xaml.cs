/*
 * Code-behind for a species search popup. It handles focus between the two keyword boxes and
 * selects the first result once after each search. It also lets the results grid be scrolled by a
 * touch swipe or by the scroll buttons. The view model is wired in through two callbacks.
 * UiActionAfterInserted runs SetFocus, and UiActionAfterSearched clears _alreadyHandledSelection
 * so that the next container generation selects the first row again. _context is captured only on
 * Loaded and is used by CalculateOffset, so the scroll buttons rely on the control having loaded.
 * The InstanceId required by IPopupDialog is read from the DataContext view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.ViewModels;
using System.Linq;

namespace Peltezo.Naturdata.Client.Views.UserControls
{
    /// <summary>
    /// Interaction logic for SearchSpeciesControl.xaml
    /// </summary>
    public partial class SearchSpeciesControl : UserControl, IPopupDialog  
    {
        /// <summary>
        /// Gate for the generator handler. It is set after the first row is focused and is cleared
        /// by the view model's after-search callback, giving one auto-selection per result set.
        /// </summary>
        private bool _alreadyHandledSelection;
        /// <summary>
        /// Compared against the scaled swipe (raw drag distance divided by 8). Scaled values in
        /// (-5, 5] are ignored, so a drag shorter than about 40 units does not scroll.
        /// </summary>
        private const int SwipeThreshold = 5;
        private SearchSpeciesControlViewModel _context;

        /// <summary>
        /// Set on touch down and cleared on touch up; TouchMove does nothing while it is null.
        /// </summary>
        private TouchPoint _startPoint;
        /// <summary>
        /// Re-entrancy guard, raised while TouchMove runs and lowered again on every exit path
        /// after that.
        /// </summary>
        private bool _alreadySwiped;

        public SearchSpeciesControl()
        {
            InitializeComponent();

            // set default focus output to a textbox when opened.
            Loaded += (sender, e) =>
                {
                    Keyboard.Focus(txtDkKeyword);
                    // The only place _context is assigned. CalculateOffset dereferences it.
                    _context = DataContext as SearchSpeciesControlViewModel;
                };

            // trigger select all text in all textboxes.
            txtDkKeyword.GotFocus += (sender, e) => txtDkKeyword.SelectAll();
            txtLatinKeyword.GotFocus += (sender, e) => txtLatinKeyword.SelectAll();

            // implement swipe in the results grid for touch screen.
            _resultGrid.TouchDown += _resultGrid_TouchDown;
            _resultGrid.TouchMove += _resultGrid_TouchMove;
            _resultGrid.TouchUp += (_, __) =>
            {
                _startPoint = null;
            };

            // When getting focus move selection to the first item.
            _resultGrid.GotFocus += (sender, e) => _resultGrid.SelectedIndex = 0;

            // attach event to set correct selection after binding generates anything in the grid.
            _resultGrid.ItemContainerGenerator.StatusChanged += (sender, e) =>
                {
                    // Container generation fires repeatedly. Without this gate, every later
                    // regeneration would steal focus back to the first cell.
                    if (_alreadyHandledSelection)
                    {
                        return;
                    }

                    var itemContainerGenerator
                        = sender as ItemContainerGenerator;

                    if (itemContainerGenerator == null)
                    {
                        return;
                    }


                    // check if the container generation is done.
                    if (itemContainerGenerator.Status
                        != GeneratorStatus.ContainersGenerated)
                    {
                        return;
                    }

                    //exit if the root item is empty.
                    if (_resultGrid.Items.Count <= 0)
                    {
                        return;
                    }

                    // scroll the grid back to the top.
                    var border = VisualTreeHelper.GetChild(_resultGrid, 0) as Decorator;
                    if (border != null)
                    {
                        var scroll = border.Child as ScrollViewer;
                        if (scroll != null)
                        {
                            scroll.ScrollToTop();
                        }
                    }

                    // get the first row object.
                    var row = itemContainerGenerator.ContainerFromItem(
                        _resultGrid.Items[0])
                            as DataGridRow;

                    if (row == null)
                    {
                        return;
                    }

                    _resultGrid.SelectedItem = row;
                    _resultGrid.SelectedIndex = 0;


                    // The row's cells presenter is searched so that keyboard focus can move into
                    // the first cell itself rather than only the row.
                    var presenter = GetVisualChild<DataGridCellsPresenter>(row);
                    if (presenter == null)
                    {
                        return;
                    }

                    var cell = presenter.ItemContainerGenerator.ContainerFromIndex(0)
                               as DataGridCell;
                    if (cell == null)
                    {
                        return;
                    }

                    Keyboard.Focus(cell);
                    cell.IsSelected = true;

                    // avoid repeated generation events if the focus back to
                    // this control later.
                    _alreadyHandledSelection = true;
                };

            // Returns focus to txtDkKeyword whenever the close button loses keyboard focus.
            btClose.LostKeyboardFocus += (sender, e) => Keyboard.Focus(txtDkKeyword);

            // The callbacks are attached on each DataContext change. Non-matching contexts are
            // ignored, and callbacks on a previous view model are not removed here.
            DataContextChanged += (sender, e) =>
                {
                    var vm = e.NewValue as SearchSpeciesControlViewModel;
                    if (vm == null)
                    {
                        return;
                    }
                    vm.UiActionAfterInserted = SetFocus;
                    vm.UiActionAfterSearched = () => _alreadyHandledSelection = false;
                };
        }

        private void _resultGrid_TouchMove(object sender, System.Windows.Input.TouchEventArgs e)
        {
            if (_alreadySwiped || _startPoint == null)
            {
                return;
            }
            _alreadySwiped = true;

            var tmpEndPoint = e.GetTouchPoint(_resultGrid);

            // Clamp limit for one move is a third of the grid height, e.g. a grid 300 high gives
            // 100.
            var threshold = _resultGrid.ActualHeight / 3;

            // Measured from the touch-down point, not the previous move, so each move scrolls by
            // the whole drag so far. Example: from Y=100 to Y=260 gives 160/8 = 20, which passes
            // the threshold and is under the clamp. The offset then drops by 20.
            var swipeY = (tmpEndPoint.Position.Y - _startPoint.Position.Y) / 8;
            if (swipeY > 0 && swipeY <= SwipeThreshold
                || swipeY < 0 && (SwipeThreshold + swipeY) > 0
                )
            {
                _alreadySwiped = false;
                return;
            }


            if (swipeY > threshold)
            {
                swipeY = threshold;
            }

            if (swipeY + threshold < 0)
            {
                swipeY = 0 - threshold;
            }


            var scroll = GetVisualChild<ScrollViewer>(_resultGrid);
            if (scroll == null)
            {
                _alreadySwiped = false;
                return;
            }

            // Subtracting means dragging down lowers the offset and brings earlier rows into view.
            // Math.Max stops it going below zero.
            var newY = scroll.ContentVerticalOffset - swipeY;
            scroll.ScrollToVerticalOffset(Math.Max(newY, 0));
            _alreadySwiped = false;
            // Marked handled only when a scroll was actually applied.
            e.Handled = true;
        }

        private void _resultGrid_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            _startPoint = e.GetTouchPoint(_resultGrid);
        }
        /// <summary>
        /// Focuses whichever keyword box has text, checking txtDkKeyword first. When both are
        /// blank, txtDkKeyword is focused.
        /// </summary>
        private void SetFocus()
        {
            if (!string.IsNullOrWhiteSpace(txtDkKeyword.Text))
            {
                Keyboard.Focus(txtDkKeyword);
            }
            else if (!string.IsNullOrWhiteSpace(txtLatinKeyword.Text))
            {
                Keyboard.Focus(txtLatinKeyword);
            }
            else
            {
                Keyboard.Focus(txtDkKeyword);
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first T found in child order,
        /// descending into each child before its next sibling. The parent itself is not tested, and
        /// null is returned if nothing matches.
        /// </summary>
        private static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);

            var numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < numVisuals; i++)
            {
                var v = (Visual)VisualTreeHelper.GetChild(parent, i);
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
            var scroll = GetVisualChild<ScrollViewer>(_resultGrid);
            if (scroll == null)
            {
                return;
            }

            var offset = CalculateOffset();
            var newY = scroll.ContentVerticalOffset - offset;
            
            scroll.ScrollToVerticalOffset(Math.Max(newY, 0));
        }

        private void ScrollDown(object sender, RoutedEventArgs e)
        {
            var scroll = GetVisualChild<ScrollViewer>(_resultGrid);
            if (scroll == null)
            {
                return;
            }

            var offset = CalculateOffset();
            var newY = scroll.ContentVerticalOffset + offset;

            // Math.Max only bounds the offset below; the upper end is left to the ScrollViewer.
            scroll.ScrollToVerticalOffset(Math.Max(newY, 0));
        }

        /// <summary>
        /// Share of grid height per result, times four. Example: height 400 with 20 results gives
        /// 400/20*4 = 80. It uses the total result count, not the visible rows.
        /// </summary>
        private double CalculateOffset()
        {
            var height = _resultGrid.ActualHeight;
            var rows = _context.Results.Count;
            return height / rows * 4;
        }

        #region IPopupDialog

        /// <summary>
        /// The as-cast yields null for any other DataContext type, and the property access then
        /// throws.
        /// </summary>
        public System.Guid InstanceId
        {
            get { return (DataContext as SearchSpeciesControlViewModel).InstanceId; }
        }

        #endregion
    }
}
