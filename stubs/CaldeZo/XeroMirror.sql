-- Stands in for the Xero companion's mirror database (a SQL Server database of synced Xero data): only what the
-- code reads. Contacts is read by XeroDBContext (XeroCustomerList/XeroSupplierList and their Relations variants) and by
-- CaldeZo's ContactsTable; the other tables by ContactsTable / ContactGroupsTable. Child rows point at
-- Contacts.ContactID. AddressType: 'POBOX' | 'STREET'; PhoneNumberType: 'PHONE' (or Xero's 'DEFAULT') | 'FAX' | 'MOBILE'.
CREATE TABLE Contacts (
    ContactID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TenantID varchar(50) NOT NULL,
    ContactCode varchar(50) NULL,
    ContactName varchar(255) NULL,
    EmailAddress varchar(255) NULL,
    CustUserDefinedField1 varchar(255) NULL,
    CustUserDefinedField2 varchar(255) NULL,
    CustUserDefinedField3 varchar(255) NULL,
    CustUserDefinedField4 varchar(255) NULL,
    CustUserDefinedField5 varchar(255) NULL,
    SuppUserDefinedField1 varchar(255) NULL,
    SuppUserDefinedField2 varchar(255) NULL,
    SuppUserDefinedField3 varchar(255) NULL,
    SuppUserDefinedField4 varchar(255) NULL,
    SuppUserDefinedField5 varchar(255) NULL
)
GO
CREATE TABLE ContactAddresses (
    ContactAddressID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ContactID int NOT NULL,
    AddressType varchar(10) NOT NULL,
    AddressLine1 varchar(500) NULL,
    AddressLine2 varchar(500) NULL,
    AddressLine3 varchar(500) NULL,
    AddressLine4 varchar(500) NULL,
    City varchar(255) NULL
)
GO
CREATE TABLE ContactPhoneNumbers (
    ContactPhoneNumberID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ContactID int NOT NULL,
    PhoneNumberType varchar(10) NOT NULL,
    CountryCode varchar(20) NULL,
    AreaCode varchar(10) NULL,
    PhoneNumber varchar(50) NULL
)
GO
CREATE TABLE ContactGroups (
    ContactGroupID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TenantID varchar(50) NOT NULL,
    XeroContactGroupID varchar(50) NOT NULL,
    GroupName varchar(255) NULL
)
GO
CREATE TABLE ContactGroupLinks (
    ContactGroupLinkID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ContactID int NOT NULL,
    XeroContactGroupID varchar(50) NOT NULL
)
GO
