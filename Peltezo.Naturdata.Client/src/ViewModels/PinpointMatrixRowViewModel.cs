/*
 * Holds one species row of a 16-point grid of check boxes, where each PointN setter keeps
 * TotalCheck equal to the number of checked points. Two commands drive it from the view: one
 * toggles a single point named by a string parameter, and the other checks all points or clears
 * them when all are already checked. IsExistSpecies follows TotalCheck, and UpdateSpecies
 * refreshes the species display. ToPinpoint and FromPinpoint convert a row to and from a
 * Reg16PointSpecies, and the point setters rebuild the count on the way in.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Domain;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class PinpointMatrixRowViewModel: NotificationObject
    {
        private readonly ICommand _checkpointCommand;
        private readonly ICommand _checkAllCommand;

        /// <summary>
        /// Running count of checked points, changed by one in each point setter rather than
        /// recounted.
        /// </summary>
        private int _totalCheck;
        private bool _point1, _point2, _point3, _point4, _point5, _point6, _point7, 
            _point8, _point9, _point10, _point11, _point12, _point13, _point14, _point15, _point16;
         
        public PinpointMatrixRowViewModel()
        {
            // The parameter is the point number as text: for example, "7" toggles Point7 and moves
            // TotalCheck up or down by one. Blank input is ignored, text that is not an integer
            // makes int.Parse throw, and numbers outside 1 to 16 fall through the switch and
            // change nothing.
            _checkpointCommand = new DelegateCommand<string>(point =>
            {
                if (string.IsNullOrWhiteSpace(point))
                {
                    return;
                }

                switch (int.Parse(point))
                {
                    case 1:
                        Point1 = !_point1;
                        break;
                    case 2:
                        Point2 = !_point2;
                        break;
                    case 3:
                        Point3 = !_point3;
                        break;
                    case 4:
                        Point4 = !_point4;
                        break;
                    case 5:
                        Point5 = !_point5;
                        break;
                    case 6:
                        Point6 = !_point6;
                        break;
                    case 7:
                        Point7 = !_point7;
                        break;
                    case 8:
                        Point8 = !_point8;
                        break;
                    case 9:
                        Point9 = !_point9;
                        break;
                    case 10:
                        Point10 = !_point10;
                        break;
                    case 11:
                        Point11 = !_point11;
                        break;
                    case 12:
                        Point12 = !_point12;
                        break;
                    case 13:
                        Point13 = !_point13;
                        break;
                    case 14:
                        Point14 = !_point14;
                        break;
                    case 15:
                        Point15 = !_point15;
                        break;
                    case 16:
                        Point16 = !_point16;
                        break;
                }
            });

            _checkAllCommand = new DelegateCommand(() =>
            {
                var points = GetAllPoints();
                // If all 16 points are checked the target is false, otherwise true, so a partly
                // checked row becomes fully checked. The chain passes this value on: Point9 is
                // set, the assignment's value goes to Point8, and each later line copies the
                // property just set.
                Point8 = Point9 = !points.All(b => b);

                // Each setter that actually changes a point adds or subtracts one, so with 10
                // points checked six setters change and TotalCheck ends at 16.
                Point7 = Point8;
                Point6 = Point7;
                Point5 = Point6;
                Point4 = Point5;
                Point3 = Point4;
                Point2 = Point3;
                Point16 = Point2;
                Point15 = Point16;
                Point14 = Point15;
                Point13 = Point14;
                Point12 = Point13;
                Point11 = Point12;
                Point10 = Point11;
                Point1 = Point10;
            });
        }

        /// <summary>
        /// Listed in string sort order rather than numeric order; only the All check reads this
        /// list, so the order has no effect.
        /// </summary>
        private List<bool> GetAllPoints()
        {
            return new List<bool>
            {
                Point1, Point10, Point11, Point12, Point13, Point14, Point15, Point16, Point2, Point3, Point4,
                Point5, Point6, Point7, Point8, Point9
            };
        }

        /// <summary>
        /// Both commands are created once in the constructor and exposed read-only.
        /// </summary>
        public ICommand CheckpointCommand { get { return _checkpointCommand; } }
        public ICommand CheckAllCommand { get { return _checkAllCommand; } }
        public SpeciesStructure SpeciesStructure { get; set; }
        /// <summary>
        /// Empty when no species is set.
        /// </summary>
        public string DisplayName => SpeciesStructure != null ? SpeciesStructure.ToDisplayName() : "";
        /// <summary>
        /// True once any point is checked, as long as TotalCheck tracks the points.
        /// </summary>
        public bool IsExistSpecies => TotalCheck > 0;

        /// <summary>
        /// Use this rather than setting SpeciesStructure directly, because that auto property
        /// raises no notification for DisplayName or IsExistSpecies.
        /// </summary>
        public void UpdateSpecies(SpeciesStructure species)
        {
            SpeciesStructure = species;
            RaisePropertyChanged(() => DisplayName);
            RaisePropertyChanged(() => IsExistSpecies);
        }

        public bool TemporaryIncompleted { get; set; }

        /// <summary>
        /// Negative values are raised to 0, so unchecking points while the count is already 0
        /// cannot take it below zero. Setting TotalCheck directly changes no point.
        /// </summary>
        public int TotalCheck
        {
            get { return _totalCheck; }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                _totalCheck = value;
                RaisePropertyChanged(() => TotalCheck);
                // IsExistSpecies depends on the count, so it is notified together with it.
                RaisePropertyChanged(() => IsExistSpecies);
            }
        }

        public bool Point1
        {
            get { return _point1; }
            set
            {
                // Returning on an unchanged value keeps TotalCheck equal to the number of checked
                // points; without this check, setting true twice would count the point twice.
                // Points 2 to 16 follow the same pattern.
                if (value == _point1) { return; }
                _point1 = value;
                TotalCheck += _point1 ? 1 : -1;
                RaisePropertyChanged(() => Point1);
            }
        }

        public bool Point2
        {
            get { return _point2; }
            set
            {
                if (value == _point2) { return; }
                _point2 = value;
                TotalCheck += _point2 ? 1 : -1;
                RaisePropertyChanged(() => Point2);
            }
        }

        public bool Point3
        {
            get { return _point3; }
            set
            {
                if (value == _point3) { return; }
                _point3 = value;
                TotalCheck += _point3 ? 1 : -1;
                RaisePropertyChanged(() => Point3);
            }
        }

        public bool Point4
        {
            get { return _point4; }
            set
            {
                if (value == _point4) { return; }
                _point4 = value;
                TotalCheck += _point4 ? 1 : -1;
                RaisePropertyChanged(() => Point4);
            }
        }

        public bool Point5
        {
            get { return _point5; }
            set
            {
                if (value == _point5) { return; }
                _point5 = value;
                TotalCheck += _point5 ? 1 : -1;
                RaisePropertyChanged(() => Point5);
            }
        }

        public bool Point6
        {
            get { return _point6; }
            set
            {
                if (value == _point6) { return; }
                _point6 = value;
                TotalCheck += _point6 ? 1 : -1;
                RaisePropertyChanged(() => Point6);
            }
        }

        public bool Point7
        {
            get { return _point7; }
            set
            {
                if (value == _point7) { return; }
                _point7 = value;
                TotalCheck += _point7 ? 1 : -1;
                RaisePropertyChanged(() => Point7);
            }
        }

        public bool Point8
        {
            get { return _point8; }
            set
            {
                if (value == _point8) { return; }
                _point8 = value;
                TotalCheck += _point8 ? 1 : -1;
                RaisePropertyChanged(() => Point8);
            }
        }

        public bool Point9
        {
            get { return _point9; }
            set
            {
                if (value == _point9) { return; }
                _point9 = value;
                TotalCheck += _point9 ? 1 : -1;
                RaisePropertyChanged(() => Point9);
            }
        }

        public bool Point10
        {
            get { return _point10; }
            set
            {
                if (value == _point10) { return; }
                _point10 = value;
                TotalCheck += _point10 ? 1 : -1;
                RaisePropertyChanged(() => Point10);
            }
        }

        public bool Point11
        {
            get { return _point11; }
            set
            {
                if (value == _point11) { return; }
                _point11 = value;
                TotalCheck += _point11 ? 1 : -1;
                RaisePropertyChanged(() => Point11);
            }
        }

        public bool Point12
        {
            get { return _point12; }
            set
            {
                if (value == _point12) { return; }
                _point12 = value;
                TotalCheck += _point12 ? 1 : -1;
                RaisePropertyChanged(() => Point12);
            }
        }

        public bool Point13
        {
            get { return _point13; }
            set
            {
                if (value == _point13) { return; }
                _point13 = value;
                TotalCheck += _point13 ? 1 : -1;
                RaisePropertyChanged(() => Point13);
            }
        }

        public bool Point14
        {
            get { return _point14; }
            set
            {
                if (value == _point14) { return; }
                _point14 = value;
                TotalCheck += _point14 ? 1 : -1;
                RaisePropertyChanged(() => Point14);
            }
        }

        public bool Point15
        {
            get { return _point15; }
            set
            {
                if (value == _point15) { return; }
                _point15 = value;
                TotalCheck += _point15 ? 1 : -1;
                RaisePropertyChanged(() => Point15);
            }
        }

        public bool Point16
        {
            get { return _point16; }
            set
            {
                // Like the other points, an unchanged value neither notifies nor alters the count.
                if (value == _point16) { return; }
                _point16 = value;
                TotalCheck += _point16 ? 1 : -1;
                RaisePropertyChanged(() => Point16);
            }
        }

        public int Index { get; set; }
        /// <summary>
        /// True for Index 0, 4, 8 and so on, so a row left at the default Index of 0 counts as a
        /// separator.
        /// </summary>
        public bool IsSeparator => (Index % 4) == 0;
        public bool IsLastRow { get; set; }
        public int RegIdentifier { get; set; }

        /// <summary>
        /// Copies the species, TemporaryIncompleted and RegIdentifier, then adds each checked point
        /// in ascending order from 1 to 16. This method adds no unchecked points, and Index and
        /// IsLastRow are not carried over.
        /// </summary>
        public Reg16PointSpecies ToPinpoint()
        {
            var ret = new Reg16PointSpecies(SpeciesStructure)
            {
                TemporaryIncompleted = TemporaryIncompleted,
                RegIdentifier = RegIdentifier,
            };

            if (Point1)
            {
                ret.AddPoint(1);
            }
            if (Point2)
            {
                ret.AddPoint(2);
            }
            if (Point3)
            {
                ret.AddPoint(3);
            }
            if (Point4)
            {
                ret.AddPoint(4);
            }
            if (Point5)
            {
                ret.AddPoint(5);
            }
            if (Point6)
            {
                ret.AddPoint(6);
            }
            if (Point7)
            {
                ret.AddPoint(7);
            }
            if (Point8)
            {
                ret.AddPoint(8);
            }
            if (Point9)
            {
                ret.AddPoint(9);
            }
            if (Point10)
            {
                ret.AddPoint(10);
            }
            if (Point11)
            {
                ret.AddPoint(11);
            }
            if (Point12)
            {
                ret.AddPoint(12);
            }
            if (Point13)
            {
                ret.AddPoint(13);
            }
            if (Point14)
            {
                ret.AddPoint(14);
            }
            if (Point15)
            {
                ret.AddPoint(15);
            }
            if (Point16)
            {
                ret.AddPoint(16);
            }

            return ret;
        }

        private static bool IsPointSelected(Reg16PointSpecies pinpoint, int point)
        {
            // First throws InvalidOperationException when Points has no entry with the given
            // number, so the pinpoint must hold entries for every point from 1 to 16.
            return pinpoint.Points.First(x => x.Point == point).IsSelected;
        }

        public static PinpointMatrixRowViewModel FromPinpoint(Reg16PointSpecies pinpoint)
        {
            // The initializer runs the public setters after the constructor, so each selected
            // point raises TotalCheck by one: a pinpoint with points 2 and 5 selected gives
            // TotalCheck 2 and IsExistSpecies true. Index and IsLastRow keep their defaults.
            return new PinpointMatrixRowViewModel
            {
                SpeciesStructure = pinpoint.SpeciesStructure,
                TemporaryIncompleted = pinpoint.TemporaryIncompleted,
                Point1 = IsPointSelected(pinpoint, 1),
                Point2 = IsPointSelected(pinpoint, 2),
                Point3 = IsPointSelected(pinpoint, 3),
                Point4 = IsPointSelected(pinpoint, 4),
                Point5 = IsPointSelected(pinpoint, 5),
                Point6 = IsPointSelected(pinpoint, 6),
                Point7 = IsPointSelected(pinpoint, 7),
                Point8 = IsPointSelected(pinpoint, 8),
                Point9 = IsPointSelected(pinpoint, 9),
                Point10 = IsPointSelected(pinpoint, 10),
                Point11 = IsPointSelected(pinpoint, 11),
                Point12 = IsPointSelected(pinpoint, 12),
                Point13 = IsPointSelected(pinpoint, 13),
                Point14 = IsPointSelected(pinpoint, 14),
                Point15 = IsPointSelected(pinpoint, 15),
                Point16 = IsPointSelected(pinpoint, 16),
                RegIdentifier = pinpoint.RegIdentifier,
            };
        }
    }
}
