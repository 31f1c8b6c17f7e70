/*
 * Manages the numeric measurement entries of one parameter as OneNumControlViewModel children.
 * CreateChild gives each entry the group's unit, min and max bounds and decimal count. AddItem
 * fills a new entry from a stored NumRegStructure, and AddCommand adds an empty one. RemoveCommand
 * keeps at least one entry, and Validate checks the entries in order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class  RegNumControlViewModel:RegControlViewModelBase
    {
      
        public string UnitName { get; set; }
      
        public double Min { get; set; }
     
        public double Max { get; set; }

        public int? Decimal { get; set; }

        public int ParameterCode { get; set; }

        public void AddItem(NumRegStructure reg)
        {
            // CreateChild in this class returns a OneNumControlViewModel, so the cast holds here.
            // The entry already has the group's bounds when its value is assigned.
            var item = (OneNumControlViewModel) CreateChild();

            item.Value = reg.Value;
            Children.Add(item);
        }
        /// <summary>
        /// Each read of this property builds a new RelayCommand.
        /// </summary>
        public ICommand AddCommand
        {
            get { return new RelayCommand(DoAddControl, null); }
        }
        public override RegControlViewModelBase CreateChild()
        {
            var item = new OneNumControlViewModel()
            {
                UnitName = this.UnitName,
                MaxMeasure = this.Max,
                MinMeasure = this.Min,
                Decimal = this.Decimal
            };
            ApplyCommonValues(item);
            return item;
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
            // When only one entry is left, it is cleared instead of removed.
            if (Children.Count == 1)
            {
                Children[0].ResetValues();
                return;
            }
            // Parameters that are not numeric entries are ignored. A matching entry is disposed
            // before it is removed.
            var target = obj as OneNumControlViewModel;
            if (target == null)
            {
                return;
            }
            target.Dispose();
            Children.Remove(target);
        }

        public override RegControlViewModelBase CreateCopyWithoutValue()
        {
            // Clones the group's settings, including ParameterCode, and copies each child through
            // its own CreateCopyWithoutValue, so no entered values are carried over.
            var target = new RegNumControlViewModel()
            {
                Max=this.Max,
                Min=this.Min,
                Decimal=this.Decimal,
                UnitName=this.UnitName,
                ParameterCode = this.ParameterCode,
                Children = new ObservableCollection<RegControlViewModelBase>(Children.Select(x => x.CreateCopyWithoutValue()))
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

        /// <summary>
        /// Validation stops at the first failing entry and returns that entry's message. With no
        /// entries the result is true and the message stays empty. Every child is cast to
        /// OneNumControlViewModel.
        /// </summary>
        public override bool Validate(out string errorMessage)
        {
            errorMessage = string.Empty;
            foreach (var item in Children)
            {
                if (!((OneNumControlViewModel) item).Validate(out errorMessage))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
