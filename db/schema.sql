-- Schema of the invoice program's database (MariaDB, reached through the SQL Server stand-in).
-- Column orders matter: the form reads tblIMS_CompanyPerson and tblSTORE_SellFacturesDetails by position.

CREATE TABLE tblIMS_Users (
    iId INT NOT NULL PRIMARY KEY,
    chUserName VARCHAR(100),
    chPassword VARCHAR(100)
);

CREATE TABLE tblIMS_CompanyPerson (
    iId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    bIsCompany BOOLEAN,
    chName VARCHAR(255),
    chFamily VARCHAR(255),
    chFatherName VARCHAR(255),
    chNationalCode VARCHAR(50),
    chEconomicCode VARCHAR(50),
    chPostalCode VARCHAR(50),
    chTel VARCHAR(100),
    chTel2 VARCHAR(100),
    chFax VARCHAR(100),
    chEmail VARCHAR(255),
    chWebsite VARCHAR(255),
    chCity VARCHAR(100),
    chProvince VARCHAR(100),
    chCountry VARCHAR(100),
    chJob VARCHAR(255),
    chContactPerson VARCHAR(255),
    chMobile VARCHAR(100),
    chMobile2 VARCHAR(100),
    chAccountNO VARCHAR(100),
    chComments TEXT,
    chAddress TEXT
);

-- iPId: a requester (a company or person); iCPId: a company or person allowed for that requester.
CREATE TABLE tblIMS_Quarantine (
    iId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    iPId INT NOT NULL,
    iCPId INT NOT NULL
);

CREATE TABLE tblIMS_GroupComponentProduct (
    iId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    chName VARCHAR(255)
);

CREATE TABLE tblSTORE_iniFactures (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    FactureName VARCHAR(50),
    SellerName VARCHAR(255),
    LastNO VARCHAR(50)
);

CREATE TABLE tblSTORE_DynamicNameLogo (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    CompanyName VARCHAR(255),
    Address TEXT,
    Logo LONGBLOB
);

CREATE TABLE tblSTORE_DynamicNameLogoDetails (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ParentID INT NOT NULL,
    Tel VARCHAR(100),
    CONSTRAINT FK_tblSTORE_DynamicNameLogoDetails_tblSTORE_DynamicNameLogo FOREIGN KEY (ParentID) REFERENCES tblSTORE_DynamicNameLogo (ID)
);

CREATE TABLE tblSTORE_DynamicComments (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Title VARCHAR(255),
    Comment TEXT
);

CREATE TABLE tblSTORE_SellFacture (
    FormID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    FactureNO DECIMAL(18,0),
    IsPre BOOLEAN,
    IsDone BOOLEAN,
    IsDeleted BOOLEAN,
    Title VARCHAR(100),
    FormDate DATETIME,
    CreatorName VARCHAR(100),
    CreationDate DATETIME,
    LastEditorName VARCHAR(100),
    LastEditDate DATETIME,
    SellerName VARCHAR(255),
    SellerTel VARCHAR(100),
    RequesterID INT,
    RequesterName VARCHAR(255),
    PurchaserCPID INT,
    Discount VARCHAR(50),
    DiscountComment VARCHAR(255),
    Discount2 VARCHAR(50),
    DiscountComment2 VARCHAR(255),
    Discount3 VARCHAR(50),
    DiscountComment3 VARCHAR(255),
    TotalPrice DECIMAL(18,0),
    Comments TEXT,
    DynamicCommentIDs VARCHAR(255)
);

CREATE TABLE tblSTORE_BuyFacture LIKE tblSTORE_SellFacture;

CREATE TABLE tblSTORE_SellFacturesDetails (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ParentFactureID INT NOT NULL,
    HasSerial BOOLEAN,
    StuffID INT,
    StuffSerialNO VARCHAR(100),
    StuffName VARCHAR(255),
    StuffCount INT,
    StuffComments VARCHAR(255),
    StuffDamaged BOOLEAN,
    StuffPrice DECIMAL(18,0),
    StuffRetCount INT,
    StuffDiscount VARCHAR(50),
    StuffWarranty INT,
    StoreID INT,
    StoreName VARCHAR(255),
    ShelfID INT,
    ShelfName VARCHAR(255),
    CONSTRAINT FK_tblSTORE_SellFacturesDetails_tblSTORE_SellFacture FOREIGN KEY (ParentFactureID) REFERENCES tblSTORE_SellFacture (FormID)
);
