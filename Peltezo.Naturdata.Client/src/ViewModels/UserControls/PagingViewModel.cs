/*
 * Keeps the paging state for a list: total and loaded record counts, a zero-based current page and
 * a page size. From these it derives the page count, range labels and button states. Each setter
 * that changes a value calls RefreshUI, which raises notifications for all derived properties,
 * since they have no setters of their own. Navigation commands and GotoPage clamp the requested
 * page, set CurrentPage and then raise PageChanged with the page and page size so the owner can
 * load that page. SetInfo updates the counts after a load without raising PageChanged.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels.UserControls
{
    public class PagingViewModel : NotificationObject
    {
        private int _totalRecords;

        private int _loadedRecords;

        private int _currentPage;

        private int _pageSize;

        private ICommand _gotoFirstPageCommand;
        private ICommand _gotoLastPageCommand;
        private ICommand _gotoPrevPageCommand;
        private ICommand _gotoNextPageCommand;

        /// <summary>
        /// Called only by the navigation methods, so setting CurrentPage directly or through
        /// SetInfo raises no PageChanged.
        /// </summary>
        private void OnPageChanged()
        {
            if (PageChanged == null)
            {
                return;
            }

            PageChanged(this, new PageChangeEventArgs()
            {
                CurrentPage = CurrentPage,
                PageSize = PageSize
            });
        }        

        #region Attrs
        public int TotalRecords
        {
            get
            {
                return _totalRecords;
            }
            set
            {
                if (value == _totalRecords)
                {
                    return;
                }
                _totalRecords = value;

                RefreshUI();
            }
        }

        public int LoadedRecords
        {
            get
            {
                return _loadedRecords;
            }
            set
            {
                if (value == _loadedRecords)
                {
                    return;
                }
                _loadedRecords = value;

                RefreshUI();
            }
        }

        /// <summary>
        /// Rounds up TotalRecords / PageSize and returns 0 when PageSize is 0. Example: 45 records
        /// at 20 per page give 2 with a remainder of 5, so 3 pages.
        /// </summary>
        public int TotalPages
        {
            get
            {
                if (PageSize == 0)
                {
                    return 0;
                }
                var remainder = TotalRecords/PageSize;
                if (TotalRecords%PageSize != 0)
                {
                    remainder++;
                }
                return remainder;
            }
        }

        /// <summary>
        /// Zero-based index of the last page; -1 when there are no pages.
        /// </summary>
        public int LastPage
        {
            get
            {
                return TotalPages - 1;
            }
        }

        public int CurrentPage
        {
            get
            {
                return _currentPage;
            }
            set
            {
                if (value == _currentPage)
                {
                    return;
                }

                _currentPage = value;

                RefreshUI();
            }
        }

        public int PageSize
        {
            get
            {
                return _pageSize;
            }
            set
            {
                if (value == _pageSize)
                {
                    return;
                }

                _pageSize = value;

                RefreshUI();
            }
        }

        /// <summary>
        /// Builds the one-based record range of the current page. With 45 records at 20 per page,
        /// page 1 gives 21 to 40. On the last page the end is capped at TotalRecords and the start
        /// is counted back by LoadedRecords: page 2 with 5 loaded gives 41 to 45.
        /// </summary>
        public string DataRangeShow
        {
            get
            {
                if (TotalRecords == 0)
                {
                    return string.Empty;
                }

                var rangeFrom = (CurrentPage*PageSize) + 1;
                var rangeTo = rangeFrom + PageSize - 1;

                if (rangeTo >= TotalRecords)
                {
                    rangeTo = TotalRecords;
                    rangeFrom = TotalRecords - LoadedRecords + 1;
                }

                // A single-record range shows only the start number. Example: 1 record at 20 per
                // page gives rangeTo 20, capped to 1, and rangeFrom 1 - 1 + 1 = 1.
                if (rangeTo <= rangeFrom)
                {
                    return string.Format("{0} af {1}", rangeFrom, TotalRecords);
                }
                return string.Format("Post {0} til {1} af {2}", rangeFrom, rangeTo, TotalRecords);
            }
        }

        public string PageRangeShow
        {
            get
            {
                if (TotalPages == 0)
                {
                    return string.Empty;
                }
                // One-based page number, capped at TotalPages when CurrentPage lies past the end.
                var page = CurrentPage + 1 > TotalPages ? TotalPages : CurrentPage + 1;
                return string.Format("Side {0} af {1}", page, TotalPages);
            }
        }

        public bool IsVisible
        {
            get
            {
                // Hidden when every record is loaded, unless AlwaysShow is set.
                return AlwaysShow || TotalRecords > LoadedRecords;
            }
        }

        public bool AlwaysShow { get; set; }

        public bool PrevEnabled
        {
            get
            {
                return CurrentPage > 0 && TotalPages > 0;
            }
        }

        public bool SliderEnabled
        {
            get
            {
                return TotalPages > 1;
            }
        }

        public bool NextEnabled
        {
            get
            {
                return CurrentPage < TotalPages - 1 && TotalPages > 0;
            }
        }
        #endregion

        /// <summary>
        /// Notifies every derived property, because a change to any one input can change all of
        /// them.
        /// </summary>
        public void RefreshUI()
        {
            RaisePropertyChanged(() => IsVisible);
            RaisePropertyChanged(() => SliderEnabled);
            RaisePropertyChanged(() => TotalPages);
            RaisePropertyChanged(() => DataRangeShow);
            RaisePropertyChanged(() => PageRangeShow);
            RaisePropertyChanged(() => CurrentPage);
            RaisePropertyChanged(() => NextEnabled);
            RaisePropertyChanged(() => PrevEnabled);
            RaisePropertyChanged(() => LastPage);
        }

        #region Commands
        public ICommand GotoFirstPageCommand
        {
            get
            {
                return _gotoFirstPageCommand ?? (_gotoFirstPageCommand = new DelegateCommand(GotoFirstPage));
            }
        }

        private void GotoFirstPage()
        {
            // Always go to first page, no matter current page.
            CurrentPage = 0;
            // Raised even when already on page 0, because the CurrentPage setter only skips its
            // own refresh.
            OnPageChanged();
        }

        public ICommand GotoLastPageCommand
        {
            get
            {
                return _gotoLastPageCommand ?? (_gotoLastPageCommand = new DelegateCommand(GotoLastPage));
            }
        }

        private void GotoLastPage()
        {
            // Always go to last page, no matter current page.
            CurrentPage = Math.Max(TotalPages - 1, 0);
            OnPageChanged();
        }

        public ICommand GotoPrevPageCommand
        {
            get
            {
                return _gotoPrevPageCommand ?? (_gotoPrevPageCommand = new DelegateCommand(GotoPrevPage));
            }
        }

        /// <summary>
        /// Stays at page 0 when already there, yet still raises PageChanged.
        /// </summary>
        private void GotoPrevPage()
        {
            var prevPage = CurrentPage - 1;
            if (prevPage < 0)
            {
                prevPage = 0;
            }
            CurrentPage = prevPage;
            OnPageChanged();
        }

        public ICommand GotoNextPageCommand
        {
            get
            {
                return _gotoNextPageCommand ?? (_gotoNextPageCommand = new DelegateCommand(GotoNextPage));
            }
        }

        /// <summary>
        /// Capped at the last page: with 3 pages, moving next from page 2 stays on page 2.
        /// </summary>
        private void GotoNextPage()
        {
            var nextPage = CurrentPage + 1;
            if (nextPage >= TotalPages)
            {
                nextPage = TotalPages - 1;
            }

            CurrentPage = nextPage;
            OnPageChanged();
        }
        #endregion

        #region Events
        public event OnPageChanged PageChanged;
        #endregion

        /// <summary>
        /// When reset is set, CurrentPage goes to 0 first. Then LoadedRecords and TotalRecords are
        /// set, and each value that changes refreshes the UI. No PageChanged is raised.
        /// </summary>
        public void SetInfo(int total, int loaded, bool reset = false)
        {
            if (reset)
            {
                CurrentPage = 0;
            }
            LoadedRecords = loaded;
            TotalRecords = total;            
        }

        /// <summary>
        /// Zeroes both counts and the page; PageSize is kept.
        /// </summary>
        public void Reset()
        {
            SetInfo(0, 0, true);
        }

        /// <summary>
        /// Clamps the page to the range 0 to TotalPages - 1, then raises PageChanged: GotoPage(7)
        /// with 3 pages goes to page 2.
        /// </summary>
        public void GotoPage(int page)
        {
            if (page < 0)
            {
                page = 0;
            }
            if (page >= TotalPages)
            {
                page = TotalPages - 1;
            }

            CurrentPage = page;
            OnPageChanged();
        }
    }

    /// <summary>
    /// Carries the zero-based page and the page size to PageChanged handlers.
    /// </summary>
    public class PageChangeEventArgs : EventArgs
    {
        public int CurrentPage { get; set; }

        public int PageSize { get; set; }
    }
}
