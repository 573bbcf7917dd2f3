-- Stand-in for the host program's database: the tables that dnData's Db maps, for SQL Server.
CREATE TABLE kunden (
    Id INT IDENTITY PRIMARY KEY,
    kdnummer INT NOT NULL,
    kdmankey INT NOT NULL,
    kdrating NVARCHAR(50) NULL
);

CREATE TABLE kundenrating (
    Id INT IDENTITY PRIMARY KEY,
    MandantenNr INT NOT NULL,
    ZeitraumTage INT NOT NULL,
    StartWert DECIMAL(18, 2) NOT NULL,
    EndWert DECIMAL(18, 2) NOT NULL,
    TypeAppelation INT NOT NULL,
    RatingName NVARCHAR(50) NULL
);

CREATE TABLE rechnungen (
    Id INT IDENTITY PRIMARY KEY,
    KundenNr INT NOT NULL,
    MandantenNr INT NOT NULL,
    BearbeiterStorno INT NOT NULL,
    BelegTyp NVARCHAR(10) NULL,
    GarantieKz NVARCHAR(10) NULL,
    Waehrung NVARCHAR(10) NULL,
    NettoPreis DECIMAL(18, 2) NOT NULL,
    EkPreis DECIMAL(18, 2) NOT NULL,
    EkPreis2 DECIMAL(18, 2) NOT NULL,
    Kurs DECIMAL(18, 6) NOT NULL,
    Einheit DECIMAL(18, 6) NOT NULL,
    Datum DATETIME NULL
);
