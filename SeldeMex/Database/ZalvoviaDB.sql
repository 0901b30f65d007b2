-- The dataset database of one Zalvovia dataset (one such database per dataset).
-- The start command and the tests create it through the SQL Server stand-in.

-- Property

CREATE TABLE Branch (
    ID int NOT NULL PRIMARY KEY,
    City varchar(100),
    Country varchar(100),
    Colour int NOT NULL DEFAULT 0,
    GenderAllowed int NOT NULL DEFAULT 0
)
GO

CREATE TABLE Item (
    Code varchar(50) NOT NULL PRIMARY KEY,
    Description varchar(255),
    Branch int NOT NULL DEFAULT 0,
    [Type] varchar(50),
    ShowOnGrid bit NOT NULL DEFAULT 0,
    CommunalType int NOT NULL DEFAULT 0,
    SnagListPropertyCategoryID int NOT NULL DEFAULT 0,
    GenderAllowed int NOT NULL DEFAULT 0,
    BillingOnly bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE ItemDetailsProperty (
    Code varchar(50) NOT NULL PRIMARY KEY,
    FloorSpace float NOT NULL DEFAULT 0
)
GO

CREATE TABLE Bookings (
    BookingNumber int NOT NULL PRIMARY KEY,
    ItemCode varchar(50),
    ItemPrice money NOT NULL DEFAULT 0,
    RequestedCategory varchar(50),
    Status varchar(10),
    OrderNum varchar(50),
    ExpiryDate datetime,
    StaffCode varchar(50),
    ClientCode varchar(50),
    ClientDescription varchar(255),
    ArrivalDate datetime,
    ArrivalTime datetime,
    DepartureDate datetime,
    DepartureTime datetime,
    ArrivalMode varchar(50),
    ArrivalNotes varchar(max),
    GeneralNotes varchar(max),
    CreationTimestamp datetime,
    GroupNumber int NOT NULL DEFAULT 0,
    RateCode varchar(50),
    QtyMain money NOT NULL DEFAULT 0,
    ActualMain varchar(50),
    DPercentage int NOT NULL DEFAULT 0,
    DAmount money NOT NULL DEFAULT 0,
    DDateRaised varchar(50),
    DDateApplied varchar(50),
    DDatePaid varchar(50),
    DCCCNumber varchar(50),
    DPaymentType varchar(50),
    DCCType varchar(50),
    DCCExpDate varchar(50),
    CVVNum varchar(50),
    Invoiced bit NOT NULL DEFAULT 0,
    InvoiceNum varchar(50),
    DurationCharged int NOT NULL DEFAULT 0,
    KMOut int NOT NULL DEFAULT 0,
    KMIn int NOT NULL DEFAULT 0,
    KMFree int NOT NULL DEFAULT 0,
    Remarks varchar(max),
    DeliveryAddress1 varchar(255),
    DeliveryAddress2 varchar(255),
    DeliveryAddress3 varchar(255),
    DeliveryAddress4 varchar(255),
    DeliveryAddress5 varchar(255),
    AgentCode varchar(50),
    Excess money NOT NULL DEFAULT 0,
    ARStandardPremium money NOT NULL DEFAULT 0,
    ARStandardAmount money NOT NULL DEFAULT 0,
    ARSuperPremium money NOT NULL DEFAULT 0,
    ARSuperAmount money NOT NULL DEFAULT 0,
    Driver1Desc varchar(255),
    Driver2Desc varchar(255),
    Driver3Desc varchar(255),
    Driver1IDNum varchar(50),
    Driver2IDNum varchar(50),
    Driver3IDNum varchar(50),
    Driver1Passport varchar(50),
    Driver2Passport varchar(50),
    Driver3Passport varchar(50),
    UseQtyPrice bit NOT NULL DEFAULT 0,
    SubhireNum int NOT NULL DEFAULT 0,
    UserDefined1 varchar(255),
    UserDefined2 varchar(255),
    Category varchar(50),
    ARRental money NOT NULL DEFAULT 0,
    ARInsurance money NOT NULL DEFAULT 0,
    ARContract money NOT NULL DEFAULT 0,
    Driver1Licence varchar(50),
    Driver2Licence varchar(50),
    Driver3Licence varchar(50),
    ReplacedBy int NOT NULL DEFAULT 0,
    ContractID int NOT NULL DEFAULT 0,
    RANumber int NOT NULL DEFAULT 0,
    ETA datetime,
    FuelUsed int NOT NULL DEFAULT 0,
    Discount money NOT NULL DEFAULT 0,
    DiscountPerc int NOT NULL DEFAULT 0,
    LastModified datetime,
    SHItemDescription varchar(255),
    CreditNoteNum varchar(50),
    MunicipalCostsTotal money NOT NULL DEFAULT 0,
    MunicipalInvNum varchar(50),
    StartBranchID int DEFAULT 0,
    EndBranchID int DEFAULT 0,
    Driver1LicenseExpDate datetime,
    Driver2LicenseExpDate datetime,
    Driver3LicenseExpDate datetime,
    Driver1Address1 varchar(255),
    Driver1Address2 varchar(255),
    Driver2Address1 varchar(255),
    Driver2Address2 varchar(255),
    Driver3Address1 varchar(255),
    Driver3Address2 varchar(255),
    AgentNotes varchar(max),
    AgentFinancialNotes varchar(max),
    AgentCommission money DEFAULT 0,
    ReserveAmount money DEFAULT 0,
    NoticePeriodPaid bit NOT NULL DEFAULT 0,
    FixedCommAmount money NOT NULL DEFAULT 0,
    CommissionType int NOT NULL DEFAULT 0,
    NumberOfAdults int NOT NULL DEFAULT 0,
    NumberOfChildren int NOT NULL DEFAULT 0,
    FixedCommPerc money NOT NULL DEFAULT 0,
    RefundableChargesUpdated bit NOT NULL DEFAULT 0,
    RefundableChargesInvNum varchar(50),
    PriceCalculation int NOT NULL DEFAULT 0,
    JobId int NOT NULL DEFAULT 0,
    DateChargeFrom datetime,
    DateChargeTo datetime,
    DownDays int NOT NULL DEFAULT 0,
    UseDepBankGuarantee bit NOT NULL DEFAULT 0,
    TaxPerc money NOT NULL DEFAULT 0,
    OldTaxSystem bit NOT NULL DEFAULT 0,
    TaxCode int NOT NULL DEFAULT 0
)
GO

CREATE TABLE Contracts (
    Id int NOT NULL PRIMARY KEY,
    CustomerCode varchar(50),
    DateStart datetime,
    DateEnd datetime,
    ReservationsMade bit NOT NULL DEFAULT 0,
    Cancelled bit NOT NULL DEFAULT 0,
    PaymentDay int NOT NULL DEFAULT 0,
    Completed bit NOT NULL DEFAULT 0,
    ContractMonths int NOT NULL DEFAULT 0,
    ContractType int NOT NULL DEFAULT 0,
    LastAppliedCommissionPerc money NOT NULL DEFAULT 0,
    OrderNum varchar(50),
    UseDepBankGuarantee bit NOT NULL DEFAULT 0,
    Comments varchar(max),
    TaxPerc money NOT NULL DEFAULT 0,
    AgentCode varchar(50)
)
GO

CREATE TABLE ContractItems (
    ContractID int NOT NULL DEFAULT 0,
    ItemCode varchar(50),
    InitialAmount money NOT NULL DEFAULT 0,
    SubhireInitialAmount money NOT NULL DEFAULT 0,
    SubhireEscPerc money NOT NULL DEFAULT 0,
    SubhireEscMonth int NOT NULL DEFAULT 0,
    EscMonth int NOT NULL DEFAULT 0,
    EscPerc money NOT NULL DEFAULT 0,
    EscYearStart int DEFAULT 0,
    MarketRelatedAmount money NOT NULL DEFAULT 0,
    StandardAmount money NOT NULL DEFAULT 0,
    Floorspace money NOT NULL DEFAULT 0,
    YearlyEsc bit NOT NULL DEFAULT 0,
    SubhireYearlyEsc bit NOT NULL DEFAULT 0,
    MConEscBase money NOT NULL DEFAULT 0
)
GO

CREATE TABLE ContractDeposits (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ContractID int NOT NULL DEFAULT 0,
    Amount money NOT NULL DEFAULT 0,
    AmountPaid money NOT NULL DEFAULT 0,
    Raised bit NOT NULL DEFAULT 0,
    DateRaised datetime,
    Applied bit NOT NULL DEFAULT 0,
    Refunded bit NOT NULL DEFAULT 0,
    DateCompleted datetime,
    DateDue datetime,
    ForfeitAmount money DEFAULT 0,
    ForfeitPerc money DEFAULT 0,
    TakeOnAmount money DEFAULT 0,
    InvNum varchar(50),
    OriginalAmt money NOT NULL DEFAULT 0
)
GO

CREATE TABLE Rates (
    Code varchar(50) NOT NULL PRIMARY KEY,
    Description varchar(255),
    Rate float NOT NULL DEFAULT 0,
    AllowTax bit NOT NULL DEFAULT 0,
    TaxCode int NOT NULL DEFAULT 0,
    ReportGroup int
)
GO

CREATE TABLE RateReportGroups (
    ID int NOT NULL PRIMARY KEY,
    ZalvoviaID int NOT NULL DEFAULT 0,
    Description varchar(255)
)
GO

CREATE TABLE ReservationAdditionalCosts (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ReservationNum int NOT NULL DEFAULT 0,
    [Type] int NOT NULL DEFAULT 0,
    RateCode varchar(50),
    Qty float NOT NULL DEFAULT 0,
    ExclCharge float NOT NULL DEFAULT 0,
    InclCharge float NOT NULL DEFAULT 0,
    Remarks varchar(max),
    OldTaxSystem bit NOT NULL DEFAULT 0,
    TaxPerc float NOT NULL DEFAULT 0,
    TaxCode int NOT NULL DEFAULT 0
)
GO

CREATE TABLE Parameter (
    TaxAllow bit NOT NULL DEFAULT 0,
    TaxPercentage float NOT NULL DEFAULT 0
)
GO

CREATE TABLE MobileAppDefCustFilters (
    MobileAppDefCustFilterID int NOT NULL PRIMARY KEY,
    CustFilterType int NOT NULL DEFAULT 0,
    IsEnabled bit NOT NULL DEFAULT 0,
    FilterValues varchar(max)
)
GO

CREATE TABLE MobileAppDefSuppFilters (
    MobileAppDefSuppFilterID int NOT NULL PRIMARY KEY,
    SuppFilterType int NOT NULL DEFAULT 0,
    IsEnabled bit NOT NULL DEFAULT 0,
    FilterValues varchar(max)
)
GO

CREATE TABLE Parts (
    PartCode int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Description varchar(255)
)
GO

CREATE TABLE TypeDamage (
    TypeCode int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Description varchar(255)
)
GO

CREATE TABLE MaintenanceLocations (
    Id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Location varchar(255),
    LocationTypeId int NOT NULL DEFAULT 0
)
GO

CREATE TABLE Damages (
    Number int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DamageID int NOT NULL DEFAULT 0,
    TypeOfDamage int NOT NULL DEFAULT 0,
    PartDamaged int NOT NULL DEFAULT 0,
    [Date] date,
    Repaired bit NOT NULL DEFAULT 0,
    Xcoordinate int NOT NULL DEFAULT 0,
    YCoordinate int NOT NULL DEFAULT 0,
    Rate varchar(50),
    ReservationNum int NOT NULL DEFAULT 0,
    BillStatus int DEFAULT 0,
    Description varchar(max),
    RecordedTime datetime,
    PicWhere int NOT NULL DEFAULT 0,
    Importance int NOT NULL DEFAULT 0,
    Category int NOT NULL DEFAULT 0,
    LocationOneId int NOT NULL DEFAULT 0,
    LocationTwoId int NOT NULL DEFAULT 0,
    EntryVacant bit NOT NULL DEFAULT 0,
    DamageGUID varchar(100),
    Layout int NOT NULL DEFAULT 0,
    SubLayout int NOT NULL DEFAULT 0
)
GO

CREATE TABLE DamagesVacant (
    DamageNumber int NOT NULL DEFAULT 0,
    ItemCode varchar(50),
    BillResNum int
)
GO

CREATE TABLE DamageLogs (
    DamageNumber int NOT NULL DEFAULT 0
)
GO

CREATE TABLE DamagePhotos (
    DamagePhotoID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DamageGUID varchar(100),
    [FileName] varchar(500),
    ImageData varbinary(max)
)
GO

CREATE TABLE WorkOrderHeader (
    Number int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Date] date,
    SupplierID varchar(50),
    ItemID varchar(50),
    InvNum varchar(50) DEFAULT '',
    Source varchar(50),
    PNNum varchar(50) DEFAULT '',
    InvDate datetime,
    ServiceQuality int NOT NULL DEFAULT 0,
    DueDate datetime,
    Comeback bit NOT NULL DEFAULT 0,
    Remarks varchar(max),
    CompletedDate datetime,
    CompletedTime datetime,
    WOSuppNotes varchar(max),
    ProjectCode varchar(50),
    TaxPerc money NOT NULL DEFAULT 0,
    OldTaxSystem bit NOT NULL DEFAULT 0,
    TaxCode int NOT NULL DEFAULT 0,
    XeroInvoiced bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE WorkOrderLines (
    WorkOrderCode int NOT NULL DEFAULT 0,
    DamageID int NOT NULL DEFAULT 0,
    Cost money NOT NULL DEFAULT 0,
    OldTaxSystem bit NOT NULL DEFAULT 0,
    TaxPerc money NOT NULL DEFAULT 0,
    TaxCode int NOT NULL DEFAULT 0
)
GO

CREATE TABLE TempWorkOrderHeader (
    Number int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Date] date,
    SupplierID varchar(50),
    ItemID varchar(50),
    InvNum varchar(50) DEFAULT '',
    Source varchar(50),
    PNNum varchar(50) DEFAULT '',
    InvDate datetime,
    ServiceQuality int NOT NULL DEFAULT 0,
    DueDate datetime,
    Comeback bit NOT NULL DEFAULT 0,
    Remarks varchar(max),
    CompletedDate datetime,
    CompletedTime datetime,
    WOSuppNotes varchar(max),
    ProjectCode varchar(50),
    TaxPerc money NOT NULL DEFAULT 0,
    OldTaxSystem bit NOT NULL DEFAULT 0,
    TaxCode int NOT NULL DEFAULT 0,
    EmailStatus int NOT NULL DEFAULT 0,
    EmailError varchar(max),
    CreatedTimeStamp datetime,
    OriginalWONumber int NOT NULL DEFAULT 0
)
GO

