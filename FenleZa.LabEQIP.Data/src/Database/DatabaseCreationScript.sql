-- Schema of a new database, run once as one command in one transaction by DatabaseInitializer.
-- One table per mapped entity, columns named as the entity properties, relations as their key
-- columns. Booleans are INTEGER 0/1, enums INTEGER, dates DATETIME (ISO 8601 text, as
-- System.Data.SQLite binds DateTime values), durations TEXT in the TimeSpanConverter form ("1d 2h").
-- Foreign keys have no cascade: callers delete children first.

CREATE TABLE Setting (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Key TEXT,
    Value TEXT
);

CREATE TABLE FacilityType (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name TEXT
);

CREATE TABLE FacilityLevel (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name TEXT
);

CREATE TABLE TestType (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name TEXT,
    Description TEXT,
    PassingThreshold REAL
);

CREATE TABLE Site (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name TEXT,
    Code TEXT,
    Address TEXT,
    City TEXT,
    AdministrativeDistrict TEXT,
    AdministrativeRegion TEXT,
    AdministrativeZone TEXT,
    FacilityTypeId INTEGER REFERENCES FacilityType(Id),
    FacilityLevelId INTEGER REFERENCES FacilityLevel(Id),
    Latitude REAL,
    Longitude REAL,
    PhlebotomistHealthCareAuxiliary INTEGER,
    LabAssistant INTEGER,
    LabTechnician INTEGER,
    LabScientist INTEGER,
    LabQA INTEGER,
    LabSafety INTEGER,
    LabLogisticsManager INTEGER,
    Pathologist INTEGER,
    Consultant INTEGER,
    Accreditation TEXT,
    Notes1 TEXT,
    Notes2 TEXT,
    Notes3 TEXT,
    PatientsOnTreatment REAL,
    PatientsOnPreTreatment REAL,
    PregnantWomen REAL
);

CREATE TABLE CountryHrRequirement (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    FacilityLevelId INTEGER REFERENCES FacilityLevel(Id),
    PhlebotomistHealthCareAuxiliary INTEGER,
    LabAssistant INTEGER,
    LabTechnician INTEGER,
    LabScientist INTEGER,
    LabQA INTEGER,
    LabSafety INTEGER,
    LabLogisticsManager INTEGER,
    Pathologist INTEGER,
    Consultant INTEGER
);

CREATE TABLE Equipment (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name TEXT,
    MaxThroughput REAL,
    TestTypeId INTEGER REFERENCES TestType(Id)
);

CREATE TABLE TestSitesInfo (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    SiteId INTEGER REFERENCES Site(Id),
    TestTypeId INTEGER REFERENCES TestType(Id),
    IsExcluded INTEGER,
    MonthUsage INTEGER,
    PrimaryEquipId INTEGER REFERENCES Equipment(Id),
    PrimaryEquipSerial TEXT,
    PrimaryEquipMfgDate DATETIME,
    PrimaryEquipInstallDate DATETIME,
    SecondaryEquipId INTEGER REFERENCES Equipment(Id),
    SecondaryEquipSerial TEXT,
    SecondaryEquipMfgDate DATETIME,
    SecondaryEquipInstallDate DATETIME,
    TertiaryEquipId INTEGER REFERENCES Equipment(Id),
    TertiaryEquipSerial TEXT,
    TertiaryEquipMfgDate DATETIME,
    TertiaryEquipInstallDate DATETIME,
    Notes1 TEXT,
    Notes2 TEXT,
    Notes3 TEXT
);

CREATE TABLE EqaResult (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    SiteId INTEGER REFERENCES Site(Id),
    TestTypeId INTEGER REFERENCES TestType(Id),
    Date DATETIME,
    Analyte TEXT,
    Unit TEXT,
    ReasonCode TEXT,
    SubscriptionId INTEGER,
    Instrument TEXT,
    Reagent TEXT,
    Sample TEXT,
    Result REAL,
    AP TEXT,
    StatisticalOutlier TEXT,
    ActualResultsCount INTEGER,
    PeerGroupStatisticalCount INTEGER,
    PeerGroupMean REAL,
    PeerGroupSD REAL,
    PeerGroupCVPercent REAL,
    PeerGroupCode TEXT,
    Grade TEXT,
    Score REAL,
    EvaluationCriteriaStatisticalCount INTEGER,
    EvaluationCriteriaPI REAL,
    EvaluationCriteriaTarget REAL,
    EvaluationCriteriaLimit REAL,
    EvaluationCriteriaSD REAL,
    EvaluationCriteriaCVPercent REAL,
    EvaluationCriteriaSDI REAL,
    EvaluationCriteriaLowerLimit REAL,
    EvaluationCriteriaUpperLimit REAL
);

