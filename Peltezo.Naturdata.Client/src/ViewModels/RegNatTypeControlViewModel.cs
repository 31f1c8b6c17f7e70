/*
 * Holds the nature-type entries of one registration control as OneNatTypeControlViewModel
 * children. Each child is built by CreateChild from this group's settings and a code list that is
 * read once from the repository. AddCommand and RemoveCommand change the Children collection, and
 * CreateCopyWithoutValue clones the structure without entered values. NatureTypeListCode must be
 * set before a child is created, or the child's list is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class RegNatTypeControlViewModel :RegControlViewModelBase
    {
    
        private readonly INatureTypeRepository _repository;
        /// <summary>
        /// A null repository is rejected here because the lazy code-list load and every copy depend
        /// on it.
        /// </summary>
        public RegNatTypeControlViewModel(INatureTypeRepository repository)
        {
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }
            _repository = repository;
        }
           
        private IEnumerable<NatureTypeStructure> _natureTypes;
        /// <summary>
        /// The list is loaded on first read and cached. While NatureTypeListCode is 0, nothing is
        /// loaded and null is returned, so a later read tries again once a code is set.
        /// </summary>
        private IEnumerable<NatureTypeStructure> NatureTypes
        {
            get {
                if (_natureTypes==null && NatureTypeListCode != 0)
                {
                   _natureTypes =  _repository.GetByCodeListId(NatureTypeListCode);
                }
                return _natureTypes;
            }
        }
        public override RegControlViewModelBase CreateCopyWithoutValue()
        {
       
            // The cached list is not copied. The copy shares the repository and loads its own list
            // on first read, and children are copied recursively through their own
            // CreateCopyWithoutValue.
            var target = new RegNatTypeControlViewModel(_repository)
            {
                ShowPercentage = this.ShowPercentage,
                NatureTypeListCode = this.NatureTypeListCode,
                DefaultPercentage = this.DefaultPercentage,
                Children =
                    new ObservableCollection<RegControlViewModelBase>(Children.Select(x => x.CreateCopyWithoutValue()))
            };
            ApplyCommonValues(target);
            return target;
        }
        public override void ResetValues()
        {
            foreach (var item in Children)
            {
                item.ResetValues();
            }
        }
        public bool ShowPercentage { get; set; }
        public int NatureTypeListCode { get; set; }
        public int DefaultPercentage { get; set; }
        public override RegControlViewModelBase CreateChild()
        {
            // A missing list gives the entry an empty code list rather than null. The entry's
            // Percentage starts at the default.
            var item = new OneNatTypeControlViewModel()
            {
                ShowPercentage = this.ShowPercentage,
                CodeList = new ObservableCollection<NatureTypeStructure>(NatureTypes ?? Enumerable.Empty<NatureTypeStructure>()),
                Percentage = this.DefaultPercentage,
                DefaultPercentage =  this.DefaultPercentage,
                IsEditable = this.IsEditable
            };

            // A default code of 0 leaves the entry unselected.
            if (DefaultSelectedCode != 0)
            {
                item.SetSelectedItem(DefaultSelectedCode);
            }
            ApplyCommonValues(item);
            return item;
        }
        public ICommand AddCommand
        {
            get { return new RelayCommand(DoAddControl, null); }
        }
        private void DoAddControl(object obj)
        {
            Children.Add(CreateChild());
        }
        public ICommand RemoveCommand
        {
            get { return new RelayCommand(DoRemove, null); }
        }
        private void DoRemove(object obj)
        {
            // When only one entry is left, it is cleared instead of removed, so this command never
            // empties the list.
            if (Children.Count == 1)
            {
                Children[0].ResetValues();
                return;
            }

            // Parameters that are not nature-type entries are ignored. A matching entry is
            // disposed before it leaves the collection.
            var target = obj as OneNatTypeControlViewModel;
            if (target == null)
            {
                return;
            }
            target.Dispose();
            Children.Remove(target);
        }


    
    }

  
}