CREATE TABLE TempWorkOrderLines (
    TempWorkOrderCode int NOT NULL DEFAULT 0,
    DamageNumber int NOT NULL DEFAULT 0,
    DamageID int NOT NULL DEFAULT 0,
    TypeOfDamage int NOT NULL DEFAULT 0,
    PartDamaged int NOT NULL DEFAULT 0,
    Rate varchar(50),
    ReservationNum int NOT NULL DEFAULT 0,
    BillStatus int NOT NULL DEFAULT 0,
    Description varchar(max),
    Importance int NOT NULL DEFAULT 0,
    Category int NOT NULL DEFAULT 0,
    LocationOneID int NOT NULL DEFAULT 0,
    LocationTwoID int NOT NULL DEFAULT 0,
    Cost money NOT NULL DEFAULT 0,
    OldTaxSystem bit NOT NULL DEFAULT 0,
    TaxPerc money NOT NULL DEFAULT 0,
    TaxCode int NOT NULL DEFAULT 0
)
GO

CREATE TABLE SnagListPropertyCategories (
    ID int NOT NULL PRIMARY KEY,
    CategoryName varchar(255),
    SLLayoutID int NOT NULL DEFAULT 0
)
GO

CREATE TABLE SnagListLayouts (
    SLLayoutID int NOT NULL PRIMARY KEY,
    HeaderText varchar(max),
    OptionOneTitle varchar(255),
    OptionTwoTitle varchar(255)
)
GO

