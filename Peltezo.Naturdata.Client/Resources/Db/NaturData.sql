-- Local activity database: one table per entity of the NaturData model, plus DbChanges (change scripts already run).
CREATE TABLE IF NOT EXISTS [ActivityCommitHistory] (
  [ID] uniqueidentifier NOT NULL PRIMARY KEY,
  [ActivityLocalId] uniqueidentifier NOT NULL,
  [ActivityId] int NOT NULL,
  [CommittedAt] datetime NOT NULL,
  [ErrorMessage] nvarchar
);
CREATE TABLE IF NOT EXISTS [AktBSACSStruktur] (
  [ID] uniqueidentifier NOT NULL PRIMARY KEY,
  [AktID] int NOT NULL,
  [CalculatedAt] datetime NOT NULL,
  [BiologicalStatusIndex] float,
  [StructuralIndex] float,
  [SpeciesIndex] float,
  [TotalSpecies] int,
  [ProblemSpecies] int,
  [SensitiveSpecies] int,
  [HighlySensitiveSpecies] int,
  [TotalIndicatorSpecies] int,
  [LocalActivityID] uniqueidentifier NOT NULL
);
CREATE TABLE IF NOT EXISTS [AktivitetKvittering] (
  [AktivitetsID] int NOT NULL,
  [ResultActor] nvarchar,
  [ResultDetail] nvarchar,
  [ResultKode] int NOT NULL,
  [ResultReason] nvarchar,
  [LocalActivityID] uniqueidentifier NOT NULL,
  [ID] uniqueidentifier NOT NULL PRIMARY KEY
);
CREATE TABLE IF NOT EXISTS [AktivitetStruktur] (
  [AktivitetsID] int NOT NULL,
  [AktivitetDefinitionID] int NOT NULL,
  [BemaerkningTekst] nvarchar,
  [DefinitionVersionID] int NOT NULL,
  [ForaeldreAktivitetID] int,
  [FortroligIndikator] bit NOT NULL,
  [JournalID] nvarchar,
  [MyndighedsKode] int NOT NULL,
  [OprettetAfNavn] nvarchar,
  [ProgramAktivitetNavn] nvarchar,
  [ProgramKodeID] int NOT NULL,
  [ProgramNavn] nvarchar NOT NULL,
  [SidstOpdateret] datetime,
  [SidstRettetAfNavn] nvarchar,
  [SlutDatoTid] datetime,
  [StartDatoTid] datetime NOT NULL,
  [StatusKode] int NOT NULL,
  [LokalitetID] int NOT NULL,
  [CompletionIndicator] bit NOT NULL,
  [ID] uniqueidentifier NOT NULL PRIMARY KEY,
  [LocalLokalitetID] uniqueidentifier NOT NULL,
  [LocalGUID] uniqueidentifier NOT NULL,
  [UpdatedAt] datetime,
  [PurposeId] int,
  [SourceAktId] int,
  [IsAlternative] bit
);
CREATE TABLE IF NOT EXISTS [ArtReg16PointsStruktur] (
  [ArtID] int NOT NULL,
  [ArtRegTypeID] int,
  [RegDefID] int NOT NULL,
  [RegID] int NOT NULL,
  [DelAktivitetID] int NOT NULL,
  [LocalDelActivityID] uniqueidentifier NOT NULL,
  [ID] uniqueidentifier NOT NULL PRIMARY KEY,
  [Points] nvarchar,
  [TemporaryIncompleted] bit NOT NULL,
  [SortOrder] int
);
CREATE TABLE IF NOT EXISTS [ArtRegStruktur] (
  [ArealKodeID] int,
  [ArtID] int NOT NULL,
  [ArtRegTypeID] int,
  [HyppighedKode] int,
  [HyppighedMaal] int,
  [RegDefID] int NOT NULL,
  [RegID] int NOT NULL,
  [DelAktivitetID] int NOT NULL,
  [LocalDelActivityID] uniqueidentifier NOT NULL,
  [ID] uniqueidentifier NOT NULL PRIMARY KEY,
  [TemporaryIncompleted] bit NOT NULL
);
CREATE TABLE IF NOT EXISTS [DelAktBSACSStruktur] (
  [ID] uniqueidentifier NOT NULL PRIMARY KEY,
  [DelAktID] int NOT NULL,
  [CalculatedAt] datetime NOT NULL,
  [SpeciesIndex] float,
  [TotalSpecies] int,
  [ProblemSpecies] int,
  [SensitiveSpecies] int,
  [HighlySensitiveSpecies] int,
  [TotalIndicatorSpecies] int,
  [LocalDelActivityID] uniqueidentifier NOT NULL
);
CREATE TABLE IF NOT EXISTS [DelAktivitetStruktur] (
  [DelAktivitetID] int NOT NULL,
  [BemaerkningTekst] nvarchar,
  [DelAktivitetDefID] int NOT NULL,
  [DelAktivitetNavn] nvarchar,
  [AktivitetsID] int NOT NULL,
  [LokalitetID] int,
  [CompletionIndicator] bit NOT NULL,
  [ID] uniqueidentifier NOT NULL PRIMARY KEY,
  [LocalActivityID] uniqueidentifier NOT NULL,
  [LocalLokaltitetID] uniqueidentifier,
  [Order] int NOT NULL,
  [IsIgnoreLocationRequired] bit NOT NULL
);
CREATE TABLE IF NOT EXISTS [DokumentStruktur] (
  [ID] uniqueidentifier NOT NULL PRIMARY KEY,
  [DokumentID] int NOT NULL,
  [BeskrivelseTekst] nvarchar,
  [FilDatoTid] datetime,
  [FilTypeNavn] nvarchar NOT NULL,
  [TitleNavn] nvarchar NOT NULL,
  [URLTest] nvarchar NOT NULL,
  [AktivitetsID] int NOT NULL,
  [LocalActivityID] uniqueidentifier NOT NULL,
  [LocalPathFile] nvarchar,
  [LocationID] int,
  [LocalLocationID] uniqueidentifier
);
CREATE TABLE IF NOT EXISTS [ForaeldreAktivitetStruktur] (
  [ID] uniqueidentifier NOT NULL PRIMARY KEY,
  [ActivityId] int,
  [ProgramId] int,
  [ProgramName] nvarchar,
  [LocalLocationId] uniqueidentifier,
  [LocalActivityId] uniqueidentifier NOT NULL
);
CREATE TABLE IF NOT EXISTS [InventoerStruktur] (
  [InventoerID] int NOT NULL,
  [Efternavn] nvarchar,
  [Email] nvarchar,
  [Fornavn] nvarchar,
  [Telefon] nvarchar,
  [VistNavn] nvarchar,
  [AktivitetsID] int NOT NULL,
  [ID] uniqueidentifier NOT NULL PRIMARY KEY,
  [LocalActivityID] uniqueidentifier NOT NULL
);
CREATE TABLE IF NOT EXISTS [KodeRegStruktur] (
  [KodeID] int NOT NULL,
  [RegDefID] int NOT NULL,
  [RegID] int NOT NULL,
  [DelAktivitetID] int NOT NULL,
  [LocalDelActivityID] uniqueidentifier NOT NULL,
  [ID] uniqueidentifier NOT NULL PRIMARY KEY
);
CREATE TABLE IF NOT EXISTS [LokalitetMainAreaStruktur] (
  [ID] uniqueidentifier NOT NULL PRIMARY KEY,
  [LocalLokalitetID] uniqueidentifier NOT NULL,
  [LokalitetID] int NOT NULL,
  [MainAreaID] int NOT NULL,
  [Name] nvarchar,
  [PercentageOverlap] float NOT NULL,
  [Type] int NOT NULL,
  [UsageType] int
);
CREATE TABLE IF NOT EXISTS [LokalitetStruktur] (
  [ID] uniqueidentifier NOT NULL PRIMARY KEY,
  [LokalitetID] int NOT NULL,
  [Name] nvarchar,
  [ObjectId] uniqueidentifier NOT NULL,
  [ShapeWkt] nvarchar,
  [SRId] int,
  [GeomType] int NOT NULL
);
CREATE TABLE IF NOT EXISTS [Message] (
  [Id] int NOT NULL PRIMARY KEY,
  [Subject] nvarchar NOT NULL,
  [Content] nvarchar NOT NULL,
  [StartDate] datetime,
  [EndDate] datetime,
  [UpdatedDate] datetime NOT NULL,
  [Read] bit NOT NULL
);
CREATE TABLE IF NOT EXISTS [NatTypRegStruktur] (
  [NaturTypeDaekningProcent] int NOT NULL,
  [NaturTypeID] int NOT NULL,
  [RegDefID] int NOT NULL,
  [RegID] int NOT NULL,
  [DelAktivitetID] int NOT NULL,
  [LocalDelActivityID] uniqueidentifier NOT NULL,
  [ID] uniqueidentifier NOT NULL PRIMARY KEY
);
CREATE TABLE IF NOT EXISTS [NumRegStruktur] (
  [RegDefID] int NOT NULL,
  [RegID] int NOT NULL,
  [VaerdiMaal] float NOT NULL,
  [DelAktivitetID] int NOT NULL,
  [LocalDelActivityID] uniqueidentifier NOT NULL,
  [ID] uniqueidentifier NOT NULL PRIMARY KEY
);
CREATE TABLE IF NOT EXISTS [TekstRegStruktur] (
  [RegDefID] int NOT NULL,
  [RegID] int NOT NULL,
  [VaerdiTekst] nvarchar NOT NULL,
  [DelAktivitetID] int NOT NULL,
  [LocalDelActivityID] uniqueidentifier NOT NULL,
  [ID] uniqueidentifier NOT NULL PRIMARY KEY
);
CREATE TABLE IF NOT EXISTS [UnderAktivitetStruktur] (
  [ID] uniqueidentifier NOT NULL PRIMARY KEY,
  [AktivitetsID] int NOT NULL,
  [LocalActivityID] uniqueidentifier NOT NULL,
  [UnderActivityId] int NOT NULL,
  [ProgramId] int NOT NULL,
  [StatusId] int NOT NULL,
  [StartDateTime] datetime NOT NULL,
  [StedObjectId] uniqueidentifier NOT NULL,
  [LocalUnderActivityID] uniqueidentifier,
  [StedNavn] nvarchar,
  [StedNr] nvarchar
);
CREATE INDEX IF NOT EXISTS [IX_FK_AktivitetStruktur_0] ON [AktivitetStruktur] ([LocalLokalitetID]);
CREATE INDEX IF NOT EXISTS [IX_FK_DelAktivitetStruktur_0] ON [DelAktivitetStruktur] ([LocalActivityID]);
CREATE INDEX IF NOT EXISTS [IX_FK_DelAktivitetStruktur_1] ON [DelAktivitetStruktur] ([LocalLokaltitetID]);
CREATE INDEX IF NOT EXISTS [IX_FK_DokumentStruktur_1] ON [DokumentStruktur] ([LocalActivityID]);
CREATE INDEX IF NOT EXISTS [IX_FK_DokumentStruktur_0] ON [DokumentStruktur] ([LocalLocationID]);
CREATE INDEX IF NOT EXISTS [IX_FK_ForaeldreAktivitetStruktur_0] ON [ForaeldreAktivitetStruktur] ([LocalActivityId]);
CREATE INDEX IF NOT EXISTS [IX_FK_ForaeldreAktivitetStruktur_1] ON [ForaeldreAktivitetStruktur] ([LocalLocationId]);
CREATE INDEX IF NOT EXISTS [IX_FK_InventoerStruktur_0] ON [InventoerStruktur] ([LocalActivityID]);
CREATE INDEX IF NOT EXISTS [IX_FK_UnderAktivitetStruktur_0] ON [UnderAktivitetStruktur] ([LocalActivityID]);
CREATE INDEX IF NOT EXISTS [IX_FK_UnderAktivitetStruktur_1] ON [UnderAktivitetStruktur] ([LocalUnderActivityID]);
CREATE INDEX IF NOT EXISTS [IX_FK_AktBSACSStruktur_AktivitetStruktur_0] ON [AktBSACSStruktur] ([LocalActivityID]);
CREATE INDEX IF NOT EXISTS [IX_FK_LokalitetMainAreaStruktur_0] ON [LokalitetMainAreaStruktur] ([LocalLokalitetID]);
CREATE INDEX IF NOT EXISTS [IX_FK_KodeRegStruktur_0] ON [KodeRegStruktur] ([LocalDelActivityID]);
CREATE INDEX IF NOT EXISTS [IX_FK_NumRegStruktur_0] ON [NumRegStruktur] ([LocalDelActivityID]);
CREATE INDEX IF NOT EXISTS [IX_FK_TekstRegStruktur_0] ON [TekstRegStruktur] ([LocalDelActivityID]);
CREATE INDEX IF NOT EXISTS [IX_FK_NatTypRegStruktur_0] ON [NatTypRegStruktur] ([LocalDelActivityID]);
CREATE INDEX IF NOT EXISTS [IX_FK_ArtRegStruktur_0] ON [ArtRegStruktur] ([LocalDelActivityID]);
CREATE INDEX IF NOT EXISTS [IX_FK_ArtReg16PointsStruktur_0] ON [ArtReg16PointsStruktur] ([LocalDelActivityID]);
CREATE INDEX IF NOT EXISTS [IX_FK_DelAktBSACSStruktur_DelAktivitetStruktur_0] ON [DelAktBSACSStruktur] ([LocalDelActivityID]);
CREATE TABLE IF NOT EXISTS [DbChanges] (
  [ExecutedScriptFile] nvarchar NOT NULL PRIMARY KEY
);
