-- The tables of the E-Journal report, with only the columns that its queries name.
-- Flags are INT, not TINYINT(1), so that the client reads them as numbers, not Boolean.

CREATE TABLE productlevel (
  ProductLevelID INT NOT NULL PRIMARY KEY,
  ProductLevelName VARCHAR(100) NOT NULL,
  IsShop INT NOT NULL DEFAULT 0,
  Deleted INT NOT NULL DEFAULT 0
);

CREATE TABLE staffs (
  StaffID INT NOT NULL PRIMARY KEY,
  StaffRoleID INT NOT NULL
);

CREATE TABLE staffaccess (
  StaffRoleID INT NOT NULL,
  ProductLevelID INT NOT NULL,
  PRIMARY KEY (StaffRoleID, ProductLevelID)
);

CREATE TABLE programpropertyvalue (
  ProgramTypeID INT NOT NULL,
  PropertyID INT NOT NULL,
  KeyID INT NOT NULL,
  PropertyValue INT NOT NULL,
  PRIMARY KEY (ProgramTypeID, PropertyID, KeyID)
);

CREATE TABLE eprintreceipttransactiondetail (
  TransactionID INT NOT NULL,
  ComputerID INT NOT NULL,
  ShopID INT NOT NULL,
  SaleDate DATE NOT NULL,
  ReceiptNumber VARCHAR(50) NOT NULL,
  NoOfReprintBill INT NOT NULL DEFAULT 0,
  IsVoidReceipt INT NOT NULL DEFAULT 0,
  HasFullTaxInvoice INT NOT NULL DEFAULT 0,
  TotalItem INT NOT NULL DEFAULT 0,
  TotalPrice DECIMAL(18,2) NOT NULL DEFAULT 0,
  TotalDiscount DECIMAL(18,2) NOT NULL DEFAULT 0,
  TransactionVAT DECIMAL(18,2) NOT NULL DEFAULT 0,
  GrandTotalPrice DECIMAL(18,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (TransactionID, ComputerID, ShopID)
);

CREATE TABLE orderfulltaxinvoicelink (
  TransactionID INT NOT NULL,
  ComputerID INT NOT NULL,
  ShopID INT NOT NULL,
  FullTaxInvoiceID INT NOT NULL,
  FullTaxInvoiceComputerID INT NOT NULL,
  FullTaxStatus INT NOT NULL,
  PRIMARY KEY (TransactionID, ComputerID, ShopID, FullTaxInvoiceID, FullTaxInvoiceComputerID)
);

-- The full tax invoices of a debug shop.
CREATE TABLE eprintfulltaxinvoicedetail (
  FullTaxInvoiceID INT NOT NULL,
  FullTaxInvoiceComputerID INT NOT NULL,
  ShopID INT NOT NULL,
  FullTaxInvoiceReceiptNumber VARCHAR(50) NOT NULL,
  NoOfReprintBill INT NOT NULL DEFAULT 0,
  PRIMARY KEY (FullTaxInvoiceID, FullTaxInvoiceComputerID, ShopID)
);

-- The full tax invoices of a release shop.
CREATE TABLE ordertransactionfulltaxinvoice (
  FullTaxInvoiceID INT NOT NULL,
  FullTaxInvoiceComputerID INT NOT NULL,
  TransactionID INT NOT NULL,
  ComputerID INT NOT NULL,
  ShopID INT NOT NULL,
  DocType INT NOT NULL,
  CloseComputerID INT NOT NULL,
  ReceiptID INT NOT NULL,
  ReceiptMonth INT NOT NULL,
  ReceiptYear INT NOT NULL,
  NoPrintFullTax INT NOT NULL DEFAULT 0,
  PRIMARY KEY (FullTaxInvoiceID, FullTaxInvoiceComputerID, ShopID)
);

CREATE TABLE documenttype (
  DocumentTypeID INT NOT NULL,
  ComputerID INT NOT NULL,
  ShopID INT NOT NULL,
  LangID INT NOT NULL,
  Deleted INT NOT NULL DEFAULT 0,
  DocumentTypeHeader VARCHAR(20) NOT NULL,
  PRIMARY KEY (DocumentTypeID, ComputerID, ShopID, LangID)
);