CREATE TABLE SnagListAreas (
    SLAreaID int NOT NULL PRIMARY KEY,
    AreaTitle varchar(255),
    SLLayoutID int NOT NULL DEFAULT 0
)
GO

CREATE TABLE SnagListAreaItems (
    SLAItemID int NOT NULL PRIMARY KEY,
    ItemTitle varchar(255),
    SLAreaID int NOT NULL DEFAULT 0
)
GO

CREATE TABLE SnagListInspectionHeader (
    SnagListInspectionID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SnagListLayoutID int NOT NULL DEFAULT 0,
    ContractID int NOT NULL DEFAULT 0,
    BookingNumber int NOT NULL DEFAULT 0,
    HeaderText varchar(max),
    OptionOneTitle varchar(255),
    OptionTwoTitle varchar(255),
    DateCreated datetime,
    DateLastUpdated datetime,
    DateSigned datetime,
    Completed bit NOT NULL DEFAULT 0,
    ItemCode varchar(50)
)
GO

CREATE TABLE SnagListInspectionLines (
    SnagListInspectionLineID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SnagListInspectionID int NOT NULL DEFAULT 0,
    LineType int NOT NULL DEFAULT 0,
    AreaID int NOT NULL DEFAULT 0,
    AreaItemID int NOT NULL DEFAULT 0,
    LineNumber int NOT NULL DEFAULT 0,
    LineText varchar(max),
    OptionSelected int NOT NULL DEFAULT 0,
    Remarks varchar(max),
    DamageNumber int NOT NULL DEFAULT 0
)
GO

