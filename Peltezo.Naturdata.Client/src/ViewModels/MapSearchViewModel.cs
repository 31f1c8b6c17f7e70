/*
 * Backs a popup for picking a search area on a map. The popup offers an authority dropdown with a
 * placeholder entry, a zoom level changed in steps of one, and a drawing flag. Geometry work is
 * delegated to IGeometryService. Shapes from GIS files or from the selected authority's area
 * regions are transformed from coordinate system 25832 to 4326. Several area shapes are combined
 * into one WKT. SelectAndCloseDialog copies SelectedLocation into the shared search criteria
 * before removing the popup. CloseDialog only removes the popup, identified by InstanceId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.Infrastructure.Interfaces;
using Peltezo.Naturdata.Client.Views.UserControls;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;
using Peltezo.Naturdata.Domain.Services;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class MapSearchViewModel : NotificationObject
    {
        private readonly IRegionRepository _regionRepo;
        private readonly IGeometryService _geometryService;
        private readonly ISearchActivityCriteriaViewModel _searchActivityCriteria;

        private IdText _selectedAuthority;
        private string _title;
        private bool _isDrawingStarted;
        private int _zoomLevel;
        private ICommand _zoomInCommand;
        private ICommand _zoomOutCommand;
        private ICommand _closeDialogCommand;

        /// <summary>
        /// Identifies this popup to AppWindowHelper.RemovePopupControl.
        /// </summary>
        public Guid InstanceId { get; } = Guid.NewGuid();

        public MapSearchViewModel(IAuthorityRepository authorityRepository, IRegionRepository regionRepo, IGeometryService geometryService, ISearchActivityCriteriaViewModel searchActivityCriteria)
        {
            IsShowMap = false;
            ZoomLevel = 6;
            _regionRepo = regionRepo;
            _geometryService = geometryService;
            _searchActivityCriteria = searchActivityCriteria;

            // The placeholder has Id 0, which GetSelectedRegionShapeWkt treats as no selection. It
            // is also the initial selection.
            _selectedAuthority = new IdText { Id = 0, Text = "Vælg Kommune..." };
            Authorities = authorityRepository.GetMainAreaBorderAuthorityIdTexts();
            // Inserts into the list the repository returned, so the placeholder is always the
            // first item.
            Authorities.Insert(0, _selectedAuthority);
        }

        public IdText SelectedAuthority
        {
            get
            {
                return _selectedAuthority;
            }
            set
            {
                _selectedAuthority = value;
                RaisePropertyChanged(() => SelectedAuthority);
            }
        }

        public List<IdText> Authorities { get; }

        public string SelectedLocation { get; set; }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public bool IsDrawingStarted
        {
            get
            {
                return _isDrawingStarted;
            }
            set
            {
                _isDrawingStarted = value;
                RaisePropertyChanged(() => IsDrawingStarted);
                RaisePropertyChanged(() => IsDrawingEnabled);
            }
        }

        /// <summary>
        /// The inverse of IsDrawingStarted, and raised by its setter.
        /// </summary>
        public bool IsDrawingEnabled { get { return !IsDrawingStarted; } }

        public int ZoomLevel
        {
            get { return _zoomLevel; }
            set
            {
                _zoomLevel = value;
                RaisePropertyChanged("ZoomLevel");
            }
        }

        public ICommand ZoomInCommand
        {
            // Each command is created on first access and then reused.
            get { return _zoomInCommand ?? (_zoomInCommand = new DelegateCommand(ZoomIn)); }
        }

        public ICommand ZoomOutCommand
        {
            get { return _zoomOutCommand ?? (_zoomOutCommand = new DelegateCommand(ZoomOut)); }
        }

        public bool IsShowMap { get; set; }

        public ICommand CloseDialogCommand
        {
            get { return _closeDialogCommand ?? (_closeDialogCommand = new DelegateCommand(CloseDialog)); }
        }

        private void ZoomIn()
        {
            // Each step changes the level by exactly one, starting from 6; no range is enforced
            // here.
            ZoomLevel++;
        }

        private void ZoomOut()
        {
            ZoomLevel--;
        }

        public string GetShapeWkt(string fileName)
        {
            // The order matters here. The file is read to WKT, repaired if invalid, and only then
            // transformed from 25832 to 4326.
            var shapeWkt = _geometryService.ConvertToWktFromGisFile(fileName);
            shapeWkt = _geometryService.MakeValidIfShapeIsInvalid(shapeWkt);
            shapeWkt = _geometryService.TransformCoordinateSystem(shapeWkt, 25832, 4326);
            return shapeWkt;
        }

        public List<List<GeometryPoint>> GetCoordinates(string shapeWkt)
        {
            return _geometryService.GetCoordinates(shapeWkt);
        }

        public string ConvertToShapeWkt(List<List<GeometryPoint>> coordinates)
        {
            return _geometryService.ConvertToShapeWkt(coordinates);
        }

        public string GetSelectedRegionShapeWkt()
        {
            // The placeholder entry gives an empty string instead of a shape.
            if (_selectedAuthority.Id == 0)
            {
                return string.Empty;
            }

            // The first ToList runs the repository query. Each shape is then transformed in memory
            // before the shapes are combined into one WKT.
            var shapeWkts = _regionRepo
                            .Query(RegionType.Area, _selectedAuthority.Id)
                            .Select(p => p.ShapeWkt)
                            .ToList()
                            .Select(p => _geometryService.TransformCoordinateSystem(p, 25832, 4326))
                            .ToList();

            return _geometryService.CombineShapeWkts(shapeWkts);
        }

        public void CloseDialog()
        {
            AppWindowHelper.RemovePopupControl(InstanceId);
        }

        public void SelectAndCloseDialog()
        {
            // Only this path copies SelectedLocation into the search criteria; CloseDialog
            // discards it.
            _searchActivityCriteria.WithInLocation = SelectedLocation;
            AppWindowHelper.RemovePopupControl(InstanceId);
        }
    }
}