CREATE TABLE ReferralLinkage (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    TestTypeId INTEGER REFERENCES TestType(Id),
    SiteId INTEGER REFERENCES Site(Id),
    TestSiteId INTEGER REFERENCES Site(Id)
);

CREATE TABLE TransitTimeOverride (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Site1Id INTEGER REFERENCES Site(Id),
    Site2Id INTEGER REFERENCES Site(Id),
    Time TEXT
);

CREATE TABLE OptimizationRun (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name TEXT,
    Description TEXT,
    Timestamp DATETIME,
    CircuityFactor REAL,
    TransportationSpeed REAL,
    CutOff TEXT,
    HivPrevalencePercent REAL,
    CD4PatientsOnTreatmentTestCount REAL,
    CD4PatientsOnPreTreatmentTestCount REAL,
    CD4UseCapacityConstraint INTEGER,
    ViralLoadPatientsOnTreatmentTestCount REAL,
    ViralLoadPatientsOnPreTreatmentTestCount REAL,
    ViralLoadUseCapacityConstraint INTEGER,
    EIDPregnantWomenTestCount REAL,
    EIDUseCapacityConstraint INTEGER
);

CREATE TABLE OptimizationSite (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name TEXT,
    Code TEXT,
    Latitude REAL,
    Longitude REAL,
    OptimizationRunId INTEGER REFERENCES OptimizationRun(Id)
);

CREATE TABLE OptimizationResult (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    OptimizationRunId INTEGER REFERENCES OptimizationRun(Id),
    SiteId INTEGER REFERENCES OptimizationSite(Id),
    TestSiteId INTEGER REFERENCES OptimizationSite(Id),
    TestType TEXT,
    Distance REAL,
    Time TEXT
);

CREATE TABLE OptimizationTestSitesInfo (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    SiteId INTEGER REFERENCES OptimizationSite(Id),
    TestType TEXT,
    Utilization REAL,
    MaxThroughput INTEGER,
    CurrentThroughput INTEGER,
    OptimizationRunId INTEGER REFERENCES OptimizationRun(Id)
);

CREATE TABLE OptimizationSummary (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    OptimizationRunId INTEGER REFERENCES OptimizationRun(Id),
    TestType TEXT,
    TotalDistance REAL,
    AverageDistance REAL,
    TotalTime TEXT,
    AverageTime TEXT,
    TotalUtilization REAL,
    AverageUtilization REAL,
    Coverage REAL,
    UnassignedSites INTEGER
);

CREATE TABLE Filter (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name TEXT,
    TableName TEXT
);

CREATE TABLE FilterColumn (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    FilterId INTEGER REFERENCES Filter(Id),
    Column TEXT,
    ColumnFilter TEXT
);

-- Map layers: each specific layer table shares its Id with its MapLayer row.

CREATE TABLE MapLayer (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name TEXT,
    IsEnabled INTEGER,
    "Order" INTEGER
);

CREATE TABLE SiteLayerMarker (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    GeometryPath TEXT
);

CREATE TABLE LinkLayerArrow (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    GeometryPath TEXT,
    IsCapInMiddle INTEGER,
    IsDirectionReverted INTEGER
);

CREATE TABLE NetworkLinkMapLayer (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    LineThickness REAL,
    LineColor TEXT,
    ArrowId INTEGER REFERENCES LinkLayerArrow(Id)
);

CREATE TABLE NetworkSiteMapLayer (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    MarkerSize REAL,
    MarkerColor TEXT,
    MarkerId INTEGER REFERENCES SiteLayerMarker(Id),
    ShowSiteNames INTEGER
);

CREATE TABLE SiteMapLayer (
    Id INTEGER PRIMARY KEY REFERENCES MapLayer(Id),
    MarkerSize REAL,
    MarkerColor TEXT,
    MarkerId INTEGER REFERENCES SiteLayerMarker(Id),
    ShowSiteNames INTEGER,
    TestTypeId INTEGER REFERENCES TestType(Id),
    FacilityTypeId INTEGER REFERENCES FacilityType(Id),
    FilterId INTEGER REFERENCES Filter(Id) ON DELETE SET NULL,
    AdditionalFilterTable TEXT,
    AdditionalFilterId INTEGER REFERENCES Filter(Id) ON DELETE SET NULL
);