-- Customers and suppliers

CREATE TABLE CustomerCategories (
    Code int NOT NULL PRIMARY KEY,
    Description varchar(255)
)
GO

CREATE TABLE SupplierCategories (
    Code varchar(50) NOT NULL PRIMARY KEY,
    Description varchar(255)
)
GO

CREATE TABLE CustomerMaster (
    [Number] varchar(50) NOT NULL PRIMARY KEY,
    Description varchar(255),
    Address1 varchar(255),
    Address2 varchar(255),
    Address3 varchar(255),
    Address4 varchar(255),
    Address5 varchar(255),
    DAddress1 varchar(255),
    DAddress2 varchar(255),
    DAddress3 varchar(255),
    DAddress4 varchar(255),
    DAddress5 varchar(255),
    CellPhone varchar(50),
    Telephone varchar(50),
    Fax varchar(50),
    Email varchar(255),
    Category int NOT NULL DEFAULT 0,
    ExemptRef varchar(50) DEFAULT '',
    UserDefined1 varchar(255) DEFAULT '',
    UserDefined2 varchar(255) DEFAULT '',
    UserDefined3 varchar(255) DEFAULT '',
    UserDefined4 varchar(255) DEFAULT '',
    UserDefined5 varchar(255) DEFAULT ''
)
GO

