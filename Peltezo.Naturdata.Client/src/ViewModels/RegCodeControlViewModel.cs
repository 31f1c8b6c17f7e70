/*
 * Backs a registration field whose value comes from a code list, shown as a dropdown, a single
 * checkbox or a checkbox list depending on IsSingle and ShowAsCheckbox. Codes are loaded once from
 * the repository into InnerCodes and copied into two views: Codes with SelectedCode for the
 * dropdown, and MultiCodeList, whose items carry checkbox state. Choosing through SelectedCode
 * fires the trigger manager's rule check. SetValues, ApplyDefaultValues and the copy's default
 * selection write the backing field and fire nothing. SelectedValues reads the view matching the
 * render mode back as CodeRegStructure entries, and SetValues writes such entries into that view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class RegCodeControlViewModel : RegControlViewModelBase, ITriggerable
    {
        /// <summary>
        /// Filled on the first read of InnerCodes and never reloaded, so changing CodeList after
        /// that has no effect on the codes offered.
        /// </summary>
        private IEnumerable<CodeStructure> _innerCodes;
        private readonly ICodeListRepository _repository;
        private readonly VbvTriggerManager _triggerManager;

        public RegCodeControlViewModel(ICodeListRepository repository, VbvTriggerManager triggerManager)
        {
            if (repository == null)
                throw new ArgumentNullException("repository");

            if (triggerManager == null)
                throw new ArgumentNullException("triggerManager");

            _repository = repository;
            _triggerManager = triggerManager;
        }

        /// <summary>
        /// Clears only the repository cache; the codes already held in this control's collections
        /// stay as they are.
        /// </summary>
        public override void Release()
        {
            _repository.ClearCache();
        }

        private IEnumerable<CodeStructure> InnerCodes
        {
            get
            {
                if (_innerCodes == null)
                {
                    // CodeList 0 means every code in the repository is offered; any other value
                    // loads just that list's codes.
                    if (CodeList != 0) 
                        _innerCodes = new ObservableCollection<CodeStructure>(_repository.GetByCodeListId(CodeList));
                    else
                        _innerCodes = _repository.GetAll();
                }

                return _innerCodes;
            }
        }

        public int CodeList { get; set; }

        [Obsolete("RenderType")]
        public KodeRegRenderType RenderType { get; set; }
        public bool ShowAsCheckbox { get; set; }
        /// <summary>
        /// A single-choice field is a checkbox when ShowAsCheckbox is set and a dropdown otherwise;
        /// a multiple-choice field is always a checkbox list, whatever ShowAsCheckbox says.
        /// </summary>
        public UIKodeRegRenderType UIRegRenderType
        {
            get
            {
                if (IsSingle)
                {
                    if (ShowAsCheckbox)
                        return UIKodeRegRenderType.Checkbox;

                    return UIKodeRegRenderType.Dropdown;
                }

                return UIKodeRegRenderType.CheckboxList;
            }
        }

        private ObservableCollection<CodeStructure> _codes;
        public ObservableCollection<CodeStructure> Codes
        {
            // A new collection over the cached codes, so adding or removing items here leaves
            // InnerCodes and MultiCodeList untouched.
            get { return _codes ?? (_codes = new ObservableCollection<CodeStructure>(InnerCodes)); }
            set
            {
                _codes = value;
                RaisePropertyChanged("Codes");
            }
        }

        private CodeStructure _selectedCode;
        public CodeStructure SelectedCode
        {
            get { return _selectedCode; }
            set
            {
                // Reference comparison: reassigning the same instance fires no rule and raises no
                // change.
                if (value == _selectedCode)
                    return;

                _selectedCode = value;

                // Clearing the selection still raises the change but fires no rule; for
                // sub-activity fields the rule check is scoped by SubActivityUniqueId.
                if (_selectedCode != null)
                {
                    if (SubActivityMultiIndicator)
                        _triggerManager.TriggerIfHasRule(Identifier, _selectedCode.Id, true, SubActivityUniqueId);
                    else
                        _triggerManager.TriggerIfHasRule(Identifier, _selectedCode.Id, true);
                }

                RaisePropertyChanged("SelectedCode");
            }
        }

        public ObservableCollection<CustomSelectionView> MultiCodeList
        {
            // Built once from the cached codes, so IsSingle is read only at that moment and later
            // changes to it do not add or remove the radio handlers.
            get { return _codeTuples ?? (_codeTuples = new ObservableCollection<CustomSelectionView>(InnerCodes.Select(x =>
            {
                var csv = new CustomSelectionView()
                {
                    Identifier = x.Id,
                    Name = x.Name
                };

                // For single choice, checking one item unchecks every other item, like radio
                // buttons; those unchecks re-enter this handler but stop there because the items
                // are no longer selected.
                if (IsSingle)
                    csv.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName != "IsSelected") return;

                        var s = sender as CustomSelectionView;
                        if (s != null && s.IsSelected)
                        {
                            foreach (var cst in _codeTuples)
                            {
                                if (cst.Identifier != s.Identifier)
                                {
                                    cst.IsSelected = false;
                                }
                            }
                        }
                    };

                return csv;
            })));}
            set
            {
                _codeTuples = value;
                RaisePropertyChanged("MultiCodeList");
            }
        }

        public override RegControlViewModelBase CreateCopyWithoutValue()
        {
            // The copy shares both dependencies and gets its own collection over these cached
            // codes; assigning SelectedCode = null does nothing because the new copy has no
            // selection yet.
            var copy = new RegCodeControlViewModel(_repository, _triggerManager)
            {
                SelectedCode = null,
                Codes = new ObservableCollection<CodeStructure>(InnerCodes),
                CodeList = CodeList,
                DefaultSelectedCode = DefaultSelectedCode,
                ShowAsCheckbox = ShowAsCheckbox
            };

            // Set through the backing field so the copy fires no rule; a default id not found in
            // the codes leaves the selection null.
            if (DefaultSelectedCode != 0)
                copy._selectedCode = copy.Codes.FirstOrDefault(x => x.Id == DefaultSelectedCode);

            ApplyCommonValues(copy); 

            return copy;
        }

        public override void ResetValues()
        {
            // Uses the setter, so a found default fires its rule; a default of 0 or an id not in
            // Codes clears the selection.
            this.SelectedCode = this.Codes.FirstOrDefault(x => x.Id == this.DefaultSelectedCode);
        }

        public List<CodeRegStructure> SelectedValues()
        {
            if (IsSingle)
            {
                if (!ShowAsCheckbox)
                {
                    // A code with Id 0 counts as no choice and yields an empty list.
                    if (SelectedCode == null || SelectedCode.Id == 0) 
                        return new List<CodeRegStructure>();

                    return new List<CodeRegStructure>()
                    { 
                        new CodeRegStructure()
                        { 
                            RegDefinitionIdentifier = Identifier, 
                            CodeIdentifier = SelectedCode.Id 
                        }
                    };
                }

                // Returns at most one entry, the first checked item, even when several items are
                // checked.
                return MultiCodeList.Where(x => x.IsSelected).Take(1).Select(x =>
                                                                        new CodeRegStructure()
                                                                            {
                                                                                RegDefinitionIdentifier = Identifier,
                                                                                CodeIdentifier = x.Identifier
                                                                            }).ToList();
            }

            // One entry per checked item, in list order; none checked gives an empty list.
            return MultiCodeList.Where(x => x.IsSelected).Select(x =>
                                                                 new CodeRegStructure()
                                                                     {
                                                                         RegDefinitionIdentifier = Identifier,
                                                                         CodeIdentifier = x.Identifier
                                                                     }).ToList();
        }

        public void SetValues(List<CodeRegStructure> values)
        {
            // Empty or null input clears the dropdown choice without notification or trigger and
            // unchecks every item.
            if (values == null || values.Count == 0)
            {
                _selectedCode = null;
                foreach (var c in MultiCodeList )
                {
                    c.IsSelected = false;
                }

                return;
            }

            if (IsSingle)
            {
                // Only the first value is used for a single-choice field; any further entries are
                // ignored.
                var codeIdentifier = values.First().CodeIdentifier;

                if (!ShowAsCheckbox)
                {
                    // An id not in the cached codes clears the selection; no change is raised and
                    // no rule fires.
                    _selectedCode = InnerCodes.FirstOrDefault(x => x.Id == codeIdentifier);
                    return;
                }

                foreach (var customSelectionView in MultiCodeList)
                {
                    customSelectionView.IsSelected = customSelectionView.Identifier == codeIdentifier;
                }

                return;
            }

            // Checks the items whose id is listed and clears the rest; e.g. ids 4 and 7 check
            // items 4 and 7, while unknown or repeated ids change nothing.
            var identifiers = values.Select(x => x.CodeIdentifier).ToList();

            foreach (var customSelectionView in MultiCodeList)
            {
                var identifier = customSelectionView.Identifier;

                customSelectionView.IsSelected = identifiers.Contains(identifier);
            }
        }

        public int SelectedValue { get { return SelectedCode != null ? SelectedCode.Id : 0; } }

        /// <summary>
        /// Also read by the radio handlers, which walk it to uncheck sibling items.
        /// </summary>
        private ObservableCollection<CustomSelectionView> _codeTuples;

        public override void ApplyDefaultValues()
        {
            // 0 means no default, so the current selection stays.
            if (DefaultSelectedCode == 0)
                return;

            // Written to the backing field: no change is raised and no rule fires.
            _selectedCode = InnerCodes.FirstOrDefault(x => x.Id == DefaultSelectedCode);
        }
    }
}
