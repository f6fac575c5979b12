-- The tables of the accounting database that VAT Rate Change reads and writes, with the columns that its SQL names.

Create Table VATRate (ID int, Code varchar(10), Rate decimal(18,2));

Create Table Client (ID int, VATID int, VATCODE varchar(10), VATRATE decimal(18,2));
Create Table DefaultJob (ID int, VATID int, VATCODE varchar(10), VATRATE decimal(18,2));
Create Table Job (ID int, VATID int, VATCODE varchar(10), VATRATE decimal(18,2));
Create Table Supplier (ID int, VATID int, VATCODE varchar(10), VATRATE decimal(18,2));
Create Table RecurringJob (VATID int, VATCODE varchar(10), VATRATE decimal(18,2));
Create Table NominalAnalysis (ID int, DefVATID int);
Create Table WIPAnalysis (ID int, Type varchar(50), VATCode varchar(10), VATRate decimal(18,2));
Create Table ClientMandatory (VATID int);
Create Table JobMandatory (VATID int);
Create Table SupplierMandatory (VATID int);

Create Table RecurringJournal (ID int, TranID int, TranType varchar(50), TranSubType varchar(50), VatRefID int,
	Debit decimal(18,2), Credit decimal(18,2), NetAmount decimal(18,2), VATAmount decimal(18,2), GrossAmount decimal(18,2),
	VATID int, VATCode varchar(10), VATRate decimal(18,2));

Create Table Journal (ID int, TranID int, TranType varchar(50), TranSubType varchar(50), VatRefID int, CostCentreID int,
	ProformaBill varchar(10), AllocAmount decimal(18,2),
	Debit decimal(18,2), Credit decimal(18,2), NetAmount decimal(18,2), VATAmount decimal(18,2), GrossAmount decimal(18,2),
	ConvDebit decimal(18,2), ConvCredit decimal(18,2), ConvNetAmount decimal(18,2), ConvVATAmount decimal(18,2), ConvGrossAmount decimal(18,2),
	VATID int, VATCode varchar(10), VATRate decimal(18,2));

Create Table WIP (ID int, JournalID int, TranType varchar(50), TranSubType varchar(50),
	NetAmount decimal(18,2), VATAmount decimal(18,2), GrossAmount decimal(18,2),
	ConvNetAmount decimal(18,2), ConvVATAmount decimal(18,2), ConvGrossAmount decimal(18,2));