CREATE TABLE CustomerDetails (
    CustCode varchar(50) NOT NULL PRIMARY KEY,
    IsInactive bit NOT NULL DEFAULT 0,
    DefaultPersonID int NOT NULL DEFAULT 0,
    AccessSuspended bit NOT NULL DEFAULT 0,
    PaymentReferenceNumber varchar(50),
    ContractMonthStartDay int NOT NULL DEFAULT 0,
    IdNumber varchar(50),
    FirstContactDate datetime,
    FirstContactUserId int NOT NULL DEFAULT 0,
    Website varchar(255),
    LocationWWW varchar(500),
    LocationPath varchar(500),
    Category int NOT NULL DEFAULT 0,
    EmailSMSOption int NOT NULL DEFAULT 0,
    FlagedUser varchar(100),
    FlagPriority int DEFAULT 0,
    Coordinates varchar(100),
    CustFlagStageID int DEFAULT 0,
    CustFlagStageIDMulti varchar(255)
)
GO

CREATE TABLE CorporateCustomer (
    ClientCode varchar(50) NOT NULL PRIMARY KEY
)
GO

CREATE TABLE CustomerMonthlyBillingDetails (
    [Number] varchar(50) NOT NULL PRIMARY KEY
)
GO

CREATE TABLE CustomerTaxRef (
    [Number] varchar(50) NOT NULL PRIMARY KEY,
    RefNum varchar(50)
)
GO

