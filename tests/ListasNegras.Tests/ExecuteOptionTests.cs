/*
 * Checks that ExecuteOption answers OK=false with a fixed message when the command has no third
 * word, or names an unknown option, which the message repeats in brackets.
 */
using LORVAVEX.PROCNASA.BusinessLayer;
using Xunit;

namespace ListasNegras.Tests
{
    public class ExecuteOptionTests
    {
        [Fact]
        public void Sin_opcion_o_con_opcion_desconocida_responde_error()
        {
            var sinOpcion = (CLS_ServerZeroClient.Response)new CLS_Execute().ExecuteOption("", "ServerZero ListasNegras", "");
            Assert.False(sinOpcion.OK);
            Assert.Equal("No se ha especificado la opción a ejecutar", sinOpcion.Description);

            var desconocida = (CLS_ServerZeroClient.Response)new CLS_Execute().ExecuteOption("", "ServerZero ListasNegras XYZ", "");
            Assert.False(desconocida.OK);
            Assert.Equal("La opción especificada [XYZ] no existe", desconocida.Description);
        }
    }
}
