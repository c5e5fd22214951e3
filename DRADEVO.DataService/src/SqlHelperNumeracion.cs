/*
 * Builds one T-SQL batch that hands out the next document number from a counter row in
 * NumeracionDocumento keyed by document type, section and terminal, and fills that batch's
 * parameters from a Documento and a numbering mode. The batch flags the row as blocked, reads its
 * number plus one or starts at 1, jumps past the highest number already used in Documento when
 * that candidate is taken, then stores the result and clears the flag, or inserts a new row. It
 * returns the number as a single value, or -1 when any step raises an error. The numbering mode
 * chosen in SetParametrosNumeroDocumento sets which section and terminal values pick the counter
 * and which branch of the collision check runs.
 */
using System.Data.SqlClient;
using System.Text;

using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public static class SqlHelperNumeracion
    {
        public static string GetSelectNumeroDocumento()
        {
            var resultado = new StringBuilder();
            resultado.AppendLine("DECLARE @Numero INT;");
            resultado.AppendLine("DECLARE @ExisteRegistro BIT;");
            resultado.AppendLine("DECLARE @ExisteDocumento BIT;");
            resultado.AppendLine("BEGIN TRY");

            // The flag is set before the read and cleared either by the final UPDATE or in CATCH;
            // a newly inserted row starts with it at 0.
            resultado.AppendLine("UPDATE NumeracionDocumento SET IsBloqueado=1");
            resultado.AppendLine("WHERE TipoDocumento = @TipoDocumento AND IdSeccion=@IdSeccion AND NumeroTerminal = @NumeroTerminal;");
            // With no matching row the SELECT assigns nothing and @Numero stays NULL; COALESCE
            // turns a NULL stored number into 1. A stored 41 gives 42.
            resultado.AppendLine("SELECT @Numero = COALESCE(Numero + 1 ,1) FROM NumeracionDocumento ");
            resultado.AppendLine("WHERE TipoDocumento = @TipoDocumento AND IdSeccion=@IdSeccion AND NumeroTerminal = @NumeroTerminal;");

            resultado.AppendLine("IF ( @Numero IS NULL) ");
            resultado.AppendLine("   BEGIN ");
            resultado.AppendLine("      SET @ExisteRegistro = 0; ");
            resultado.AppendLine("      SET @Numero =1; ");
            resultado.AppendLine("   END ");
            resultado.AppendLine("ELSE SET @ExisteRegistro = 1; ");

            // The three branches match the numbering modes: both zero counts across all non-local
            // documents, a section alone counts within the section, and section plus terminal
            // counts within that terminal. Section 0 with a terminal matches no branch and uses
            // the counter value unchecked.
            resultado.AppendLine("IF ( @IdSeccion = 0  AND @NumeroTerminal = 0)");
            resultado.AppendLine(" BEGIN");
            // The jump happens only when the candidate itself already exists; for example a
            // counter giving 42 where 42 exists and the highest is 57 yields 58.
            resultado.AppendLine("     IF EXISTS ( SELECT Numero FROM Documento WHERE TipoDocumento=@TipoDocumento AND Numero =@Numero AND ModoTraining=@ModoTraining AND IsLocal=0)");
            resultado.AppendLine("        SELECT @Numero = MAX(Numero) + 1 FROM Documento WHERE TipoDocumento=@TipoDocumento AND IsNull(ModoTraining,'False')=@ModoTraining AND IsLocal = 0; ");
            resultado.AppendLine(" END;");
            resultado.AppendLine("IF ( @IdSeccion > 0  AND @NumeroTerminal = 0)");
            resultado.AppendLine(" BEGIN");
            resultado.AppendLine("     IF EXISTS ( SELECT Numero FROM Documento WHERE TipoDocumento=@TipoDocumento AND IdSeccion=@IdSeccion AND Numero =@Numero AND ModoTraining=@ModoTraining AND IsLocal=0 )");
            resultado.AppendLine("         SELECT @Numero = MAX(Numero) + 1 FROM Documento WHERE TipoDocumento=@TipoDocumento AND IdSeccion=@IdSeccion AND IsNull(ModoTraining,'False')=@ModoTraining AND IsLocal=0; ");
            resultado.AppendLine(" END;");
            resultado.AppendLine("IF ( @IdSeccion > 0  AND @NumeroTerminal > 0 )");
            resultado.AppendLine(" BEGIN");
            // Unlike the two branches above, this one does not filter on IsLocal, so local and
            // non-local documents share the check.
            resultado.AppendLine("     IF EXISTS ( SELECT Numero FROM Documento WHERE TipoDocumento=@TipoDocumento AND IdSeccion=@IdSeccion AND NumeroTerminal=@NumeroTerminal AND Numero=@Numero AND ModoTraining=@ModoTraining )");
            resultado.AppendLine("       SELECT @Numero = MAX(Numero) + 1 FROM Documento WHERE TipoDocumento=@TipoDocumento AND IdSeccion=@IdSeccion AND NumeroTerminal=@NumeroTerminal AND IsNull(ModoTraining,'False')=@ModoTraining;");
            resultado.AppendLine(" END;");

            resultado.AppendLine("IF ( @ExisteRegistro = 1 ) ");
            resultado.AppendLine("  UPDATE NumeracionDocumento SET Numero=@Numero, IsBloqueado = 0 ");
            resultado.AppendLine("  WHERE TipoDocumento = @TipoDocumento AND IdSeccion=@IdSeccion AND NumeroTerminal = @NumeroTerminal ");
            resultado.AppendLine("ELSE ");
            resultado.AppendLine("  INSERT INTO NumeracionDocumento ");
            // The VALUES list is positional, so NumeracionDocumento must have exactly these five
            // columns in this order.
            resultado.AppendLine("  VALUES ( @TipoDocumento, @IdSeccion, @NumeroTerminal, @Numero, 0 ); ");

            resultado.AppendLine("SELECT @Numero");

            resultado.AppendLine("END TRY");
            resultado.AppendLine("BEGIN CATCH");
            resultado.AppendLine("   UPDATE NumeracionDocumento SET IsBloqueado = 0");
            resultado.AppendLine("   WHERE TipoDocumento = @TipoDocumento AND IdSeccion=@IdSeccion AND NumeroTerminal = @NumeroTerminal;");
            // Callers must treat -1 as a failed numbering rather than as a document number.
            resultado.AppendLine("   SELECT -1;");
            resultado.AppendLine("END CATCH");
            return resultado.ToString();
        }

        public static void SetParametrosNumeroDocumento(SqlCommand command, Documento documento, short tipoNumeracion)
        {
            command.Parameters.Add(new SqlParameter("@TipoDocumento", System.Data.SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@IdSeccion", System.Data.SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@NumeroTerminal", System.Data.SqlDbType.Int));
            command.Parameters.Add(new SqlParameter("@ModoTraining", System.Data.SqlDbType.Bit));
            // Training documents get a negative type so their counters never share a row with real
            // ones: type 3 becomes -4 and type 0 becomes -1.
            if (documento.ModoTraining)
            {
                command.Parameters["@TipoDocumento"].Value = -(System.Math.Abs(documento.TipoDocumento) + 1);
                command.Parameters["@ModoTraining"].Value = true;
            }
            else
            {
                command.Parameters["@TipoDocumento"].Value = documento.TipoDocumento;
                command.Parameters["@ModoTraining"].Value = false;
            }
            // Local documents always number by their own section and terminal, whatever
            // tipoNumeracion says.
            if (documento.IsLocal)
            {
                command.Parameters["@IdSeccion"].Value = documento.IdSeccion;
                command.Parameters["@NumeroTerminal"].Value = documento.NumeroTerminal;
            }
            else
            {
                // Mode 0 numbers globally, 1 by section and 2 by section and terminal, matching
                // the three branches of the batch.
                switch (tipoNumeracion)
                {
                    case 0:
                        command.Parameters["@IdSeccion"].Value = 0;
                        command.Parameters["@NumeroTerminal"].Value = 0;
                        break;
                    case 1:
                        command.Parameters["@IdSeccion"].Value = documento.IdSeccion;
                        command.Parameters["@NumeroTerminal"].Value = 0;
                        break;
                    case 2:
                         command.Parameters["@IdSeccion"].Value = documento.IdSeccion;
                         command.Parameters["@NumeroTerminal"].Value = documento.NumeroTerminal;
                        break;
                    // Any other mode assigns no value to either parameter.
                    default:
                        break;
                }
            }
        }
    }
}