CREATE TABLE SupplierMaster (
    [Number] varchar(50) NOT NULL PRIMARY KEY,
    Description varchar(255),
    Address1 varchar(255),
    Address2 varchar(255),
    Address3 varchar(255),
    Address4 varchar(255),
    Address5 varchar(255),
    DeliveryAddress1 varchar(255),
    DeliveryAddress2 varchar(255),
    DeliveryAddress3 varchar(255),
    DeliveryAddress4 varchar(255),
    DeliveryAddress5 varchar(255),
    Telephone varchar(50),
    CellPhone varchar(50),
    Fax varchar(50),
    Email varchar(255),
    Category int NOT NULL DEFAULT 0,
    UserDefined1 varchar(255) DEFAULT '',
    UserDefined2 varchar(255) DEFAULT '',
    UserDefined3 varchar(255) DEFAULT '',
    UserDefined4 varchar(255) DEFAULT '',
    UserDefined5 varchar(255) DEFAULT ''
)
GO

CREATE TABLE SupplierDetails (
    Code varchar(50),
    [Type] int NOT NULL DEFAULT 0,
    LinkedCust varchar(50),
    LinkedSupp varchar(50),
    UseTax bit NOT NULL DEFAULT 0,
    TaxNumber varchar(50),
    SuppCode varchar(50),
    Website varchar(255),
    LocationWWW varchar(500),
    LocationPath varchar(500),
    Category int NOT NULL DEFAULT 0,
    EmailSMSOption int NOT NULL DEFAULT 0,
    FlagedUser varchar(100),
    FlagPriority int DEFAULT 0,
    Coordinates varchar(100),
    SuppFlagStageID int DEFAULT 0,
    SuppFlagStageIDMulti varchar(255),
    IsInactive bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE SupplierCategoriesServices (
    SuppCode varchar(50),
    CategoryCode varchar(50),
    ServiceCode varchar(50)
)
GO

-- Relations

CREATE TABLE Users (
    Id int NOT NULL PRIMARY KEY,
    Username varchar(50),
    Name varchar(100),
    Surname varchar(100)
)
GO

CREATE TABLE ProspectCategories (
    Code int NOT NULL PRIMARY KEY,
    Description varchar(255)
)
GO

CREATE TABLE ProspectMaster (
    [Number] varchar(50) NOT NULL PRIMARY KEY,
    Description varchar(255),
    Address1 varchar(255),
    Address2 varchar(255),
    Address3 varchar(255),
    Address4 varchar(255),
    Address5 varchar(255),
    DAddress1 varchar(255),
    DAddress2 varchar(255),
    DAddress3 varchar(255),
    DAddress4 varchar(255),
    DAddress5 varchar(255),
    CellPhone varchar(50),
    Telephone varchar(50),
    Fax varchar(50),
    Email varchar(255),
    Category int NOT NULL DEFAULT 0
)
GO

CREATE TABLE ProspectDetails (
    ProspCode varchar(50) NOT NULL PRIMARY KEY,
    IdNumber varchar(50),
    FirstContactDate datetime,
    FirstContactUserId int NOT NULL DEFAULT 0,
    Website varchar(255),
    LocationWWW varchar(500),
    LocationPath varchar(500),
    Category int DEFAULT 0,
    EmailSMSOption int NOT NULL DEFAULT 0,
    Unsubscribe bit NOT NULL DEFAULT 0,
    FlagedUser varchar(100),
    FlagPriority int DEFAULT 0,
    Coordinates varchar(100),
    ProspFlagStageID int DEFAULT 0,
    ProspFlagStageIDMulti varchar(255),
    IsInactive bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE AdditionalEmail (
    [Number] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Email varchar(255),
    Person varchar(255),
    Position varchar(255),
    Cust bit NOT NULL DEFAULT 0,
    LinkCode varchar(50),
    Cell varchar(50),
    Remarks varchar(max),
    [Default] bit NOT NULL DEFAULT 0,
    IdNumber varchar(50),
    Telephone varchar(50),
    Fax varchar(50),
    SendEmail bit NOT NULL DEFAULT 0,
    Address1 varchar(255),
    Address2 varchar(255),
    Address3 varchar(255),
    Address4 varchar(255),
    Address5 varchar(255)
)
GO

CREATE TABLE AdditionalEmailProspects (
    [Number] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Email varchar(255),
    Person varchar(255),
    Position varchar(255),
    ProspCode varchar(50),
    Cell varchar(50),
    Remarks varchar(max),
    [Default] bit NOT NULL DEFAULT 0,
    IdNumber varchar(50),
    Telephone varchar(50),
    Fax varchar(50),
    SendEmail bit NOT NULL DEFAULT 0,
    Address1 varchar(255),
    Address2 varchar(255),
    Address3 varchar(255),
    Address4 varchar(255),
    Address5 varchar(255)
)
GO

CREATE TABLE Correspondence (
    [Number] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Date] date,
    [Time] datetime,
    [Type] varchar(50),
    [Subject] varchar(255),
    CustomerId varchar(50),
    SupplierId varchar(50),
    Employee varchar(100),
    [FileName] varchar(500),
    [Read] bit NOT NULL DEFAULT 0,
    RequestedBy varchar(100),
    FlagedUser varchar(100),
    FlagPriority int DEFAULT 0,
    FlaggedItemId varchar(50),
    IsText bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE ProspectCorrespondence (
    [Number] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Date] date,
    [Time] datetime,
    [Type] varchar(50),
    [Subject] varchar(255),
    ProspCode varchar(50),
    Employee varchar(100),
    [FileName] varchar(500),
    [Read] bit NOT NULL DEFAULT 0,
    RequestedBy varchar(100),
    FlagedUser varchar(100),
    FlagPriority int DEFAULT 0,
    FlaggedItemId varchar(50),
    IsText bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE Schedule (
    Code int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Description varchar(max),
    [Date] date,
    Start bit NOT NULL DEFAULT 0,
    Cell varchar(50),
    Contact varchar(255),
    CustSupp varchar(255),
    Tel varchar(50),
    UserId int NOT NULL DEFAULT 0,
    CorNumber int NOT NULL DEFAULT 0,
    TimeStart datetime,
    TimeEnd datetime,
    Originated varchar(100),
    WorkDoneBy varchar(100),
    [FileName] varchar(500),
    RequestedBy varchar(100),
    LinkedToProspect bit NOT NULL DEFAULT 0,
    [Subject] varchar(255),
    Status varchar(50),
    BeforeOption varchar(50),
    BeforeQuantity int NOT NULL DEFAULT 0,
    RepeatOption varchar(50),
    RepeatQuantity int NOT NULL DEFAULT 0,
    CompletedNoteInFile bit NOT NULL DEFAULT 0,
    CompletedNote varchar(max),
    TaskDueDate date,
    TaskDateStarted date,
    TaskDateCompleted date,
    CreatedTimeStamp datetime,
    UpdatedTimeStamp datetime
)
GO

CREATE TABLE StatusSetup (
    Id int NOT NULL PRIMARY KEY,
    Description varchar(255)
)
GO

CREATE TABLE SupplierStatusSetup (
    Id int NOT NULL PRIMARY KEY,
    Description varchar(255)
)
GO

CREATE TABLE ProspectStatusSetup (
    Id int NOT NULL PRIMARY KEY,
    Description varchar(255)
)
GO

CREATE TABLE Status (
    Id int NOT NULL PRIMARY KEY,
    Status varchar(255),
    Color int NOT NULL DEFAULT 0,
    StatusDescNum int NOT NULL DEFAULT 0
)
GO

CREATE TABLE SupplierStatus (
    Id int NOT NULL PRIMARY KEY,
    Status varchar(255),
    Color int NOT NULL DEFAULT 0,
    StatusDescNum int NOT NULL DEFAULT 0
)
GO

CREATE TABLE ProspectStatus (
    Id int NOT NULL PRIMARY KEY,
    Status varchar(255),
    Color int NOT NULL DEFAULT 0,
    StatusDescNum int NOT NULL DEFAULT 0
)
GO

CREATE TABLE CustSuppStatus (
    Code varchar(50),
    SortOrder int NOT NULL DEFAULT 0,
    Status int NOT NULL DEFAULT 0,
    [Default] bit NOT NULL DEFAULT 0,
    Cust bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE ProspStatusLinks (
    Code varchar(50),
    SortOrder int NOT NULL DEFAULT 0,
    Status int NOT NULL DEFAULT 0,
    [Default] bit NOT NULL DEFAULT 0
)
GO

CREATE TABLE CustomerLocation (
    Code int NOT NULL PRIMARY KEY,
    Description varchar(255),
    LocationType int NOT NULL DEFAULT 0
)
GO

CREATE TABLE SupplierLocation (
    Code int NOT NULL PRIMARY KEY,
    Description varchar(255),
    LocationType int NOT NULL DEFAULT 0
)
GO

CREATE TABLE ProspectLocation (
    Code int NOT NULL PRIMARY KEY,
    Description varchar(255),
    LocationType int NOT NULL DEFAULT 0
)
GO

CREATE TABLE ItemLocation (
    Code int NOT NULL PRIMARY KEY,
    ItemCode varchar(50),
    ItemType varchar(20),
    LocationOne int NOT NULL DEFAULT 0,
    LocationTwo int NOT NULL DEFAULT 0
)
GO

CREATE TABLE ItemCountryLocation (
    ItemCode varchar(50),
    ItemType varchar(20)
)
GO

CREATE TABLE ProspConversionLogs (
    ConversionOpID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SourceProspCode varchar(50),
    DestPersonCode varchar(50),
    DestPersonType int NOT NULL DEFAULT 0,
    OperationTimeStamp datetime,
    UserID int NOT NULL DEFAULT 0
)
GO

CREATE TABLE ProspConversionCorrLogs (
    ConversionOpID int NOT NULL DEFAULT 0,
    SourceProspCorrID int NOT NULL DEFAULT 0,
    DestCorrID int NOT NULL DEFAULT 0,
    [Date] datetime,
    [Time] datetime,
    [Type] varchar(50),
    [Subject] varchar(255),
    ProspCode varchar(50),
    Employee varchar(100),
    [FileName] varchar(500),
    [Read] bit NOT NULL DEFAULT 0,
    RequestedBy varchar(100),
    FlagedUser varchar(100),
    FlagPriority int DEFAULT 0,
    FlaggedItemId varchar(50),
    IsText bit NOT NULL DEFAULT 0,
    FileBackupSuccess bit NOT NULL DEFAULT 0,
    FileTransferSuccess bit NOT NULL DEFAULT 0
)
GO

-- Third-party interface settings

CREATE TABLE PastelEvoSettings (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ServerName varchar(255),
    ServerUser varchar(255),
    ServerPass varchar(255),
    EvolutionDBName varchar(255),
    UseDefaultEvoCommon bit NOT NULL DEFAULT 0,
    CommonServerName varchar(255),
    CommonServerUser varchar(255),
    CommonServerPass varchar(255),
    CommonDBName varchar(255),
    EvoBranchID int NOT NULL DEFAULT 0
)
GO

CREATE TABLE XeroSettings (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ServerName varchar(255),
    ServerUser varchar(255),
    ServerPass varchar(255),
    DatabaseName varchar(255),
    XeroAPIClientID varchar(255),
    XeroTenantID varchar(255),
    XeroTenantName varchar(255)
)
GO
