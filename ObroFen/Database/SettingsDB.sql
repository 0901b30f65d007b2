-- The shared settings database (connection string "ObroFenSettings" in Web.config).

CREATE TABLE ZalvoviaClients (
    ClientID varchar(100) NOT NULL PRIMARY KEY,
    ClientSecret varchar(200) NOT NULL
)
GO

CREATE TABLE Parameters (
    ParameterID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    AuthPassword varchar(200) NOT NULL
)
GO

CREATE TABLE ZalvoviaAPIUsers (
    UserID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DeviceID varchar(200) NOT NULL UNIQUE,
    Name varchar(100) NOT NULL DEFAULT '',
    Surname varchar(100) NOT NULL DEFAULT ''
)
GO

CREATE TABLE ZalvoviaDataSets (
    ZalvoviaDataSetID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DataSetCode varchar(50) NOT NULL UNIQUE,
    DataSetName varchar(200) NOT NULL DEFAULT '',
    UsesZalvovia bit NOT NULL DEFAULT 0,
    ZalvoviaClientID int NOT NULL DEFAULT 0,
    ThirdPartyInterface int NOT NULL DEFAULT 0,
    PastelPath varchar(500) NOT NULL DEFAULT '',
    CorrespondencePath varchar(500) NOT NULL DEFAULT '',
    CustomersPageSize int NOT NULL DEFAULT 50,
    SuppliersPageSize int NOT NULL DEFAULT 50,
    ProspectPageSize int NOT NULL DEFAULT 50,
    ServerName varchar(200) NOT NULL DEFAULT '',
    DatabaseName varchar(200) NOT NULL DEFAULT '',
    ServerUser varchar(100) NOT NULL DEFAULT '',
    ServerPass varchar(100) NOT NULL DEFAULT ''
)
GO

CREATE TABLE ZalvoviaAPIUserDataSets (
    UserID int NOT NULL,
    ZalvoviaDataSetID int NOT NULL,
    PRIMARY KEY (UserID, ZalvoviaDataSetID)
)
GO

CREATE TABLE EvoConnInfo (
    EvoConnInfoID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ZalvoviaDataSetID int NOT NULL,
    ServerName varchar(200) NOT NULL DEFAULT '',
    ServerUser varchar(100) NOT NULL DEFAULT '',
    ServerPass varchar(100) NOT NULL DEFAULT '',
    CompanyDBName varchar(200) NOT NULL DEFAULT '',
    UseDefaultEvoCommon bit NOT NULL DEFAULT 1,
    CommonServerName varchar(200) NOT NULL DEFAULT '',
    CommonServerUser varchar(100) NOT NULL DEFAULT '',
    CommonServerPass varchar(100) NOT NULL DEFAULT '',
    CommonDBName varchar(200) NOT NULL DEFAULT '',
    EvoBranchID int NOT NULL DEFAULT 0
)
GO
