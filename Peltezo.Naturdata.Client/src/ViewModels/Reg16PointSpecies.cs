/*
 * Represents one picked species together with 16 point flags, numbered 1 to 16, that the user can
 * turn on and off. Every method that changes a point raises change notifications for DisplayName
 * and IsExistSpecies, so views showing the label or the has-points state refresh. Equality and
 * hashing are based only on SpeciesStructure, so two entries for the same species compare equal
 * whatever points they have.
 */
namespace Peltezo.Naturdata.Client.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using Helpers;
    using Microsoft.Practices.Prism.ViewModel;
    using Peltezo.Naturdata.Domain;

    public class Reg16PointSpecies : NotificationObject
    {
        public SpeciesStructure SpeciesStructure { get; set; }

        private List<RegPoint> _points;

        public List<RegPoint> Points
        {
            get
            {
                return _points;
            }

            set
            {
                _points = value;
            }
        }

        public Reg16PointSpecies(SpeciesStructure speciesStructure)
        {
            SpeciesStructure = speciesStructure;
            IsVisible = true;
            // Every new entry starts visible with points 1 to 16, none of them selected.
            _points = Enumerable.Range(1, 16).Select(x => new RegPoint() { Point = x }).ToList();
        }

        public void AddPoint(int point)
        {
            // Notifies only when a point actually changed from unselected to selected.
            if (Add(point))
            {
                RaisePropertyChanged(() => this.DisplayName);
                RaisePropertyChanged(() => this.IsExistSpecies);
            }
        }

        private bool Add(int point)
        {
            // Point numbers below 1, such as the 0 used by the "ALLE" button, are ignored.
            if (point < 1)
            {
                return false;
            }

            // First throws if no point has this number, for example 17.
            var p = _points.First(x => x.Point == point);
            if (p.IsSelected)
            {
                return false;
            }

            p.IsSelected = true;
            return true;
        }

        public void AddPoint(List<int> points)
        {
            // Points below 1 or already selected are skipped, but the notifications are raised
            // regardless.
            points.ForEach(p => { Add(p); });
            RaisePropertyChanged(() => this.DisplayName);
            RaisePropertyChanged(() => this.IsExistSpecies);
        }

        public void RemovePoint(List<int> points)
        {
            foreach (var point in points)
            {
                // Each number must exist in the point list, or First throws.
                _points.First(x => x.Point == point).IsSelected = false;
            }

            RaisePropertyChanged(() => this.DisplayName);
            RaisePropertyChanged(() => this.IsExistSpecies);
        }

        public void RemovePoint(int point)
        {
            _points.First(x => x.Point == point).IsSelected = false;
            RaisePropertyChanged(() => this.DisplayName);
            RaisePropertyChanged(() => this.IsExistSpecies);
        }

        public void Clear()
        {
            _points.ForEach(x => { x.IsSelected = false; });
            RaisePropertyChanged(() => this.DisplayName);
            RaisePropertyChanged(() => this.IsExistSpecies);
        }

        public void SelectAll()
        {
            _points.ForEach(x => { x.IsSelected = true; });
            RaisePropertyChanged(() => this.DisplayName);
            RaisePropertyChanged(() => this.IsExistSpecies);
        }

        public string DisplayName
        {
            get
            {
                // Example: with points 5 and 2 selected and a species display name of X, the
                // result is "X (2,5)"; with no point selected it is "X (Ingen)".
                var points = Points.Where(x => x.IsSelected).OrderBy(x => x.Point).Select(x => x.Point).OrderBy(x => x).ToList();
                var less16 = points.Count == 0 ? "Ingen" : string.Join(",", points.OrderBy(x => x).Select(x => x - 1 + 1));
                return string.Format("{0} ({1})", SpeciesStructure.ToDisplayName(), less16);
            }
        }

        public bool IsExistSpecies
        {
            get
            {
                return Points.Any(p => p.IsSelected);
            }
        }

        private bool _isVisible;

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }

            set
            {
                if (value == _isVisible)
                {
                    return;
                }

                _isVisible = value;
                RaisePropertyChanged(() => IsVisible);
            }
        }

        private bool _temporaryIncompleted;

        public bool TemporaryIncompleted
        {
            get
            {
                return this._temporaryIncompleted;
            }

            set
            {
                if (value == this._temporaryIncompleted)
                {
                    return;
                }

                this._temporaryIncompleted = value;
                RaisePropertyChanged(() => this.TemporaryIncompleted);
            }
        }

        public int RegIdentifier { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact type must match, so an instance of a derived class never compares equal to
            // this one.
            if (obj.GetType() != typeof(Reg16PointSpecies))
            {
                return false;
            }

            return Equals((Reg16PointSpecies)obj);
        }

        public bool Equals(Reg16PointSpecies other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return object.Equals(other.SpeciesStructure, SpeciesStructure);
        }

        public override int GetHashCode()
        {
            // Returns 0 for a null SpeciesStructure so that GetHashCode stays consistent with
            // Equals, which treats two null structures as equal.
            if (SpeciesStructure == null)
            {
                return 0;
            }

            return SpeciesStructure.GetHashCode();
        }
    }
}
