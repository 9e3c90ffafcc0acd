-- The tests' own data set: a debug shop (2) and a release shop (3) that staff 1 may see, and shops that it may not.
DELETE FROM productlevel; DELETE FROM staffs; DELETE FROM staffaccess; DELETE FROM programpropertyvalue;
DELETE FROM eprintreceipttransactiondetail; DELETE FROM orderfulltaxinvoicelink; DELETE FROM eprintfulltaxinvoicedetail;
DELETE FROM ordertransactionfulltaxinvoice; DELETE FROM documenttype;

INSERT INTO productlevel VALUES (1, 'Head Office', 1, 0), (2, 'Debug Shop', 1, 0), (3, 'Release Shop', 1, 0),
  (4, 'Closed Shop', 1, 1), (5, 'Warehouse', 0, 0), (6, 'Other Role Shop', 1, 0);
INSERT INTO staffs VALUES (1, 1), (2, 2);
INSERT INTO staffaccess VALUES (1, 1), (1, 2), (1, 3), (1, 4), (1, 5), (2, 6);
INSERT INTO programpropertyvalue VALUES (4, 1, 2, 5), (4, 1, 3, 2), (4, 1, 6, 1);

-- TransactionID, ComputerID, ShopID, SaleDate, ReceiptNumber, NoOfReprintBill, IsVoidReceipt, HasFullTaxInvoice,
-- TotalItem, TotalPrice, TotalDiscount, TransactionVAT, GrandTotalPrice
INSERT INTO eprintreceipttransactiondetail VALUES
  (101, 1, 2, '2026-01-05', 'D0001', 0, 0, 0, 1, 100, 0, 7, 100),
  (102, 1, 2, '2026-01-06', 'D0002', 2, 0, 1, 2, 200, 20, 12, 180),
  (103, 1, 2, '2026-01-07', 'D0003', 0, 1, 0, 1, 50, 0, 3, 50),
  (104, 1, 2, '2026-02-01', 'D0004', 0, 0, 0, 1, 70, 0, 4, 70),
  (201, 1, 3, '2026-01-10', 'R0001', 1, 0, 1, 1, 300, 0, 21, 300),
  (202, 1, 3, '2026-01-11', 'R0002', 0, 0, 0, 1, 40, 0, 2, 40),
  (203, 1, 3, '2026-01-12', 'R0003', 0, 0, 0, 1, 60, 0, 4, 60),
  (601, 1, 6, '2026-01-08', 'X0001', 0, 0, 0, 1, 10, 0, 1, 10);

INSERT INTO orderfulltaxinvoicelink VALUES (102, 1, 2, 11, 1, 2), (102, 1, 2, 12, 1, 2), (201, 1, 3, 7, 1, 2), (203, 1, 3, 8, 1, 2);
INSERT INTO eprintfulltaxinvoicedetail VALUES (11, 1, 2, 'DF0011', 0), (12, 1, 2, 'DF0012', 1);
INSERT INTO ordertransactionfulltaxinvoice VALUES (7, 1, 201, 1, 3, 9, 1, 7, 1, 2026, 0), (8, 1, 203, 1, 3, 9, 1, 8, 1, 2026, 0);
INSERT INTO documenttype VALUES (9, 1, 0, 2, 0, 'FT'), (9, 1, 0, 1, 0, 'EN');
