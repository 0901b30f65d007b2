-- Stands in for the Evolution company database's schema: only the tables and columns EvolutionDBContext reads and updates.

CREATE TABLE Client (
    DCLink int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Account varchar(20) NOT NULL,
    Name varchar(80) NOT NULL DEFAULT '',
    Telephone varchar(25),
    Fax1 varchar(25),
    Fax2 varchar(25),
    Email varchar(100),
    iClassID int,
    iARPriceListNameID int,
    DCBalance float DEFAULT 0,
    Post1 varchar(40),
    Post2 varchar(40),
    Post3 varchar(40),
    Post4 varchar(40),
    Post5 varchar(40),
    Physical1 varchar(40),
    Physical2 varchar(40),
    Physical3 varchar(40),
    Physical4 varchar(40),
    Physical5 varchar(40),
    Client_iBranchID int,
    iAgeingTermID int DEFAULT 0,
    cPassportNumber varchar(50) DEFAULT ''
)
GO

CREATE TABLE CCDetail (
    DebtorLink int NOT NULL PRIMARY KEY,
    TypeofBus varchar(50)
)
GO

CREATE TABLE CliClass (
    IdCliClass int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Description varchar(50),
    CliClass_iBranchID int
)
GO

CREATE TABLE CliDef (
    iDefaultTermID int,
    CliDef_iBranchID int
)
GO

CREATE TABLE Vendor (
    DCLink int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Account varchar(20) NOT NULL,
    Name varchar(80) NOT NULL DEFAULT '',
    Telephone varchar(25),
    Fax1 varchar(25),
    Fax2 varchar(25),
    Email varchar(100),
    iClassID int,
    Post1 varchar(40),
    Post2 varchar(40),
    Post3 varchar(40),
    Post4 varchar(40),
    Post5 varchar(40),
    Physical1 varchar(40),
    Physical2 varchar(40),
    Physical3 varchar(40),
    Physical4 varchar(40),
    Physical5 varchar(40),
    Vendor_iBranchID int,
    iAgeingTermID int DEFAULT 0,
    cPassportNumber varchar(50) DEFAULT '',
    bSourceDocPrint bit DEFAULT 0,
    bSourceDocEmail bit DEFAULT 0
)
GO

CREATE TABLE VenClass (
    idVenClass int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Description varchar(50),
    VenClass_iBranchID int
)
GO

CREATE TABLE VenDef (
    iDefaultTermID int,
    VenDef_iBranchID int
)
GO

CREATE TABLE _etblTerms (
    iTermID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    iTermDescOption int DEFAULT 0,
    iInterval1Days int,
    iInterval2Days int,
    iInterval3Days int,
    iInterval4Days int,
    iInterval5Days int,
    iInterval6Days int
)
GO

CREATE TABLE _rtblUserDict (
    idUserDict int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    cFieldName varchar(50) NOT NULL,
    cTableName varchar(50) NOT NULL,
    iPageIndex int DEFAULT 0,
    iFieldType int DEFAULT 0
)
GO

CREATE TABLE _etblPriceListName (
    IDPriceListName int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    cName varchar(50),
    cDescription varchar(100),
    bDefault bit DEFAULT 0,
    _etblPriceListName_iBranchID int
)
GO

CREATE TABLE _etblPriceListPrices (
    iStockID int NOT NULL,
    iWarehouseID int NOT NULL DEFAULT 0,
    iPriceListNameID int NOT NULL,
    fExclPrice float DEFAULT 0,
    fInclPrice float DEFAULT 0
)
GO

CREATE TABLE StkItem (
    StockLink int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Code varchar(40) NOT NULL,
    Description_1 varchar(100),
    Bar_Code varchar(50),
    ItemActive bit DEFAULT 1,
    ServiceItem bit DEFAULT 0,
    ItemGroup varchar(20),
    SerialItem bit DEFAULT 0,
    WhseItem bit DEFAULT 0,
    StkItem_iBranchID int
)
GO

CREATE TABLE WhseStk (
    WHStockLink int NOT NULL,
    WHWhseID int NOT NULL,
    WHQtyOnHand float DEFAULT 0,
    WHQtyOnPO float DEFAULT 0,
    WHQtyOnSO float DEFAULT 0,
    WHUsePriceDefs bit DEFAULT 0
)
GO

CREATE TABLE WhseMst (
    WhseLink int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Code varchar(20) NOT NULL,
    Name varchar(50),
    WhseMst_iBranchID int
)
GO

CREATE TABLE _rtblAgents (
    idAgents int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    cDisplayName varchar(100),
    bAgentActive bit DEFAULT 1
)
GO

CREATE TABLE _etblPeriod (
    idPeriod int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    dPeriodDate datetime NOT NULL,
    bBlocked bit DEFAULT 0,
    iYearID int
)
GO

CREATE TABLE PeriodPermissions (
    Period int NOT NULL,
    AgentId int NOT NULL,
    Allow bit DEFAULT 1
)
GO

CREATE TABLE TaxRate (
    idTaxRate int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Code varchar(10),
    Description varchar(50),
    TaxRate float DEFAULT 0,
    TaxRate_iBranchID int
)
GO

CREATE TABLE SalesRep (
    idSalesRep int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Code varchar(20) NOT NULL,
    Name varchar(50),
    Method int DEFAULT 1,
    Target1 float DEFAULT 0,
    Target2 float DEFAULT 0,
    Target3 float DEFAULT 0,
    Target4 float DEFAULT 0,
    Target5 float DEFAULT 0,
    Commission1 float DEFAULT 0,
    Commission2 float DEFAULT 0,
    Commission3 float DEFAULT 0,
    Commission4 float DEFAULT 0,
    Commission5 float DEFAULT 0,
    Rep_On_Hold varchar(1) DEFAULT 'N',
    SalesRep_iBranchID int
)
GO

CREATE TABLE Project (
    ProjectLink int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ProjectCode varchar(20) NOT NULL,
    ProjectName varchar(50),
    ProjectDescription varchar(100),
    ActiveProject bit DEFAULT 1,
    Project_iBranchID int
)
GO

CREATE TABLE InvNum (
    AutoIndex int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DocType int NOT NULL,
    DocState int,
    AccountID int NOT NULL,
    OrigDocID int NOT NULL DEFAULT 0,
    InvNumber varchar(50) DEFAULT '',
    OrderNum varchar(50) DEFAULT '',
    ExtOrderNum varchar(50) DEFAULT '',
    OrderDate datetime,
    Address1 varchar(40),
    Address2 varchar(40),
    Address3 varchar(40),
    Address4 varchar(40),
    Address5 varchar(40),
    PAddress1 varchar(40),
    PAddress2 varchar(40),
    PAddress3 varchar(40),
    PAddress4 varchar(40),
    PAddress5 varchar(40),
    Message1 varchar(100),
    Message2 varchar(100),
    Message3 varchar(100),
    DocRepID int,
    ProjectID int,
    InvTotIncl float DEFAULT 0,
    InvTotTax float DEFAULT 0
)
GO

CREATE TABLE _btblInvoiceLines (
    idInvoiceLines int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    iInvoiceId int NOT NULL,
    cDescription varchar(100),
    iStockCodeID int,
    iWarehouseID int,
    fQuantity float DEFAULT 0,
    fUnitPriceIncl float DEFAULT 0,
    fUnitPriceExcl float DEFAULT 0,
    iTaxTypeID int
)
GO
