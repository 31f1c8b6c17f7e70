/*
 * Backs a yes/no registration field shown as one checkbox whose state maps onto a code from a code
 * list. Setting IsChecked picks the matching true or false code from Codes, stores it in
 * SelectedCode and fires the trigger manager's rule check for this field. SetSelectedCode loads a
 * saved code id into that state. ResetValues and ApplyDefaultValues fall back to
 * DefaultSelectedCode unless a loaded value is checked, and SelectedValues reads the state back as
 * a CodeRegStructure.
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
    public class RegCodeYesNoControlViewModel : RegControlViewModelBase, ITriggerable
    {
        private IEnumerable<CodeStructure> _innerCodes;
        private readonly ICodeListRepository _repository;
        private readonly VbvTriggerManager _triggerManager;
        private ObservableCollection<CodeStructure> _codes;
        public int CodeList { get; set; }

        public RegCodeYesNoControlViewModel(ICodeListRepository repository, VbvTriggerManager triggerManager)
        {
            if (repository == null)
                throw new ArgumentNullException("repository");

            if (triggerManager == null)
                throw new ArgumentNullException("triggerManager");

            _repository = repository;
            _triggerManager = triggerManager;
        }

        public ObservableCollection<CodeStructure> Codes
        {
            get { return _codes ?? (_codes = new ObservableCollection<CodeStructure>(InnerCodes)); }
        }

        private IEnumerable<CodeStructure> InnerCodes
        {
            get
            {
                // Loaded once: CodeList 0 takes every code from the repository, any other value
                // only that list's codes.
                if (_innerCodes == null)
                {
                    if (CodeList != 0)
                        _innerCodes = new ObservableCollection<CodeStructure>(_repository.GetByCodeListId(CodeList));
                    else
                        _innerCodes = _repository.GetAll();
                }

                return _innerCodes;
            }
        }

        public CodeStructure SelectedCode { get; set; }

        private bool _isChecked;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                // Yes and no may each be either of two special ids; First throws
                // InvalidOperationException when Codes holds neither. The rule check and change
                // notification run on every assignment, even when the value is unchanged.
                SelectedCode = value
                                   ? Codes.First(d =>
                                                 d.Id == SpecialValues.TrueCode1 || d.Id == SpecialValues.TrueCode2)
                                   : Codes.First(d => d.Id == SpecialValues.FalseCode1 || d.Id == SpecialValues.FalseCode2);

                _triggerManager.TriggerIfHasRule(Identifier, SelectedCode.Id, true);
                RaisePropertyChanged(() => IsChecked);
            }
        }

        /// <summary>
        /// Code id last passed to SetSelectedCode, or 0 when none; ResetValues uses it to keep a
        /// loaded checked value.
        /// </summary>
        private int _codeIdentifier = 0;

        public void SetSelectedCode(int codeIdentifier)
        {
            _codeIdentifier = codeIdentifier;
            // Any id other than the two true codes, including 0, unchecks the box and so selects a
            // false code.
            IsChecked = codeIdentifier == SpecialValues.TrueCode1 || codeIdentifier == SpecialValues.TrueCode2;
        }

        public override RegControlViewModelBase CreateCopyWithoutValue()
        {
            // The copy starts with no codes loaded; they come from the repository on first use,
            // using the CodeList copied after the common values.
            var copy = new RegCodeYesNoControlViewModel(_repository, _triggerManager);
            ApplyCommonValues(copy);
            copy.CodeList = CodeList;

            return copy;
        }

        public CodeRegStructure SelectedValues
        {
            get
            {
                // Reading this property also reassigns SelectedCode from IsChecked, without firing
                // a rule.
                SelectedCode = IsChecked
                                   ? Codes.First(d =>
                                                 d.Id == SpecialValues.TrueCode1 || d.Id == SpecialValues.TrueCode2)
                                   : Codes.First(d => d.Id == SpecialValues.FalseCode1 || d.Id == SpecialValues.FalseCode2);
                return new CodeRegStructure()
                           {
                               RegDefinitionIdentifier = Identifier,
                               CodeIdentifier = SelectedCode.Id
                           };
            }
        }

        public override void ResetValues()
        {
            // A loaded value is kept only while it is checked; e.g. after
            // SetSelectedCode(TrueCode1) a reset changes nothing, while a loaded false code is
            // replaced by the default.
            if (_codeIdentifier > 0 && IsChecked)
                return;

            _codeIdentifier = 0;
            IsChecked = DefaultSelectedCode == SpecialValues.TrueCode1 || DefaultSelectedCode == SpecialValues.TrueCode2;
        }

        public override void ApplyDefaultValues()
        {
            ResetValues();
        }



        public int SelectedValue
        {
            get
            {
                // SelectedCode is null until IsChecked or SelectedValues first sets it, so 0 means
                // nothing chosen yet.
                if (SelectedCode == null)
                    return 0;

                return SelectedCode.Id;
            }
        }
    }
}
