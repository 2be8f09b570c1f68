-- Pasa las tablas de carga de cada catalogo a LN69 / LN69B. CLS_ListanegraBAL.OverwriteUpdateOrInsertLN llena,
-- por tabla de carga, la lista de campos (...XML), sus valores de insercion (...DB) y su actualizacion (...UPDATE)
-- segun el layout; CLS_ListanegraDAO.InsertOrUpdateLN reemplaza la fecha de inicio de la descarga y lo ejecuta.
-- Tipo no va en esas listas: en el 69 es parte de la llave (RFC + Tipo) y en el 69B se actualiza aqui.
DECLARE @FECHADESCARGAR DATETIME;
DECLARE @FHA_SAT NVARCHAR(50);
DECLARE @FHA_DOC NVARCHAR(50);
SET @FECHADESCARGAR = @FECHA_ALTA;

-- Lo que no venga en esta descarga queda como no descargado.
UPDATE LN69 SET Descargado = 0;
UPDATE LN69B SET Descargado = 0;

-- Articulo 69: Firmes
SET @FHA_SAT = (SELECT MAX(FHA_CAMBIO_SAT) FROM fileFirmes);
UPDATE ln
SET @fileFirmesUPDATE
FROM LN69 ln INNER JOIN fileFirmes f ON ln.RFC = f.RFC AND ln.Tipo = f.Tipo;
INSERT INTO LN69 (FHA_ALTA, Usuario, Tipo, @fileFirmesXML)
SELECT @FECHADESCARGAR, 'LORVAVEX', F.Tipo, @fileFirmesDB
FROM fileFirmes F
WHERE NOT EXISTS (SELECT 1 FROM LN69 ln WHERE ln.RFC = F.RFC AND ln.Tipo = F.Tipo);

-- Articulo 69: Eliminados (al final, para marcar como eliminados los que ya estaban)
SET @FHA_SAT = (SELECT MAX(FHA_CAMBIO_SAT) FROM fileEliminados);
UPDATE ln
SET @fileEliminadosUPDATE
FROM LN69 ln INNER JOIN fileEliminados f ON ln.RFC = f.RFC AND ln.Tipo = f.Tipo;
INSERT INTO LN69 (FHA_ALTA, Usuario, Tipo, @fileEliminadosXML)
SELECT @FECHADESCARGAR, 'LORVAVEX', F.Tipo, @fileEliminadosDB
FROM fileEliminados F
WHERE NOT EXISTS (SELECT 1 FROM LN69 ln WHERE ln.RFC = F.RFC AND ln.Tipo = F.Tipo);

-- Articulo 69-B: Listado completo (llave RFC; la situacion del contribuyente, Tipo, cambia con el tiempo)
SET @FHA_SAT = (SELECT MAX(FHA_CAMBIO_SAT) FROM fileListado69B);
SET @FHA_DOC = (SELECT MAX(FHA_CAMBIO_DOC) FROM fileListado69B);
UPDATE T1
SET T1.Tipo = T2.Tipo, @fileListado69BUPDATE
FROM LN69B T1 INNER JOIN fileListado69B T2 ON T1.RFC = T2.RFC;
INSERT INTO LN69B (FHA_ALTA, Usuario, Tipo, Eliminado, @fileListado69BXML)
SELECT @FECHADESCARGAR, 'LORVAVEX', F.Tipo, 0, @fileListado69BDB
FROM fileListado69B F
WHERE NOT EXISTS (SELECT 1 FROM LN69B T1 WHERE T1.RFC = F.RFC);

SELECT '' AS ErrMessage;
