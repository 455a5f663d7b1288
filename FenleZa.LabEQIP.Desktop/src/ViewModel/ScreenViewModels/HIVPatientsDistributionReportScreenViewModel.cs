/*
 * Shows the distribution of HIV patients across sites for a chosen patients type. It reloads the
 * site markers from the distribution service whenever that type is set. It also exposes a marker
 * colour that is read from and written to a persisted setting through the settings manager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Data.Entities.Settings;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.Reporting;
using FenleZa.LabEQIP.Desktop.ViewModel.Map;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;

namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels
{
  public class HIVPatientsDistributionReportScreenViewModel : ScreenViewModelBase
  {
    private readonly ILayersRelatedDataProvider _dataProvider;
    private readonly ISettingsManager _settingsManager;
    private readonly IHIVPatientsDistributionService _service;

    private PatientsType _selectedPatientsType;
    private HIVPatientReportSiteMarkerInfo[] _sites;

    public HIVPatientsDistributionReportScreenViewModel()
    {
      _dataProvider = SimpleIoc.Default.GetInstance<ILayersRelatedDataProvider>();
      _settingsManager = SimpleIoc.Default.GetInstance<ISettingsManager>();
      _service = SimpleIoc.Default.GetInstance<IHIVPatientsDistributionService>();

      Title = StringResources.Screen_HIVPatientsDistributionReport;

      // First throws if the data provider returns no patients types.
      _selectedPatientsType = PatientsTypes.First().PatientsType;
      ReloadData();
    }

    public List<PatientsTypeListItem> PatientsTypes
    {
      get { return _dataProvider.PatientsTypes; }
    }

    public List<SolidColorBrush> MarkerColors
    {
      get { return _dataProvider.MarkerColors; }
    }

    public HIVPatientReportSiteMarkerInfo[] Sites
    {
      get { return _sites; }
      private set
      {
        _sites = value;
        RaisePropertyChanged(() => Sites);
      }
    }

    public PatientsType SelectedPatientsType
    {
      get { return _selectedPatientsType; }
      set
      {
        // Every assignment, including one with the same value, reloads the sites.
        _selectedPatientsType = value;
        RaisePropertyChanged(() => SelectedPatientsType);
        ReloadData();
      }
    }


    public SolidColorBrush MarkerColor
    {
      get
      {
        // A SolidColorBrush prints as its colour text, for example #FFFF0000. The brush whose text
        // equals the stored setting is returned, or null when none matches.
        return MarkerColors.FirstOrDefault(c => c.ToString()==_settingsManager.Reports_EquipmentUtilizationMarkersColor);
      }
      set
      {
        // Clearing the colour stores an empty string in the setting rather than null.
        _settingsManager.Reports_EquipmentUtilizationMarkersColor = value == null ? string.Empty : value.ToString();
        RaisePropertyChanged(() => MarkerColor);
      }
    }

    private void ReloadData()
    {
      Sites = _service.GetSitesInfo(_selectedPatientsType);
    }
  }
}
