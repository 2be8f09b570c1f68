-- Reporte BlackListsNET "Bitacora Empresas x Division": empresas de Minetra Corp con su division y la
-- bitacora de verificacion de listas negras por empresa y articulo (69 / 69B), con datos de ejemplo.

CREATE TABLE [dbo].[EmpresasMinetraCorp](
	[IdEmpresa] [int] NOT NULL PRIMARY KEY,
	[Division] [nvarchar](100) NOT NULL,
	[Empresa] [nvarchar](150) NOT NULL
);

CREATE TABLE [dbo].[BitacoraVerificacionLN](
	[IdEmpresa] [int] NOT NULL,
	[Usuario] [nvarchar](50) NULL,
	[Accion] [nvarchar](100) NULL,
	[Articulo] [nvarchar](5) NOT NULL,
	[Message] [nvarchar](500) NULL,
	[FechaVerificacion] [datetime] NULL,
	[TotalVericacion] [int] NULL,
	[CantidadEncontrados] [int] NULL,
	[CantidadRFCProveedores] [int] NULL,
	[TotalComprobantesProveedores_GDA] [int] NULL,
	[MontoTotalProveedores_GDA] [decimal](18, 2) NULL,
	[TotalComprobantesProveedores_AUD] [int] NULL,
	[MontoTotalProveedores_AUD] [decimal](18, 2) NULL,
	[CantidadRFCClientes] [int] NULL,
	[TotalComprobantesClientes_GDA] [int] NULL,
	[MontoTotalClientes_GDA] [decimal](18, 2) NULL,
	[TotalComprobantesClientes_AUD] [int] NULL,
	[MontoTotalClientes_AUD] [decimal](18, 2) NULL,
	[TotalComprobantes_GDA] [int] NULL,
	[MontoTotalComprobantes_GDA] [decimal](18, 2) NULL,
	[TotalComprobantes_AUD] [int] NULL,
	[MontoTotalComprobantes_AUD] [decimal](18, 2) NULL
);

INSERT INTO [dbo].[EmpresasMinetraCorp] ([IdEmpresa], [Division], [Empresa]) VALUES
(1, N'Minería', N'Minetra Metales SA de CV'),
(2, N'Minería', N'Minetra Carbón SA de CV'),
(3, N'Servicios', N'Minetra Transportes SA de CV'),
(4, N'Servicios', N'Minetra Consultores SC');

INSERT INTO [dbo].[BitacoraVerificacionLN] ([IdEmpresa], [Usuario], [Accion], [Articulo], [Message], [FechaVerificacion], [TotalVericacion], [CantidadEncontrados], [CantidadRFCProveedores], [TotalComprobantesProveedores_GDA], [MontoTotalProveedores_GDA], [TotalComprobantesProveedores_AUD], [MontoTotalProveedores_AUD], [CantidadRFCClientes], [TotalComprobantesClientes_GDA], [MontoTotalClientes_GDA], [TotalComprobantesClientes_AUD], [MontoTotalClientes_AUD], [TotalComprobantes_GDA], [MontoTotalComprobantes_GDA], [TotalComprobantes_AUD], [MontoTotalComprobantes_AUD]) VALUES
(1, N'jperez', N'Verificación mensual', N'69', N'Sin coincidencias', '2024-03-04 09:15:00', 1250, 0, 0, 0, 0.00, 0, 0.00, 0, 0, 0.00, 0, 0.00, 0, 0.00, 0, 0.00),
(1, N'jperez', N'Verificación mensual', N'69', N'Proveedores encontrados en la lista', '2024-04-02 10:05:00', 1310, 2, 2, 14, 185400.50, 12, 170250.00, 0, 0, 0.00, 0, 0.00, 14, 185400.50, 12, 170250.00),
(1, N'mlopez', N'Verificación mensual', N'69B', N'Proveedor en definitivos', '2024-04-02 10:20:00', 1310, 1, 1, 6, 98765.43, 6, 98765.43, 0, 0, 0.00, 0, 0.00, 6, 98765.43, 6, 98765.43),
(2, N'agarcia', N'Verificación manual', N'69', N'Cliente con créditos cancelados', '2024-04-05 12:40:00', 880, 1, 0, 0, 0.00, 0, 0.00, 1, 9, 45210.75, 9, 45210.75, 9, 45210.75, 9, 45210.75),
(2, N'agarcia', N'Verificación manual', N'69B', N'Sin coincidencias', '2024-04-05 12:55:00', 880, 0, 0, 0, 0.00, 0, 0.00, 0, 0, 0.00, 0, 0.00, 0, 0.00, 0, 0.00),
(3, N'rsanchez', N'Verificación mensual', N'69', N'Proveedor no localizado', '2024-04-08 08:30:00', 2045, 3, 2, 21, 312000.00, 20, 305500.25, 1, 4, 18750.00, 4, 18750.00, 25, 330750.00, 24, 324250.25),
(3, N'rsanchez', N'Verificación mensual', N'69B', N'Proveedores presuntos', '2024-04-08 08:45:00', 2045, 2, 2, 11, 154300.80, 11, 154300.80, 0, 0, 0.00, 0, 0.00, 11, 154300.80, 11, 154300.80),
(4, N'lmartinez', N'Verificación mensual', N'69B', N'Cliente desvirtuado', '2024-04-09 16:10:00', 430, 1, 0, 0, 0.00, 0, 0.00, 1, 3, 7600.00, 3, 7600.00, 3, 7600.00, 3, 7600.00);
