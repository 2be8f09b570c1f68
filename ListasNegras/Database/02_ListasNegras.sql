-- Listas negras del SAT: LN69 y LN69B (los contribuyentes publicados, que se exportan y consulta el servicio
-- web) y las tablas de carga de cada catalogo de DownloadExcel.xml (una por archivo CSV, con los campos de su
-- layout XML_ART_69.xml / XML_ART_69B.xml), que UpdateOrInsertLN.sql pasa a LN69 / LN69B.

IF OBJECT_ID('LN69') IS NOT NULL DROP TABLE [dbo].[LN69];
IF OBJECT_ID('LN69B') IS NOT NULL DROP TABLE [dbo].[LN69B];
IF OBJECT_ID('fileFirmes') IS NOT NULL DROP TABLE [dbo].[fileFirmes];
IF OBJECT_ID('fileEliminados') IS NOT NULL DROP TABLE [dbo].[fileEliminados];
IF OBJECT_ID('fileListado69B') IS NOT NULL DROP TABLE [dbo].[fileListado69B];

CREATE TABLE [dbo].[LN69](
	[CVE_ENC] [numeric](18, 0) IDENTITY(1,1) NOT NULL,
	[FHA_ALTA] [datetime] NOT NULL,
	[Usuario] [varchar](50) NULL,
	[Tipo] [nvarchar](50) NULL,
	[RFC] [nvarchar](13) NULL,
	[Nombre] [nvarchar](250) NULL,
	[TipoPersona] [nvarchar](20) NULL,
	[FechaIni] [nvarchar](50) NULL,
	[Monto] [nvarchar](50) NULL,
	[FechaInicialCorregida] [datetime] NULL,
	[Descargado] [bit] NULL,
	[Eliminado] [bit] NULL,
	[FechaEliminacion] [datetime] NULL,
	[FHA_CAMBIO] [datetime] NULL,
	[FHA_CAMBIO_SAT] [nvarchar](50) NULL,
	[ValorOriginal] [nvarchar](100) NULL,
	[Warning] [bit] NULL
);

CREATE TABLE [dbo].[LN69B](
	[CVE_ENC] [numeric](18, 0) IDENTITY(1,1) NOT NULL,
	[FHA_ALTA] [datetime] NOT NULL,
	[Usuario] [varchar](50) NULL,
	[RFC] [nvarchar](13) NULL,
	[Nombre] [nvarchar](250) NULL,
	[Tipo] [nvarchar](50) NULL,
	[OficioPresuntoSAT] [nvarchar](150) NULL,
	[fhasatpresunto] [nvarchar](50) NULL,
	[OficioDefinitivoSAT] [nvarchar](150) NULL,
	[FechaSATDefinitivo] [nvarchar](50) NULL,
	[FechaSATPresuntoCorregida] [datetime] NULL,
	[Descargado] [bit] NULL,
	[Eliminado] [bit] NULL,
	[FHA_CAMBIO] [datetime] NULL,
	[FHA_CAMBIO_SAT] [nvarchar](50) NULL,
	[FHA_CAMBIO_DOC] [nvarchar](50) NULL,
	[ValorOriginal] [nvarchar](100) NULL,
	[Warning] [bit] NULL
);

CREATE TABLE [dbo].[fileFirmes](
	[CVE_ENC] [numeric](18, 0) IDENTITY(1,1) NOT NULL,
	[FHA_ALTA] [datetime] NOT NULL,
	[Usuario] [varchar](50) NULL,
	[Tipo] [nvarchar](50) NULL,
	[RFC] [nvarchar](13) NULL,
	[Nombre] [nvarchar](250) NULL,
	[TipoPersona] [nvarchar](20) NULL,
	[FechaIni] [nvarchar](50) NULL,
	[Monto] [nvarchar](50) NULL,
	[FechaInicialCorregida] [datetime] NULL,
	[Descargado] [bit] NULL,
	[Eliminado] [bit] NULL,
	[FechaEliminacion] [datetime] NULL,
	[FHA_CAMBIO] [datetime] NULL,
	[FHA_CAMBIO_SAT] [nvarchar](50) NULL,
	[ValorOriginal] [nvarchar](100) NULL,
	[Warning] [bit] NULL
);

CREATE TABLE [dbo].[fileEliminados](
	[CVE_ENC] [numeric](18, 0) IDENTITY(1,1) NOT NULL,
	[FHA_ALTA] [datetime] NOT NULL,
	[Usuario] [varchar](50) NULL,
	[Tipo] [nvarchar](50) NULL,
	[RFC] [nvarchar](13) NULL,
	[Nombre] [nvarchar](250) NULL,
	[TipoPersona] [nvarchar](20) NULL,
	[FechaIni] [nvarchar](50) NULL,
	[Monto] [nvarchar](50) NULL,
	[FechaInicialCorregida] [datetime] NULL,
	[Descargado] [bit] NULL,
	[Eliminado] [bit] NULL,
	[FechaEliminacion] [datetime] NULL,
	[FHA_CAMBIO] [datetime] NULL,
	[FHA_CAMBIO_SAT] [nvarchar](50) NULL,
	[ValorOriginal] [nvarchar](100) NULL,
	[Warning] [bit] NULL
);

CREATE TABLE [dbo].[fileListado69B](
	[CVE_ENC] [numeric](18, 0) IDENTITY(1,1) NOT NULL,
	[FHA_ALTA] [datetime] NOT NULL,
	[Usuario] [varchar](50) NULL,
	[RFC] [nvarchar](13) NULL,
	[Nombre] [nvarchar](250) NULL,
	[Tipo] [nvarchar](50) NULL,
	[OficioPresuntoSAT] [nvarchar](150) NULL,
	[fhasatpresunto] [nvarchar](50) NULL,
	[OficioDefinitivoSAT] [nvarchar](150) NULL,
	[FechaSATDefinitivo] [nvarchar](50) NULL,
	[FechaSATPresuntoCorregida] [datetime] NULL,
	[Descargado] [bit] NULL,
	[FHA_CAMBIO] [datetime] NULL,
	[FHA_CAMBIO_SAT] [nvarchar](50) NULL,
	[FHA_CAMBIO_DOC] [nvarchar](50) NULL,
	[ValorOriginal] [nvarchar](100) NULL,
	[Warning] [bit] NULL
);
