/*
 * Search window for species that shows results in a DataGrid and adds touch swiping, scroll
 * buttons and keyboard focus handling around it. SetContext must run before the window loads,
 * because the Loaded handler starts the first search through the stored view model. After each
 * search, the view model's callback clears _alreadyHandledSelection. The next container-generation
 * pass then scrolls the grid to the top and, if a keyword is present, selects and focuses the
 * first row. Touch-down stores a start point, each move scrolls by the scaled distance from it,
 * and touch-up clears it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Client.Helpers;
using System.Windows.Input;
using System.Windows.Media;
using Peltezo.Naturdata.Client.ViewModels;

namespace Peltezo.Naturdata.Client.Views
{
    public partial class SpeciesSearchView : Window, IView<SpeciesSearchViewModel> 
    {
        /// <summary>
        /// False until a generation pass finishes its scroll-and-select work; the search callback
        /// resets it so the next pass runs again.
        /// </summary>
        bool _alreadyHandledSelection;

        /// <summary>
        /// Ảnh hưởng đến việc swipe.
        /// Số càng lớn, tốc độ scrolling càng chậm.
        /// Nếu gọi ScrollViewer.ScrollToVerticalOffset()
        /// diện tích di chuyển phải là 5
        /// </summary>
        const int SwipeThreshold = 5;
        /// <summary>
        /// Stored by SetContext; read by the Loaded handler and CalculateOffset, so both fail if no
        /// context was set.
        /// </summary>
        SpeciesSearchViewModel _context;
        /// <summary>
        /// Set on touch-down and cleared on touch-up; moves are measured from this point, not from
        /// the previous move.
        /// </summary>
        TouchPoint _startPoint;
        /// <summary>
        /// Raised while one move event is processed and lowered again on every exit after that.
        /// </summary>
        bool _alreadySwiped;

        #region Contructor
        public SpeciesSearchView() 
        {
            InitializeComponent();
            // Tablet-sized screens get a maximized window.
            if (ScreenResolutionHelper.IsTablet10())
            {
                WindowState = WindowState.Maximized;
            }

            Loaded += (sender, e) =>
            {
                Keyboard.Focus(txtDkKeyword);
                _context.DoSearch();
            };

            //select the text when the control gets focus
            txtDkKeyword.GotFocus += (sender, e) => txtDkKeyword.SelectAll();
            txtLatinKeyword.GotFocus += (sender, e) => txtLatinKeyword.SelectAll();
            // When the close button loses keyboard focus, focus returns to the first keyword box,
            // so tabbing past the button cycles back.
            btClose.LostKeyboardFocus += (_, __) => Keyboard.Focus(txtDkKeyword);

            //datagrid touch scrolling enable
            _resultGrid.TouchDown += ResultGridTouchDown;
            _resultGrid.TouchMove += ResultGridTouchMove;
            _resultGrid.TouchUp += (_, __) => _startPoint = null;

            // Runs on each generator status change but only acts once per search, when containers
            // exist and the grid has items.
            _resultGrid.ItemContainerGenerator.StatusChanged += (sender, e) =>
            {
                if (_alreadyHandledSelection)
                {
                    return;
                }

                var igc = sender as ItemContainerGenerator;
                if (igc == null)
                {
                    return;
                }

                if (igc.Status != GeneratorStatus.ContainersGenerated)
                {
                    return;
                }

                if (_resultGrid.Items.Count <= 0)
                {
                    return;
                }

                //scroll to top
                var decorator = VisualTreeHelper.GetChild(_resultGrid, 0) as Decorator;
                // Expects the grid's first visual child to be a Decorator holding the
                // ScrollViewer; with another template the scroll to top is skipped.
                if (decorator != null)
                {
                    var scroll = decorator.Child as ScrollViewer;
                    if (scroll != null)
                    {
                        scroll.ScrollToTop();
                    }
                }
                
                //if keyword is not empty, then select first row and focus it
                if (!string.IsNullOrEmpty(txtDkKeyword.Text) || !string.IsNullOrEmpty(txtLatinKeyword.Text))
                {
                    // The returns below leave _alreadyHandledSelection false, so a later
                    // generation pass tries again if the row or cell container is not yet created.
                    var row = (DataGridRow)igc.ContainerFromItem(_resultGrid.Items[0]);
                    if (row == null)
                    {
                        return;
                    }
                    
                    _resultGrid.SelectedItem = row;
                    // Whatever the previous line assigns, selection ends on index 0.
                    _resultGrid.SelectedIndex = 0;

                    var cp = GetVisualChild<DataGridCellsPresenter>(row);
                    if (cp == null)
                    {
                        return;
                    }

                    var cellToSelect = (DataGridCell)cp.ItemContainerGenerator.ContainerFromIndex(0);
                    if (cellToSelect == null)
                    {
                        return;
                    }

                    Keyboard.Focus(cellToSelect);
                    cellToSelect.IsSelected = true;
                }

                _alreadyHandledSelection = true;
            };

            DataContextChanged += (sender, e) =>
            {
                var vm = e.NewValue as SpeciesSearchViewModel;
                if (vm == null)
                {
                    return;
                }

                vm.UiActionAfterInserted = SetFocus;
                // If the previous pass already selected, the grid is focused and row 0 reselected
                // at once, then the flag is cleared for the next generation pass.
                vm.UiActionAfterSearched = () =>
                {
                    if (_alreadyHandledSelection)
                    {
                        _resultGrid.Focus();
                        _resultGrid.SelectedIndex = 0;
                    }
                    _alreadyHandledSelection = false;
                };
            };
        }
        #endregion

        #region IView<SpeicesSearchViewModel> Members
        /// <summary>
        /// Setting DataContext fires DataContextChanged, which hooks the view-model callbacks.
        /// </summary>
        public void SetContext(SpeciesSearchViewModel viewModel) 
        {
            DataContext = viewModel;
            _context = viewModel;
        }
        #endregion

        #region Helpers
        void ResultGridTouchMove(object sender, TouchEventArgs e)
        {
            if (_alreadySwiped)
            {
                return;
            }

            if (_startPoint == null)
            {
                return;
            }

            _alreadySwiped = true;

            var current = e.GetTouchPoint(_resultGrid);
            #region newcode
            double offset = _resultGrid.ActualHeight / 3;
            // The finger's vertical travel divided by 8; 60 px down gives 7.5.
            double yMove = (current.Position.Y - _startPoint.Position.Y) / 8;
            
            //Ignore small movements in either direction
            if (yMove > 0 && yMove <= SwipeThreshold ||
                yMove < 0 && (SwipeThreshold + (yMove)) > 0)
            {
                _alreadySwiped = false;
                return;
            }

            //Limit the depth for scrolling up or scrolling down
            if (yMove > offset)
            {
                yMove = offset;
            }
            else if(yMove + offset < 0)
            {
                yMove = 0 - offset;
            }

            var scroll = GetVisualChild<ScrollViewer>(_resultGrid);
            if (scroll == null)
            {
                _alreadySwiped = false;
                return;
            }
            // A downward drag gives a positive step and lowers the offset, showing earlier rows;
            // Math.Max keeps it from going below 0.
            var newOffset = scroll.ContentVerticalOffset - yMove;
            scroll.ScrollToVerticalOffset(Math.Max(newOffset, 0));

            _alreadySwiped = false;
            e.Handled = true;
            #endregion
        }

        void ResultGridTouchDown(object sender, TouchEventArgs e)
        {
            _startPoint = e.GetTouchPoint(_resultGrid);
        }

        /// <summary>
        /// Focuses the Dk box if it has text, else the Latin box if that has text, else the Dk box.
        /// </summary>
        void SetFocus()
        {
            if(!string.IsNullOrWhiteSpace(txtDkKeyword.Text))
            {
                Keyboard.Focus(txtDkKeyword);
                return;
            }

            if(!string.IsNullOrWhiteSpace(txtLatinKeyword.Text))
            {
                Keyboard.Focus(txtLatinKeyword);
                return;
            }

            Keyboard.Focus(txtDkKeyword);
        }

        /// <summary>
        /// Depth-first search that checks each child before searching inside it and returns the
        /// first match of T, or null.
        /// </summary>
        static T GetVisualChild<T>(Visual parent) where T : System.Windows.Media.Visual
        {
            var visualChildrenCount = VisualTreeHelper.GetChildrenCount(parent);
            T child = null;
            for (int i = 0; i < visualChildrenCount; ++i) 
            {
                var v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child != null)
                {
                    break;
                }

                child = GetVisualChild<T>(v);
                if (child != null)
                {
                    break;
                }
            }

            return child;
        }

        #endregion

        #region UI
        void ScrollUp(object sender, RoutedEventArgs e)
        {
            var scroll = GetVisualChild<ScrollViewer>(_resultGrid);
            if (scroll == null)
            {
                return;
            }

            // Moves up by CalculateOffset, never past the top.
            var offset = scroll.ContentVerticalOffset - CalculateOffset();
            scroll.ScrollToVerticalOffset(Math.Max(offset, 0));
        }

        void ScrollDown(object sender, RoutedEventArgs e)
        {
            var scroll = GetVisualChild<ScrollViewer>(_resultGrid);
            if (scroll == null)
            {
                return;
            }

            var offset = scroll.ContentVerticalOffset + CalculateOffset();
            scroll.ScrollToVerticalOffset(Math.Max(offset, 0));
        }
        
        /// <summary>
        /// Mỗi hàng tương ứng một loài sinh
        /// Để trượt nhanh hơn, ta tính bằng số lượng loài trên trang
        /// </summary>
        double CalculateOffset()
        {
            var actualHeight = _resultGrid.ActualHeight;
            var resultCount = _context.Results.Count;

            // Average row height times four: a 400 px grid with 20 results gives 20 × 4 = 80.
            return (actualHeight / resultCount) * 4;
        }
        #endregion
    }
}