CREATE TABLE CurrentNetworkMapLayer (
    Id INTEGER PRIMARY KEY REFERENCES MapLayer(Id),
    LinkLayerId INTEGER REFERENCES NetworkLinkMapLayer(Id),
    SiteLayerId INTEGER REFERENCES NetworkSiteMapLayer(Id),
    TestSiteLayerId INTEGER REFERENCES NetworkSiteMapLayer(Id),
    UnassignedSiteLayerId INTEGER REFERENCES NetworkSiteMapLayer(Id),
    FilterId INTEGER REFERENCES Filter(Id) ON DELETE SET NULL,
    TestTypeId INTEGER REFERENCES TestType(Id)
);

CREATE TABLE OptimizationNetworkMapLayer (
    Id INTEGER PRIMARY KEY REFERENCES MapLayer(Id),
    LinkLayerId INTEGER REFERENCES NetworkLinkMapLayer(Id),
    SiteLayerId INTEGER REFERENCES NetworkSiteMapLayer(Id),
    TestSiteLayerId INTEGER REFERENCES NetworkSiteMapLayer(Id),
    UnassignedSiteLayerId INTEGER REFERENCES NetworkSiteMapLayer(Id),
    FilterId INTEGER REFERENCES Filter(Id) ON DELETE SET NULL,
    OptimizationRunId INTEGER REFERENCES OptimizationRun(Id),
    TestType TEXT
);

CREATE TABLE ShapeMapLayer (
    Id INTEGER PRIMARY KEY REFERENCES MapLayer(Id),
    ShapeFilePath TEXT,
    LineThickness REAL,
    LineColor TEXT,
    FillColor TEXT,
    FillOpacity REAL
);

CREATE TABLE HivPatientsDistributionMapLayer (
    Id INTEGER PRIMARY KEY REFERENCES MapLayer(Id),
    PatientsType INTEGER,
    MarkerColor TEXT
);

CREATE TABLE EquipmentUtilizationMapLayer (
    Id INTEGER PRIMARY KEY REFERENCES MapLayer(Id),
    TestTypeId INTEGER REFERENCES TestType(Id)
);

CREATE TABLE EqaPerformanceMapLayer (
    Id INTEGER PRIMARY KEY REFERENCES MapLayer(Id),
    TestTypeId INTEGER REFERENCES TestType(Id)
);

-- Marker shapes in a unit box (circle first: new site layers take the first one).
INSERT INTO SiteLayerMarker (GeometryPath) VALUES ('M 0.5,1 A 0.5,0.5 0 1 0 0.5,0 M 0.5,0 A 0.5,0.5 0 1 0 0.5,1');
INSERT INTO SiteLayerMarker (GeometryPath) VALUES ('M 0,0 L 1,0 L 1,1 L 0,1 Z');
INSERT INTO SiteLayerMarker (GeometryPath) VALUES ('M 0.5,0 L 1,1 L 0,1 Z');
INSERT INTO SiteLayerMarker (GeometryPath) VALUES ('M 0.5,0 L 1,0.5 L 0.5,1 L 0,0.5 Z');

-- Arrow heads drawn pointing up with the tip at the origin; a path ending in Z is filled.
INSERT INTO LinkLayerArrow (GeometryPath, IsCapInMiddle, IsDirectionReverted) VALUES ('M 0,0 L 5,10 L -5,10 Z', 0, 0);
INSERT INTO LinkLayerArrow (GeometryPath, IsCapInMiddle, IsDirectionReverted) VALUES ('M -5,10 L 0,0 L 5,10', 0, 0);
INSERT INTO LinkLayerArrow (GeometryPath, IsCapInMiddle, IsDirectionReverted) VALUES ('M 0,0 L 5,10 L -5,10 Z', 1, 0);
INSERT INTO LinkLayerArrow (GeometryPath, IsCapInMiddle, IsDirectionReverted) VALUES ('M -5,10 L 0,0 L 5,10', 1, 0);

-- The test types that the program names (TestType.IsCD4, IsViralLoad, IsEID).
INSERT INTO TestType (Name) VALUES ('CD4');
INSERT INTO TestType (Name) VALUES ('Viral Load');
INSERT INTO TestType (Name) VALUES ('EID');
