/*
 * Groups a repeatable text field whose Children are single-line or multi-line text view models;
 * the add and remove commands grow or shrink that list, and copying, resetting and validating are
 * passed on to every child.
 */
namespace Peltezo.Naturdata.Client.ViewModels
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;

    using Peltezo.Naturdata.Client.Infrastructure;

    public class RegTxtControlViewModel : RegControlViewModelBase
    {
        public bool IsMultiLine { get; set; }

        public ICommand AddCommand
        {
            get
            {
                return new RelayCommand(this.DoAddControl, null);
            }
        }

        /// <summary>
        /// IsMultiLine picks the child type; each new child starts empty and gets this control's
        /// common values through ApplyCommonValues.
        /// </summary>
        public override RegControlViewModelBase CreateChild()
        {
            RegControlViewModelBase result;

            if (this.IsMultiLine)
            {
                result = new OpenTextControlViewModel()
                             {
                                 Value = string.Empty
                             };
            }
            else
            {
               result = new OneTxtControlViewModel()
                             {
                                 Value = string.Empty
                             }; 
            }

            this.ApplyCommonValues(result);
            return result;
        }

        private void DoAddControl(object obj)
        {
            this.Children.Add(CreateChild());
        }

        public ICommand RemoveCommand
        {
            get
            {
                return new RelayCommand(this.DoRemove);
            }
        }

        /// <summary>
        /// With one child left it is cleared rather than removed. Otherwise only a
        /// OneTxtControlViewModel given as the parameter is disposed and removed; any other
        /// parameter does nothing.
        /// </summary>
        private void DoRemove(object obj)
        {
            if (Children.Count == 1)
            {
                Children[0].ResetValues();
                return;
            }

            var del = obj as OneTxtControlViewModel;
            if (del == null)
            {
                return;
            }

            del.Dispose();
            this.Children.Remove(del);
        }

        public override RegControlViewModelBase CreateCopyWithoutValue()
        {
            // Children are copied one by one without values, so the copy keeps the same number of
            // fields.
            var result = new RegTxtControlViewModel()
                             {
                                 IsMultiLine = this.IsMultiLine,
                                 Children = new ObservableCollection<RegControlViewModelBase>(this.Children.Select(x => x.CreateCopyWithoutValue()))
                             };
            this.ApplyCommonValues(result);
            return result;
        }

        public override void ResetValues()
        {
            foreach (var item in Children)
            {
                item.ResetValues();
            }
        }

        /// <summary>
        /// Stops at the first failing child and returns its message; each child is cast to
        /// OneTxtControlViewModel. With no children the result is true with an empty message.
        /// </summary>
        public override bool Validate(out string errorMessage)
        {
            errorMessage = string.Empty;

            foreach (var item in this.Children)
            {
                if (!((OneTxtControlViewModel)item).Validate(out errorMessage))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
