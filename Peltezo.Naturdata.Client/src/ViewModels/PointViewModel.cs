/*
 * Holds one selectable point with a label and a non-negative number, both fixed at construction;
 * IsSelected is a three-state value that raises change notification, while IsPartialChecked is a
 * plain property that raises none.
 */
using System;

using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class PointViewModel : NotificationObject
    {
        private readonly int _point;
        private readonly string _label;
        private bool? _isSelected;
        public PointViewModel(string label, int point)
        {
            if (string.IsNullOrWhiteSpace(label))
            {
                throw new ArgumentNullException("label");
            }

            // Zero is accepted; only negative numbers are rejected.
            if (point < 0)
            {
                throw new ArgumentException("Point must be possitive number", "point");
            }

            _label = label;
            _point = point;
        }
        public string Label
        {
            get { return _label; }
        }
        public int Point
        {
            get { return _point; }
        }
        public bool? IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }
        public bool IsPartialChecked { get; set; }
    }
}
