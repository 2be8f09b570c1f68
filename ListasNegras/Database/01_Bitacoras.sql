-- Bitacoras de Listas Negras: registro de acciones (BitacoraLN), versiones de layout del SAT
-- (LayoutVesionLN) y resumen por descarga (ENC_/DET_BitacoraControl_LN).

CREATE TABLE [dbo].[BitacoraLN](
	[CVE_ENC] [numeric](18, 0) IDENTITY(1,1) NOT NULL,
	[FHA_ALTA] [datetime] NOT NULL,
	[Accion] [nvarchar](500) NULL,
	[Articulo] [nvarchar](50) NULL,
	[Catalogo] [nvarchar](200) NULL,
	[Estatus] [nvarchar](20) NULL,
	[Mensaje] [nvarchar](max) NULL
) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY];

CREATE TABLE [dbo].[LayoutVesionLN](
	[num_doc] [numeric](18, 0) IDENTITY(1,1) NOT NULL,
	[FHA_ALTA] [datetime] NOT NULL,
	[Article] [nvarchar](10) NOT NULL,
	[Version] [nvarchar](20) NOT NULL
) ON [PRIMARY];

CREATE TABLE [dbo].[ENC_BitacoraControl_LN](
	[id] [numeric](18, 0) IDENTITY(1,1) NOT NULL,
	[FHA_ALTA] [datetime] NOT NULL,
	[FHA_Inicio] [nvarchar](50) NULL,
	[FHA_Fin] [nvarchar](50) NULL,
	[FHA_CAMBIO_SAT_69] [nvarchar](100) NULL,
	[FHA_CAMBIO_DOC_69] [nvarchar](100) NULL,
	[FHA_CAMBIO_SAT_69B] [nvarchar](100) NULL,
	[FHA_CAMBIO_DOC_69B] [nvarchar](100) NULL
) ON [PRIMARY];

CREATE TABLE [dbo].[DET_BitacoraControl_LN](
	[IdDet] [numeric](18, 0) NOT NULL,
	[ArticuloWS] [nvarchar](5) NOT NULL,
	[TipoWS] [nvarchar](100) NULL,
	[Tot_DescargadoWS] [int] NULL,
	[Tot_EliminadosWS] [int] NULL,
	[GranTotalWS] [int] NULL
) ON [PRIMARY];
