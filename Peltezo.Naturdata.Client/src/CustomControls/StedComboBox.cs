/*
 * Gives the user a place-name text box that searches place records as they type and offers the
 * matches in a popup list. Each edit goes to TextBoxTextChanged, which shows a placeholder, opens
 * the popup and runs DoSearch on a worker task with the current filters. DoSearch merges two
 * search sources, drops duplicates by name and shape, and hands the list back to the UI thread. A
 * pick by click, Enter or Escape goes through HandleItemSelected, and three shared flags stop text
 * set by the code from starting a search and keep the popup open while focus moves to the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.ReadModelFacades;
using Peltezo.Naturdata.MetadataRepository;
using Microsoft.IdentityModel.Protocols.WSIdentity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.ComponentModel;

namespace Peltezo.Naturdata.Client.CustomControls
{
    public class StedComboBox : UserControl
    {
        private Popup _popup;
        private ListBox _listBox;
        private TextBox _textBox;

        // When the popup is open, and the search result is populated, press down key will select the first item on the 
        // list box, which will lost the focus of the text box:
        // In this case, we need to keep popup open, and transfer the focus from text box to listbox.
        // Later, when user lost the focus of the listbox, because mouse click or keyboard down is pressed, we need
        // to close the popup
        private bool _listboxHasResultPopulated;

        // When we change the text box programatically, we don't want the text changed event to trigger.
        private bool _suspendTextChanged;

        // Use selcted the result with the keyboard down key, since both keyboard down key and mouse click could cause the
        // text box to loss the focus, and both of them could select item on the listbox, we need a flag to tell one from another
        private bool _selectionUsingKeydown;

        /// <summary>
        /// Passed as the count argument to both searches in DoSearch.
        /// </summary>
        private const int MaxItemDisplayed = 50;

        /// <summary>
        /// Every change runs SelectedStedChangedCallback, which copies the new value into the list
        /// selection and the text box.
        /// </summary>
        public static readonly DependencyProperty SelectedStedProperty =
            DependencyProperty.Register("SelectedSted", typeof (StedStructure), typeof (StedComboBox),
                new PropertyMetadata(null, SelectedStedChangedCallback));


        /// <summary>
        /// Copied into the inner text box by TextChangedCallback and by the text box's Loaded
        /// handler; typing in the box does not write back to this property in the code shown.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof (string), typeof (StedComboBox),
                new PropertyMetadata(null, TextChangedCallback));

        /// <summary>
        /// Read on the UI thread each time the text changes and passed to the search, so a new
        /// value only affects searches started after it.
        /// </summary>
        public static readonly DependencyProperty FilteredGeomTypesProperty = 
            DependencyProperty.Register("FilteredGeomTypes", typeof(List<int>), typeof(StedComboBox),
                new PropertyMetadata(null));

        public static readonly DependencyProperty FilteredProgramIdProperty = 
            DependencyProperty.Register("FilteredProgramId", typeof(int?), typeof(StedComboBox),
                new PropertyMetadata(null));

        /// <summary>
        /// Copied to the inner text box in OnApplyTemplate.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof (bool), typeof (StedComboBox),
                new PropertyMetadata(false));

        private readonly StedMetadataManager _stedMetadataManager;
        private readonly ILocationReadModelFacade _locationReadModelFacade;

        public StedStructure SelectedSted
        {
            get { return (StedStructure)GetValue(SelectedStedProperty); }
            set { SetValue(SelectedStedProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public List<int> FilteredGeomTypes
        {
            get { return (List<int>)GetValue(FilteredGeomTypesProperty); }
            set { SetValue(FilteredGeomTypesProperty, value); }
        }

        public int? FilteredProgramId
        {
            get { return (int?)GetValue(FilteredProgramIdProperty); }
            set { SetValue(FilteredProgramIdProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public StedComboBox()
        {
            // In the designer both services stay null, and OnApplyTemplate returns early there, so
            // no handler that searches is attached.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                _stedMetadataManager = IoC.Container.Current.Resolve<StedMetadataManager>();
                _locationReadModelFacade = IoC.Container.Current.Resolve<ILocationReadModelFacade>();
            }
        }

        private static void TextChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (StedComboBox)d;
            // Before the template is applied there is no text box yet; the Loaded handler copies
            // Text into it later.
            if (control._textBox == null)
                return;

            // The flag makes TextBoxTextChanged return early, so setting the text from the
            // property does not start a search.
            control._suspendTextChanged = true;
            control._textBox.Text = e.NewValue == null ? "" : e.NewValue.ToString();
            control._suspendTextChanged = false;
        }

        private static void SelectedStedChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (StedComboBox)d;
            if (control._textBox == null || control._listBox == null)
                return;

            var sted = (StedStructure)e.NewValue;
            // HandleItemSelected sets SelectedSted from the list's own selection, so this returns
            // early and leaves the text to that method.
            if (control._listBox.SelectedItem == sted)
                return;

            control._suspendTextChanged = true;
            control._listBox.SelectedItem = sted;
            control._textBox.Text = sted == null ? string.Empty : sted.Name;
            control._suspendTextChanged = false;
        }

        public override void OnApplyTemplate()
        {
            // Fires multiple times.
            base.OnApplyTemplate();

            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // OnApplyTemplate can run more than once, so the old text box is detached first;
            // otherwise one edit could start two searches.
            if (_textBox != null)
            {
                _textBox.TextChanged -= TextBoxTextChanged;
                _textBox.KeyUp -= TextBoxKeyUp;
                _textBox.Loaded -= TextBoxLoaded;
                _textBox.LostFocus -= TextBoxLostFocus;
            }
            if (_listBox != null)
            {
                _listBox.KeyUp -= ListBoxKeyUp;
                _listBox.MouseUp -= ListBoxMouseUp;
            }

            // A template without any of the three named parts fails at once rather than failing
            // later in a handler.
            _popup = GetTemplateChild("PART_Popup") as Popup;
            if (_popup == null)
                throw new InvalidInputException("Cannot find the PART_Popup in xaml file");

            _listBox = GetTemplateChild("PART_ListBox") as ListBox;
            if (_listBox == null)
                throw new InvalidInputException("Cannot find the PART_ListBox in xaml file");

            _textBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (_textBox == null)
                throw new InvalidInputException("Cannot find the PART_TextBox in xaml file");

            _textBox.MaxLength = 100;
            _textBox.IsReadOnly = IsReadOnly;
            _textBox.TextChanged += TextBoxTextChanged;

            _textBox.KeyUp += TextBoxKeyUp;
            _textBox.Loaded += TextBoxLoaded;
            _textBox.LostFocus += TextBoxLostFocus;

            // Keeps the drop-down as wide as the text box above it.
            _listBox.Width = _textBox.Width;
            _listBox.DisplayMemberPath = "Name";
            _listBox.SelectedValuePath = "ObjectId";
            _listBox.KeyUp += ListBoxKeyUp;
            // Picking with the mouse commits on button release; marking it handled stops the event
            // from going further up.
            _listBox.MouseUp += ListBoxMouseUp;
        }

        private void TextBoxLoaded(object sender, RoutedEventArgs e)
        {
            _suspendTextChanged = true;
            _textBox.Text = Text;
            _suspendTextChanged = false;
        }

        private void TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // Down already moved focus to the list on purpose, so the popup stays open and the
            // flag is cleared for the next loss of focus.
            if (_selectionUsingKeydown)
            {
                _selectionUsingKeydown = false;
                return;
            }

            // The mouse is over real results, so the popup stays open long enough for the
            // list's MouseUp handler to take the click.
            if (IsSearchResultPopulatedAndUserClickedOnTheResult())
                return;

            // For example, after picking "Bergen" and then typing "Bergen sentrum",
            // SelectedSted becomes a new structure whose only set field is Name "Bergen
            // sentrum".
            if (DoesUserChangeCriteria())
            {
                // When user have won a search result, clicked on the result list, then sometimes, user is want to change
                // one of its search criterial, how ever, since now the textBox is loseing focus, the SelctedSted is not null
                // so that we can make use of this result. because of that reasion, the SelectedSted need to be cleaned up and 
                // reset.
                var currentSted = new StedStructure
                {
                    Name = _textBox.Text
                };
                SelectedSted = currentSted;
            }
            // Even if we are not replace SelectedSted, we need to make sure the popup is closed...
            _popup.IsOpen = false;
        }

        private void ListBoxMouseUp(object sender, MouseButtonEventArgs e)
        {
            HandleItemSelected();
            e.Handled = true;
        }

        private bool IsSearchResultPopulatedAndUserClickedOnTheResult()
        {
            // The flag is false while the placeholder item is shown, so hovering over it does not
            // count as a click on a result.
            return _listboxHasResultPopulated && _listBox.IsMouseOver;
        }

        private bool DoesUserChangeCriteria()
        {
            // When user have won a search result, clicked on the result list, then sometimes, user is want to change
            // one of its search criterial, how ever, since now the textBox is loseing focus, the SelctedSted is not null
            // so that we can make use of this result. because of that reasion, the SelectedSted need to be cleaned up and 
            // reset.
            if (SelectedSted == null)
                return true;

            // String != compares ordinally and is case-sensitive, so "bergen" and "Bergen" count
            // as a changed criterion.
            return SelectedSted.Name != _textBox.Text;
        }

        private void ListBoxKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                HandleItemSelected();
                e.Handled = true;
            }
        }

        private void HandleItemSelected()
        {
            // With no list selection nothing changes and the popup stays as it is.
            var sted = _listBox.SelectedItem as StedStructure;
            if (sted == null)
                return;

            SelectedSted = sted;
            // Writing the name would otherwise start a new search and reopen the popup.
            _suspendTextChanged = true;
            _textBox.Text = sted.Name;
            _suspendTextChanged = false;
            _popup.IsOpen = false;
        }

        private void TextBoxKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    // Escape commits whatever item the list currently has selected, through the
                    // same path as a click or Enter.
                    HandleItemSelected();
                    e.Handled = true;
                    break;
                case Key.Down:
                    // Down does nothing while only the placeholder is shown, because the flag is
                    // still false.
                    if (_listboxHasResultPopulated)
                    {
                        // Set before focus moves, because moving focus raises the text box's
                        // LostFocus handler, which reads this flag.
                        _selectionUsingKeydown = true;
                        _listBox.SelectedIndex = 0;
                        // Focus is moved to the generated container of the first item;
                        // ContainerFromItem returns null if that container has not been generated
                        // yet.
                        Keyboard.Focus(
                            _listBox.ItemContainerGenerator.ContainerFromItem(
                                _listBox.SelectedItem) as ListBoxItem);
                    }
                    else
                        _selectionUsingKeydown = false;
                    // Marked handled in both branches, so the key goes no further.
                    e.Handled = true;
                    break;
            }
        }

        private void TextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suspendTextChanged)
                return;

            if (string.IsNullOrWhiteSpace(_textBox.Text))
            {
                _popup.IsOpen = false;
                return;
            }

            var keyword = _textBox.Text;

            // A lone "%" closes the popup and starts no search.
            if (keyword.Equals("%"))
            {
                _popup.IsOpen = false;
                return;
            }

            // Cleared until the new results arrive, so Down and the mouse check ignore the
            // placeholder added below.
            _listboxHasResultPopulated = false;
            _listBox.ItemsSource = new List<StedStructure> { new StedStructure { Name = string.Format("Henter ...") } };
            _popup.IsOpen = true;

            // Dependency properties can only be read on the UI thread, so the filters are captured
            // here before the worker task starts.
            var programId = FilteredProgramId;
            var geomTypes = FilteredGeomTypes;

            // Each change starts its own task with the keyword it had at that moment.
            System.Threading.Tasks.Task.Factory.StartNew(() => DoSearch(keyword, programId, geomTypes))
                .ContinueWith(t =>
                {
                    var error = t.Exception.GetBaseException();
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (keyword != _textBox.Text)
                            return;
                        _popup.IsOpen = false;
                        MessageBox.Show(error.Message);
                    }));
                }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        private void DoSearch(string keyword, int? programId, List<int> geomTypes)
        {
            var stedStructures = _stedMetadataManager.Search(MaxItemDisplayed, keyword, programId, geomTypes);
            var locationChanges = _locationReadModelFacade.SearchByName(keyword, MaxItemDisplayed);

            var locationList = locationChanges.ToList();

            // Add the local locationChange to the list...
            locationList.AddRange(stedStructures);

            // Anonymous-type keys compare Name and ShapeWkt by value and the first item of each
            // group is kept; the name-search results come first in the list, so they win over a
            // metadata result with the same name and shape.
            var result = locationList.GroupBy(x => new { x.Name, x.ShapeWkt }).Select(x => x.FirstOrDefault());

            // Invoke runs the block on the UI thread, where ItemsSource must be set, and the
            // worker waits until it is done.
            Dispatcher.Invoke(new Action(() =>
            {
                // A search for text that has since changed is ignored.
                if (keyword != _textBox.Text)
                    return;

                // The query is lazy, so the grouping actually runs here on the UI thread when Any
                // enumerates it.
                if (!result.Any())
                {
                    // A placeholder is shown and the flag stays false, so Down and the mouse check
                    // treat the list as empty.
                    _listBox.ItemsSource = new List<StedStructure>
                    {
                        new StedStructure {Name = "Ingen resultat"}
                    };
                    return;
                }

                _listBox.ItemsSource = result;
                // From here on, Down can move focus into the list and a click on it counts as a
                // pick.
                _listboxHasResultPopulated = true;
            }));
        }
    }
}
