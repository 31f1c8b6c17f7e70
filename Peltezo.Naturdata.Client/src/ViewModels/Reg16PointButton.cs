/*
 * A bindable button for one numbered point, where point 0 marks the button covering all points.
 * Clicking runs the supplied action with the button itself and its point number. A species count
 * set from outside drives the tooltip text and the empty flag.
 */
using System;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class Reg16PointButton : NotificationObject
    {
        private readonly ICommand _command;
        private readonly string _label;
        private readonly int _point;
        private readonly Action<Reg16PointButton, int> _action;
        private int _totalSpecies;

        /// <summary>
        /// The label must not be blank. The action may be null, which turns the command into a
        /// no-op.
        /// </summary>
        public Reg16PointButton(string label, int point, Action<Reg16PointButton, int> action)
        {
            if(string.IsNullOrWhiteSpace(label))
                throw new ArgumentNullException("label");
            
            _label = label;
            _action = action;
            _point = point;
            _command = new DelegateCommand(() =>
                                {
                                    if(_action == null)
                                        return;

                                    _action(this, _point);
                                });
            
        }

        public string Label
        {
            get { return _label; }
        }

        public int Point
        {
            get { return _point; }
        }

        public ICommand Command
        {
            get { return _command; }
        }

        public bool IsAllButton
        {
            get { return _point == 0; }
        }

        public string Tooltip
        {
            get { return "Totale arter: " + TotalSpecies; }
        }

        public int TotalSpecies
        {
            get { return _totalSpecies; }
            // Raises change notifications for Tooltip and IsEmpty, the two values derived from the
            // count. There is no equality check, so every assignment notifies, even with an
            // unchanged value.
            set
            {
                _totalSpecies = value;
                RaisePropertyChanged(() => Tooltip);
                RaisePropertyChanged(() => IsEmpty);
            }
        }

        public bool IsEmpty{ get { return _totalSpecies == 0; }}
    }
}
