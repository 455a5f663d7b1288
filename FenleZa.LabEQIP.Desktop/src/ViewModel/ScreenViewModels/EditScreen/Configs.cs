/*
 * Builds the settings for each grid edit screen in the desktop app. Each static getter, and the
 * one method, creates a new EditScreenConfig, sets its window title, table name, default sort and
 * editing flags, and then appends column descriptors. Each descriptor binds to a property of one
 * entity type, looked up by name through reflection. Combo box columns take their choice lists
 * from the IMasterDataCache in SimpleIoc.Default, and the optimization grids read ISettingsManager
 * to pick kilometre or mile columns. Because every access builds a fresh config and asks the
 * container again, cache contents and settings are read at that moment.
 */
using System;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Settings;
using FenleZa.LabEQIP.Desktop.Services;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using GalaSoft.MvvmLight.Ioc;

namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels.EditScreen {
    /// <summary>
    /// Static factory holder with no instance state. Callers read one of its properties, or call
    /// EqaTestResultsConfig, to get a config they can change freely. Every access returns a new
    /// object, so edits to one config never reach another screen or a later call.
    /// </summary>
    public class Configs {
        /// <summary>
        /// Grid settings for the Site table. It shows identity, address and administrative area
        /// fields, two lookup combos, coordinates, per-role staff counts, accreditation and three
        /// free-text notes. Columns are added in the order the Add calls run, so moving a block
        /// here moves its position in config.Columns.
        /// </summary>
        public static EditScreenConfig SitesScreenConfig {
            get {
                // Resolved on every read of the property, so IMasterDataCache must already be
                // registered in SimpleIoc.Default before this screen is opened. The two combo
                // columns below take their item lists from this cache.
                IMasterDataCache dataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();

                var config = new EditScreenConfig() {
                    WindowTitle = "Sites",
                    TableName = "Site"
                };

                // A property name on Site, given as a string. It must stay in step with the Name
                // property of the entity.
                config.DefaultSortColumn = "Name";

                // All BindingProperty lookups below use this Type. Type.GetProperty returns null
                // when no public property has the given name, so every string here must match a
                // Site property exactly, including case.
                var type = typeof(Site);

                // Plain text columns like this one set only a header and the PropertyInfo to bind.
                // Any other column behaviour comes from the defaults in EditScreenColumn.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Code",
                    BindingProperty = type.GetProperty("Code"),                    
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Health Facility Name",
                    BindingProperty = type.GetProperty("Name")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Address",
                    BindingProperty = type.GetProperty("Address")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "City",
                    BindingProperty = type.GetProperty("City")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Administrative District",
                    BindingProperty = type.GetProperty("AdministrativeDistrict")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Administrative Region",
                    BindingProperty = type.GetProperty("AdministrativeRegion")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Administrative Zone",
                    BindingProperty = type.GetProperty("AdministrativeZone")
                });

                // Combo columns store an entity reference rather than text. ItemsSource supplies
                // the choices, DisplayMemberPath "Name" picks which property of each FacilityType
                // is shown, and SortMemberPath "FacilityType.Name" is a path from the Site row.
                // Sorting therefore goes by the referenced type's name and not by the object
                // itself.
                config.Columns.Add(new EditScreenComboBoxColumn {
                    Header = "Facility Type",
                    ItemsSource = dataCache.GetFor<FacilityType>(),
                    BindingProperty = type.GetProperty("FacilityType"),
                    DisplayMemberPath = "Name",
                    SortMemberPath = "FacilityType.Name"
                });
               
                // Same shape as the facility type combo, but bound to Site.FacilityLevel. The
                // choices come from a separate GetFor<FacilityLevel>() call.
                config.Columns.Add(new EditScreenComboBoxColumn {
                    Header = "Facility Level",
                    ItemsSource = dataCache.GetFor<FacilityLevel>(),
                    BindingProperty = type.GetProperty("FacilityLevel"),
                    DisplayMemberPath = "Name",
                    SortMemberPath = "FacilityLevel.Name"
                });

                // Latitude and longitude are edited as plain text columns. Nothing in this config
                // limits their range.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Latitude",
                    BindingProperty = type.GetProperty("Latitude")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Longitude",
                    BindingProperty = type.GetProperty("Longitude")
                });

                // This starts the run of per-role staff columns. CountryHrRequirementScreenConfig
                // repeats the same property names, from PhlebotomistHealthCareAuxiliary through
                // Consultant, against CountryHrRequirement. Renaming one on either entity means
                // updating both configs.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Phlebotomist/Health Care Auxiliary",
                    BindingProperty = type.GetProperty("PhlebotomistHealthCareAuxiliary")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Lab Assistant",
                    BindingProperty = type.GetProperty("LabAssistant")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Lab Technician",
                    BindingProperty = type.GetProperty("LabTechnician")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Lab Scientist",
                    BindingProperty = type.GetProperty("LabScientist")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Lab QA",
                    BindingProperty = type.GetProperty("LabQA")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Lab Safety",
                    BindingProperty = type.GetProperty("LabSafety")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Lab Logistics Manager",
                    BindingProperty = type.GetProperty("LabLogisticsManager")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Pathologist",
                    BindingProperty = type.GetProperty("Pathologist")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Consultant",
                    BindingProperty = type.GetProperty("Consultant")
                });

                // Accreditation is bound as a plain text column, not a combo. No item list is
                // attached to it.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Accreditation",
                    BindingProperty = type.GetProperty("Accreditation")
                });

                // Notes1 to Notes3 are free-text columns whose headers are the property names
                // themselves. TestSitesInfoScreenConfig ends with the same three.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Notes1",
                    BindingProperty = type.GetProperty("Notes1")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Notes2",
                    BindingProperty = type.GetProperty("Notes2")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Notes3",
                    BindingProperty = type.GetProperty("Notes3")
                });

                return config;
            }
        }

        /// <summary>
        /// Second view over the Site entity, limited to patient counts. Rows cannot be added,
        /// deleted or pasted, and Code and Name are locked, so only the three count columns are
        /// editable. No cache is resolved because no combo columns are used.
        /// </summary>
        public static EditScreenConfig PatientNumbersConfig {
            get {
               
                // TableName "Site.PatientNumbers" differs from the "Site" used by
                // SitesScreenConfig, although both bind typeof(Site). Whatever reads TableName can
                // therefore tell the two screens apart while they share an entity.
                var config = new EditScreenConfig() {
                    WindowTitle = "Patient Numbers",
                    TitleColor = System.Windows.Media.Colors.Blue,
                    TableName = "Site.PatientNumbers",
                    CanAddRows = false,
                    CanDeleteRows = false,
                    IsPasteEnabled = false
                };

                config.DefaultSortColumn = "Name";

                var type = typeof(Site);

                // Code and Name are shown only to identify each row. IsReadOnly on these two
                // columns keeps them from being edited here.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Code",
                    BindingProperty = type.GetProperty("Code"),
                    IsReadOnly  = true
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Site",
                    BindingProperty = type.GetProperty("Name"),
                    IsReadOnly = true
                });

                // PatientsOnTreatment, PatientsOnPreTreatment and PregnantWomen are the editable
                // fields of this screen. They are bound by name on Site like the columns above.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Patients on Treatment",
                    BindingProperty = type.GetProperty("PatientsOnTreatment")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Patients on Pre-Treatment",
                    BindingProperty = type.GetProperty("PatientsOnPreTreatment")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Pregnant Women",
                    BindingProperty = type.GetProperty("PregnantWomen")
                });


                return config;
            }

        }

        /// <summary>
        /// Builds an EQA results grid for one test type, so title and table name differ for each
        /// type. testType is dereferenced right away, so a null argument throws before any column
        /// is built. For a type named "CD4" the title is "EQA Results CD4" and TableName is
        /// "EqaResult.CD4". No DefaultSortColumn is set, unlike most getters here.
        /// </summary>
        public static EditScreenConfig EqaTestResultsConfig(TestType testType) {
            // Needed only for the Site combo below. It is resolved on each call, just as the
            // property getters do.
            IMasterDataCache dataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();

            var config = new EditScreenConfig() {
                WindowTitle = "EQA Results " + testType.Name,
                TitleColor = Colors.Magenta,
                TableName = String.Format( "EqaResult.{0}" , testType.Name)
                
            };

            // Every column binds a property of EqaResult, whatever testType is passed. The
            // argument changes only the title and table name, not the set of columns.
            var type = typeof (EqaResult);

            // The Site reference is chosen from the cached Site list and shown by Name. Sorting
            // follows "Site.Name" on the row.
            config.Columns.Add(new EditScreenComboBoxColumn {
                Header = "Site",
                ItemsSource = dataCache.GetFor<Site>(),
                BindingProperty = type.GetProperty("Site"),
                DisplayMemberPath = "Name",
                SortMemberPath = "Site.Name"
            });

            // Date uses the date picker column type, so it is not edited as plain text.
            config.Columns.Add(new EditScreenDatePickerColumn {
                Header = "Date",
                BindingProperty = type.GetProperty("Date"),
            });

            // From here on every column is plain text bound by property name. The list runs from
            // lookup details (analyte, unit, instrument, reagent, sample) through result, peer
            // group statistics, grade and score to evaluation criteria values.
            config.Columns.Add(new EditScreenColumn {
                Header = "Analyte",
                BindingProperty = type.GetProperty("Analyte")
            });

            config.Columns.Add(new EditScreenColumn {
                Header = "Unit",
                BindingProperty = type.GetProperty("Unit")
            });

            config.Columns.Add(new EditScreenColumn {
                Header = "Reason Code",
                BindingProperty = type.GetProperty("ReasonCode")
            });

            config.Columns.Add(new EditScreenColumn {
                Header = "Subscription Id",
                BindingProperty = type.GetProperty("SubscriptionId")
            });

            config.Columns.Add(new EditScreenColumn {
                Header = "Instrument",
                BindingProperty = type.GetProperty("Instrument")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "Reagent",
                BindingProperty = type.GetProperty("Reagent")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "Sample",
                BindingProperty = type.GetProperty("Sample")
            });
            // Result and AP sit next to each other as separate text columns bound to their own
            // EqaResult properties.
            config.Columns.Add(new EditScreenColumn {
                Header = "Result",
                BindingProperty = type.GetProperty("Result")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "AP",
                BindingProperty = type.GetProperty("AP")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "Statistical Outlier",
                BindingProperty = type.GetProperty("StatisticalOutlier")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "Actual Results Count",
                BindingProperty = type.GetProperty("ActualResultsCount")
            });
            // The Peer Group block binds statistical count, mean, SD, CV percent and code in that
            // order. The config keeps the same order for the grid.
            config.Columns.Add(new EditScreenColumn {
                Header = "Peer Group Statistical Count",
                BindingProperty = type.GetProperty("PeerGroupStatisticalCount")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "Peer Group Mean",
                BindingProperty = type.GetProperty("PeerGroupMean")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "Peer Group SD",
                BindingProperty = type.GetProperty("PeerGroupSD")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "Peer Group CV Percent",
                BindingProperty = type.GetProperty("PeerGroupCVPercent")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "Peer Group Code",
                BindingProperty = type.GetProperty("PeerGroupCode")
            });
            // Grade and Score are bound as plain text columns. Nothing in this config computes
            // them from other columns.
            config.Columns.Add(new EditScreenColumn {
                Header = "Grade",
                BindingProperty = type.GetProperty("Grade")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "Score",
                BindingProperty = type.GetProperty("Score")
            });
            // The Evaluation Criteria block holds nine columns, each bound to an EqaResult
            // property with the EvaluationCriteria prefix.
            config.Columns.Add(new EditScreenColumn {
                Header = "Evaluation Criteria Statistical Count",
                BindingProperty = type.GetProperty("EvaluationCriteriaStatisticalCount")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "Evaluation Criteria PI",
                BindingProperty = type.GetProperty("EvaluationCriteriaPI")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "Evaluation Criteria Target",
                BindingProperty = type.GetProperty("EvaluationCriteriaTarget")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "Evaluation Criteria Limit",
                BindingProperty = type.GetProperty("EvaluationCriteriaLimit")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "Evaluation Criteria SD",
                BindingProperty = type.GetProperty("EvaluationCriteriaSD")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "Evaluation Criteria CV Percent",
                BindingProperty = type.GetProperty("EvaluationCriteriaCVPercent")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "Evaluation Criteria SDI",
                BindingProperty = type.GetProperty("EvaluationCriteriaSDI")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "Evaluation Criteria Lower Limit",
                BindingProperty = type.GetProperty("EvaluationCriteriaLowerLimit")
            });
            config.Columns.Add(new EditScreenColumn {
                Header = "Evaluation Criteria Uppe rLimit",
                BindingProperty = type.GetProperty("EvaluationCriteriaUpperLimit")
            });

            // The caller gets a new config each time. Calling twice with the same test type builds
            // two separate objects.
            return config;
        }
        
        /// <summary>
        /// Grid for Equipment rows: name, the test type it runs and a daily throughput figure.
        /// DefaultSortColumn is set inside the initializer here rather than as a separate
        /// statement.
        /// </summary>
        public static EditScreenConfig EquipmentsScreenConfig {
            get {
                IMasterDataCache dataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();

                var config = new EditScreenConfig() {
                    WindowTitle = "Equipment Type",
                    TableName = "Equipment",
                    DefaultSortColumn = "Name"
                };

                var type = typeof(Equipment);

                config.Columns.Add(new EditScreenColumn {
                    Header = "Equipment Name",
                    BindingProperty = type.GetProperty("Name")
                });

                // The test type is picked from cached TestType entities. Sorting follows the row's
                // TestType.Name.
                config.Columns.Add(new EditScreenComboBoxColumn {
                    Header = "Test Type",
                    ItemsSource = dataCache.GetFor<TestType>(),
                    BindingProperty = type.GetProperty("TestType"),
                    DisplayMemberPath = "Name",
                    SortMemberPath = "TestType.Name"
                });

                // The header reads "Daily max throughput" while the bound property is
                // MaxThroughput. Column text and property names need not match anywhere in this
                // class.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Daily max throughput",
                    BindingProperty = type.GetProperty("MaxThroughput")
                });

                return config;
            }
        }

        /// <summary>
        /// Grid for TestSitesInfo. Each row links a site and a test type to an exclusion flag,
        /// testing days per month and up to three equipment slots. Each slot has its own serial
        /// number and manufacture and install dates.
        /// </summary>
        public static EditScreenConfig TestSitesInfoScreenConfig {
            get {
                IMasterDataCache dataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();
                // DefaultSortColumn is a dotted path, "Site.Name", not a bare property name. That
                // path is the same as the Site combo column's SortMemberPath.
                var config = new EditScreenConfig() {
                    WindowTitle = "Test Sites Info",
                    TableName = "TestSitesInfo",
                    DefaultSortColumn = "Site.Name"
                };

                var type = typeof(TestSitesInfo);

                // The Site and Test Type combos both draw on dataCache, each with its own GetFor
                // call.
                config.Columns.Add(new EditScreenComboBoxColumn {
                    Header = "Site",
                    ItemsSource = dataCache.GetFor<Site>(),
                    BindingProperty = type.GetProperty("Site"),
                    DisplayMemberPath = "Name",
                    SortMemberPath = "Site.Name"
                });

                config.Columns.Add(new EditScreenComboBoxColumn {
                    Header = "Test Type",
                    ItemsSource = dataCache.GetFor<TestType>(),
                    BindingProperty = type.GetProperty("TestType"),
                    DisplayMemberPath = "Name",
                    SortMemberPath = "TestType.Name",
                });

                // Checkbox column for the IsExcluded flag. SortMemberPath is set to the property
                // itself, because there is no nested Name to sort by.
                config.Columns.Add(new EditScreenCheckBoxColumn {
                    Header = "Exclude",
                    BindingProperty = type.GetProperty("IsExcluded"),
                    SortMemberPath = "IsExcluded"
                });

                // The header says "Testing Days/Month" but the value is stored in MonthUsage.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Testing Days/Month",
                    BindingProperty = type.GetProperty("MonthUsage")
                });

                // The primary equipment list comes from GetFor<Equipment>(), while the secondary
                // and tertiary slots below use GetWithEmptyFor<Equipment>(). The three slots
                // therefore draw their choices from different cache calls.
                config.Columns.Add(new EditScreenComboBoxColumn {
                    Header = "Primary Equip",
                    ItemsSource = dataCache.GetFor<Equipment>(),
                    BindingProperty = type.GetProperty("PrimaryEquip"),
                    DisplayMemberPath = "Name",
                    SortMemberPath = "PrimaryEquip.Name"
                });

                // Serial number and the two dates for each slot are plain and date picker columns.
                // Nothing here ties them to the equipment chosen in the combo before them.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Primary Equip - Serial #",
                    BindingProperty = type.GetProperty("PrimaryEquipSerial")
                });

                config.Columns.Add(new EditScreenDatePickerColumn {
                    Header = "Primary Equip: MFG Date",
                    BindingProperty = type.GetProperty("PrimaryEquipMfgDate")
                });
                config.Columns.Add(new EditScreenDatePickerColumn {
                    Header = "Primary Equip: Install Date",
                    BindingProperty = type.GetProperty("PrimaryEquipInstallDate")
                });

                // Same shape as Primary Equip but bound to SecondaryEquip, with its list from
                // GetWithEmptyFor. Its sort path is "SecondaryEquip.Name".
                config.Columns.Add(new EditScreenComboBoxColumn {
                    Header = "Secondary Equip",
                    ItemsSource = dataCache.GetWithEmptyFor<Equipment>(),
                    BindingProperty = type.GetProperty("SecondaryEquip"),
                    DisplayMemberPath = "Name",
                    SortMemberPath = "SecondaryEquip.Name"
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Secondary Equip - Serial #",
                    BindingProperty = type.GetProperty("SecondaryEquipSerial")
                });

                config.Columns.Add(new EditScreenDatePickerColumn {
                    Header = "Secondary Equip: MFG Date",
                    BindingProperty = type.GetProperty("SecondaryEquipMfgDate")
                });

                config.Columns.Add(new EditScreenDatePickerColumn {
                    Header = "Secondary Equip: Install Date",
                    BindingProperty = type.GetProperty("SecondaryEquipInstallDate")
                });

                // The tertiary slot mirrors the secondary one. It binds TertiaryEquip with its
                // list from GetWithEmptyFor and sorts by "TertiaryEquip.Name".
                config.Columns.Add(new EditScreenComboBoxColumn {
                    Header = "Tertiary Equip",
                    ItemsSource = dataCache.GetWithEmptyFor<Equipment>(),
                    BindingProperty = type.GetProperty("TertiaryEquip"),
                    DisplayMemberPath = "Name",
                    SortMemberPath = "TertiaryEquip.Name"
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Tertiary Equip - Serial #",
                    BindingProperty = type.GetProperty("TertiaryEquipSerial")
                });

                config.Columns.Add(new EditScreenDatePickerColumn {
                    Header = "Tertiary Equip: MFG Date",
                    BindingProperty = type.GetProperty("TertiaryEquipMfgDate")
                });

                config.Columns.Add(new EditScreenDatePickerColumn {
                    Header = "Tertiary Equip: Install Date",
                    BindingProperty = type.GetProperty("TertiaryEquipInstallDate")
                });

                // The same three notes columns as on Site, here bound to TestSitesInfo properties.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Notes1",
                    BindingProperty = type.GetProperty("Notes1")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Notes2",
                    BindingProperty = type.GetProperty("Notes2")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Notes3",
                    BindingProperty = type.GetProperty("Notes3")
                });

                return config;
            }
        }

        /// <summary>
        /// Single-column lookup grid for facility types. The names entered here become the choices
        /// in the Facility Type combo on the Sites screen, since that combo displays
        /// FacilityType.Name.
        /// </summary>
        public static EditScreenConfig FacilityTypesScreenConfig {
            get {
                // The type is fetched before the config is created here, unlike in
                // SitesScreenConfig. The order makes no difference, since neither step uses the
                // other.
                var type = typeof(FacilityType);
                var config = new EditScreenConfig() {
                    WindowTitle = "Facility Type",
                    TableName = "FacilityType",
                    DefaultSortColumn = "Name"
                };

                config.Columns.Add(new EditScreenColumn {
                    Header = "Name",
                    BindingProperty = type.GetProperty("Name")
                });

                return config;
            }
        }

        /// <summary>
        /// Single-column lookup grid for facility levels. Its Name values are what the Facility
        /// Level combos on the Sites and Country HR screens display.
        /// </summary>
        public static EditScreenConfig FacilityLevelScreenConfig {
            get {
                var type = typeof(FacilityLevel);
                var config = new EditScreenConfig() {
                    WindowTitle = "Facility Level",
                    TableName = "FacilityLevel",
                    DefaultSortColumn = "Name"
                };

                config.Columns.Add(new EditScreenColumn {
                    Header = "Name",
                    BindingProperty = type.GetProperty("Name")
                });

                return config;
            }
        }

        /// <summary>
        /// Grid for TestType records. Name is what every Test Type combo in this class displays,
        /// and Description and PassingThreshold are plain text columns.
        /// </summary>
        public static EditScreenConfig TestTypesScreenConfig {
            get {
                var type = typeof(TestType);
                var config = new EditScreenConfig() {
                    WindowTitle = "Test Type",
                    TableName = "TestType",
                    DefaultSortColumn = "Name"
                };

                config.Columns.Add(new EditScreenColumn {
                    Header = "Name",
                    BindingProperty = type.GetProperty("Name")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Description",
                    BindingProperty = type.GetProperty("Description")
                });

                // The header is the raw property name PassingThreshold, with no spaces added.
                config.Columns.Add(new EditScreenColumn {
                    Header = "PassingThreshold",
                    BindingProperty = type.GetProperty("PassingThreshold")
                });


                return config;
            }
        }

        /// <summary>
        /// Grid of staffing requirements for each facility level. The level is chosen by combo,
        /// followed by the same staff role columns as the Sites screen. The window title is
        /// magenta, unlike the blue or default titles of most other screens.
        /// </summary>
        public static EditScreenConfig CountryHrRequirementScreenConfig {
            get {
                IMasterDataCache dataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();
                // DefaultSortColumn "FacilityLevel.Name" matches the combo's SortMemberPath below,
                // so the grid starts sorted the same way as a header click on that column.
                var config = new EditScreenConfig() {
                    WindowTitle = "Country HR Req's",
                    TitleColor = Colors.Magenta,
                    TableName = "CountryHrRequirement",
                    DefaultSortColumn = "FacilityLevel.Name"                    
                };

                var type = typeof(CountryHrRequirement);

                config.Columns.Add(new EditScreenComboBoxColumn {
                    Header = "Facility Level",
                    ItemsSource = dataCache.GetFor<FacilityLevel>(),
                    BindingProperty = type.GetProperty("FacilityLevel"),
                    DisplayMemberPath = "Name",
                    SortMemberPath = "FacilityLevel.Name"
                });

                // The staff count columns match those in SitesScreenConfig header for header, but
                // bind CountryHrRequirement properties here.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Phlebotomist/Health Care Auxiliary",
                    BindingProperty = type.GetProperty("PhlebotomistHealthCareAuxiliary")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Lab Assistant",
                    BindingProperty = type.GetProperty("LabAssistant")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Lab Technician",
                    BindingProperty = type.GetProperty("LabTechnician")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Lab Scientist",
                    BindingProperty = type.GetProperty("LabScientist")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Lab QA",
                    BindingProperty = type.GetProperty("LabQA")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Lab Safety",
                    BindingProperty = type.GetProperty("LabSafety")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Lab Logistics Manager",
                    BindingProperty = type.GetProperty("LabLogisticsManager")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Pathologist",
                    BindingProperty = type.GetProperty("Pathologist")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Consultant",
                    BindingProperty = type.GetProperty("Consultant")
                });

                return config;
            }
        }

        /// <summary>
        /// Grid linking a site, a test type and the site that does its testing. No
        /// DefaultSortColumn is set. Both site combos bind properties with a Model suffix rather
        /// than plain Site names.
        /// </summary>
        public static EditScreenConfig ReferralLinkageScreenConfig {
            get {
                IMasterDataCache dataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();
                var type = typeof(ReferralLinkage);

                var config = new EditScreenConfig() {
                    WindowTitle = "Referral Linkage",
                    TitleColor = Colors.Blue,
                    TableName = "ReferralLinkage"
                };

                // Site and Test Site each call GetFor<Site>() separately, so each combo gets its
                // own ItemsSource reference from the cache.
                config.Columns.Add(new EditScreenComboBoxColumn {
                    Header = "Site",
                    ItemsSource = dataCache.GetFor<Site>(),
                    BindingProperty = type.GetProperty("SiteModel"),
                    DisplayMemberPath = "Name",
                    SortMemberPath = "SiteModel.Name"
                });

                config.Columns.Add(new EditScreenComboBoxColumn {
                    Header = "Test Type",
                    ItemsSource = dataCache.GetFor<TestType>(),
                    BindingProperty = type.GetProperty("TestType"),
                    DisplayMemberPath = "Name",
                    SortMemberPath = "TestType.Name",
                });

                // Bound to TestSiteModel. Its sort path has to use that same property name, so
                // "TestSiteModel.Name" changes with it.
                config.Columns.Add(new EditScreenComboBoxColumn {
                    Header = "Test Site",
                    ItemsSource = dataCache.GetFor<Site>(),
                    BindingProperty = type.GetProperty("TestSiteModel"),
                    DisplayMemberPath = "Name",
                    SortMemberPath = "TestSiteModel.Name"
                });

                return config;
            }
        }

        /// <summary>
        /// Grid of travel times for site pairs. Two site combos and one Time value make up a row,
        /// with no default sort.
        /// </summary>
        public static EditScreenConfig TransitTimeOverrideScreenConfig {
            get {
                IMasterDataCache dataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();
                var type = typeof (TransitTimeOverride);

                var config = new EditScreenConfig() {
                    WindowTitle = "Transit Time Override",
                    TitleColor = Colors.Blue,
                    TableName = "TransitTimeOverride"
                };

                // Site1 and Site2 share the same list source and differ only in the bound property
                // and sort path. Nothing in this config stops the same site from being picked
                // twice.
                config.Columns.Add(new EditScreenComboBoxColumn {
                    Header = "Site 1",
                    ItemsSource = dataCache.GetFor<Site>(),
                    BindingProperty = type.GetProperty("Site1"),
                    DisplayMemberPath = "Name",
                    SortMemberPath = "Site1.Name"
                });

                config.Columns.Add(new EditScreenComboBoxColumn {
                    Header = "Site 2",
                    ItemsSource = dataCache.GetFor<Site>(),
                    BindingProperty = type.GetProperty("Site2"),
                    DisplayMemberPath = "Name",
                    SortMemberPath = "Site2.Name"
                });

                // The header says "Travel Time"; the stored property is Time.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Travel Time",
                    BindingProperty = type.GetProperty("Time")
                });

                return config;
            }
        }

        /// <summary>
        /// Read-only listing of optimization results. Site, test site and test type are shown
        /// through plain text properties such as SiteName and SiteCode, not through entity combos,
        /// so no cache is needed. The distance column depends on the unit setting at the time the
        /// config is built.
        /// </summary>
        public static EditScreenConfig OptimizationResultsScreenConfig {
            get {
                var type = typeof(OptimizationResult);
                // IsReadOnly is set on the whole config here, so the columns below do not set it
                // one by one.
                var config = new EditScreenConfig() {
                    WindowTitle = "Optimization Results",
                    TitleColor = Colors.Blue,
                    TableName = "OptimizationResult",
                    DefaultSortColumn = "RunName",
                    IsReadOnly = true
                };

                config.Columns.Add(new EditScreenColumn {
                    Header = "Run Name",
                    BindingProperty = type.GetProperty("RunName")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Run Timestamp",
                    BindingProperty = type.GetProperty("RunTimestamp")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Site",
                    BindingProperty = type.GetProperty("SiteName")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Site Code",
                    BindingProperty = type.GetProperty("SiteCode")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Test Site",
                    BindingProperty = type.GetProperty("TestSiteName")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Test Site Code",
                    BindingProperty = type.GetProperty("TestSiteCode")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Test Type",
                    BindingProperty = type.GetProperty("TestType")
                });

                // Settings are read each time this getter runs. A change to
                // Optimization_UnitsOfMeasure shows up the next time the results grid config is
                // built, not in a config already handed out.
                var settings = SimpleIoc.Default.GetInstance<ISettingsManager>();
                // Kilometers shows Distance and Miles shows DistanceInMiles. Any other value of
                // UnitsOfMeasure adds no distance column at all.
                if (settings.Optimization_UnitsOfMeasure == UnitsOfMeasure.Kilometers) {
                    // For Kilometers the grid shows Distance; the miles branch binds
                    // DistanceInMiles instead. Both are properties on OptimizationResult, so this
                    // code does no conversion.
                    config.Columns.Add(new EditScreenColumn {
                        Header = "Distance (km)",
                        BindingProperty = type.GetProperty("Distance")
                    });

                } else if (settings.Optimization_UnitsOfMeasure == UnitsOfMeasure.Miles) {
                    config.Columns.Add(new EditScreenColumn {
                        Header = "Distance (miles)",
                        BindingProperty = type.GetProperty("DistanceInMiles")
                    });

                }

                // Travel Time is added after the optional distance column. It ends up sixth or
                // seventh in the list, depending on whether a distance column was added.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Travel Time",
                    BindingProperty = type.GetProperty("Time")
                });

                return config;
            }
        }

        /// <summary>
        /// Grid of optimization runs. Adding rows, updating columns, pasting and importing are all
        /// turned off. Name and Description are the only columns here without IsReadOnly = true, so
        /// only those two can be edited. The speed column follows the same unit setting as the
        /// results grid.
        /// </summary>
        public static EditScreenConfig OptimizationRunsScreenConfig {
            get {
                var type = typeof(OptimizationRun);
                // CanDeleteRows and the config-level IsReadOnly are not set here. Those two follow
                // the defaults in EditScreenConfig, unlike OptimizationSummaryScreenConfig, which
                // sets both.
                var config = new EditScreenConfig() {
                    WindowTitle = "Optimization Runs",
                    TableName = "OptimizationRun",
                    TitleColor = System.Windows.Media.Colors.Blue,
                    DefaultSortColumn = "Name",
                    CanAddRows = false,
                    IsUpdateColumnEnabled = false,
                    IsPasteEnabled = false,
                    IsImportEnabled = false
                };

                config.Columns.Add(new EditScreenColumn {
                    Header = "Name",
                    BindingProperty = type.GetProperty("Name")
                });

                // Timestamp is locked because it records when the run took place.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Timestamp",
                    BindingProperty = type.GetProperty("Timestamp"),
                    IsReadOnly = true
                });


                config.Columns.Add(new EditScreenColumn {
                    Header = "Description",
                    BindingProperty = type.GetProperty("Description")
                });

                // The header says "Distance Adjustment"; the bound property is CircuityFactor.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Distance Adjustment",
                    IsReadOnly = true,
                    BindingProperty = type.GetProperty("CircuityFactor")
                });

                // This follows the same unit switch as the results grid. A value of UnitsOfMeasure
                // outside Kilometers and Miles leaves out the speed column.
                var settings = SimpleIoc.Default.GetInstance<ISettingsManager>();
                if (settings.Optimization_UnitsOfMeasure == UnitsOfMeasure.Kilometers) {
                    // Shows TransportationSpeed in km/h. The miles branch binds
                    // TransportationSpeedInMiles, a separate property on OptimizationRun, so no
                    // conversion happens here.
                    config.Columns.Add(new EditScreenColumn {
                        Header = "Transportation Speed (km/h)",
                        IsReadOnly = true,
                        BindingProperty = type.GetProperty("TransportationSpeed")
                    });
                    
                } else if (settings.Optimization_UnitsOfMeasure == UnitsOfMeasure.Miles) {
                    config.Columns.Add(new EditScreenColumn {
                        Header = "Transportation Speed (miles/h)",
                        IsReadOnly = true,
                        BindingProperty = type.GetProperty("TransportationSpeedInMiles")
                    });
                }

                // CutOff is shown as "Travel Time Cut-off". Like every run parameter after
                // Description, it is locked.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Travel Time Cut-off",
                    IsReadOnly = true,
                    BindingProperty = type.GetProperty("CutOff")
                });

                // Prevalence and the test-count fields that follow are input values recorded for
                // the run. Here they are shown read-only, grouped by CD4, viral load and EID.
                config.Columns.Add(new EditScreenColumn {
                    Header = "HIV Prevalence Percent",
                    IsReadOnly = true,
                    BindingProperty = type.GetProperty("HivPrevalencePercent"),
                });
                
                // Each test group has its patient count columns followed by a
                // Use…CapacityConstraint column. That column is plain text, not the checkbox
                // column type used for IsExcluded on TestSitesInfo.
                config.Columns.Add(new EditScreenColumn {
                    Header = "CD4 Patients Treatment",
                    IsReadOnly = true,
                    BindingProperty = type.GetProperty("CD4PatientsOnTreatmentTestCount"),
                });
                config.Columns.Add(new EditScreenColumn {
                    Header = "CD4 Patients Pre-Treatment",
                    IsReadOnly = true,
                    BindingProperty = type.GetProperty("CD4PatientsOnPreTreatmentTestCount"),
                });
                config.Columns.Add(new EditScreenColumn {
                    Header = "Use CD4 Capacity Constraints",
                    IsReadOnly = true,
                    BindingProperty = type.GetProperty("CD4UseCapacityConstraint"),
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Viral Load Patients Treatment",
                    IsReadOnly = true,
                    BindingProperty = type.GetProperty("ViralLoadPatientsOnTreatmentTestCount"),
                });
                config.Columns.Add(new EditScreenColumn {
                    Header = "Viral Load Patients Pre-Treatment",
                    IsReadOnly = true,
                    BindingProperty = type.GetProperty("ViralLoadPatientsOnPreTreatmentTestCount"),
                });
                config.Columns.Add(new EditScreenColumn {
                    Header = "Use Viral Load Capacity Constraints",
                    IsReadOnly = true,
                    BindingProperty = type.GetProperty("ViralLoadUseCapacityConstraint"),
                });
                // EID has a single count column, for pregnant women, before its capacity
                // constraint flag.
                config.Columns.Add(new EditScreenColumn {
                    Header = "EID Pregnant Women",
                    IsReadOnly = true,
                    BindingProperty = type.GetProperty("EIDPregnantWomenTestCount"),
                });
                config.Columns.Add(new EditScreenColumn {
                    Header = "Use EID Capacity Constraints",
                    IsReadOnly = true,
                    BindingProperty = type.GetProperty("EIDUseCapacityConstraint"),
                });

                return config;
            }
        }

        /// <summary>
        /// Read-only listing of test site utilization for each optimization run, sorted by RunName.
        /// All six columns are plain text bound to OptimizationTestSitesInfo properties.
        /// </summary>
        public static EditScreenConfig OptimizationTestSitesScreenConfig {
            get {
                var type = typeof(OptimizationTestSitesInfo);
                var config = new EditScreenConfig() {
                    WindowTitle = "Optimization Test Sites",
                    TitleColor = System.Windows.Media.Colors.Blue,
                    TableName = "OptimizationTestSitesInfo",
                    DefaultSortColumn = "RunName",
                    IsReadOnly = true
                };

                // Run, test site and test type are shown as stored names and codes, so no master
                // data cache is resolved for this screen.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Run Name",
                    BindingProperty = type.GetProperty("RunName")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Run Timestamp",
                    BindingProperty = type.GetProperty("RunTimestamp"),
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Test Site",
                    BindingProperty = type.GetProperty("TestSiteName")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Test Site Code",
                    BindingProperty = type.GetProperty("TestSiteCode")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Test Type",
                    BindingProperty = type.GetProperty("TestType")
                });

                // Utilization is bound as is. No format or unit is set in this config.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Utilization",
                    BindingProperty = type.GetProperty("Utilization")
                });

                return config;
            }
        }

        /// <summary>
        /// Summary figures for each run and test type. Every editing path this class can switch off
        /// is switched off here: add, delete, update column, paste, import and the config-wide
        /// read-only flag.
        /// </summary>
        public static EditScreenConfig OptimizationSummaryScreenConfig {
            get {
                var type = typeof(OptimizationSummary);
                // DefaultSortColumn "OptimizationRun" is a literal string. The column bound below
                // uses the OptimizationRunName property.
                var config = new EditScreenConfig() {
                    WindowTitle = "Optimization Summary",
                    TitleColor = Colors.Blue,
                    TableName = "OptimizationSummary",
                    DefaultSortColumn = "OptimizationRun",
                    CanAddRows = false,
                    IsUpdateColumnEnabled = false,
                    IsPasteEnabled = false,
                    IsImportEnabled = false,
                    CanDeleteRows = false,
                    IsReadOnly = true
                };

                config.Columns.Add(new EditScreenColumn {
                    Header = "Optimization Run",
                    BindingProperty = type.GetProperty("OptimizationRunName")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Test Type",
                    BindingProperty = type.GetProperty("TestType")
                });

                // The distance and time totals and averages carry no unit in their headers. Unlike
                // the results and runs grids, this screen does not read the units setting.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Total Distance",                    
                    BindingProperty = type.GetProperty("TotalDistance")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Average Distance",                    
                    BindingProperty = type.GetProperty("AverageDistance")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Total Time",                    
                    BindingProperty = type.GetProperty("TotalTime")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Average Time",                    
                    BindingProperty = type.GetProperty("AverageTime")
                });

                // UtilizationRange and AverageUtilization are shown side by side as plain text
                // bindings to OptimizationSummary.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Utilization Range",                    
                    BindingProperty = type.GetProperty("UtilizationRange")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "Average Utilization",                    
                    BindingProperty = type.GetProperty("AverageUtilization")
                });

                // Coverage and UnassignedSites close the summary grid. UnassignedSites uses the
                // raw property name as its header.
                config.Columns.Add(new EditScreenColumn {
                    Header = "Coverage",
                    BindingProperty = type.GetProperty("Coverage")
                });

                config.Columns.Add(new EditScreenColumn {
                    Header = "UnassignedSites",
                    BindingProperty = type.GetProperty("UnassignedSites")
                });

                // As with every getter here, the config is built fresh on each access and not
                // cached.
                return config;
            }
        }

    }
}
