/*
 * Nests ArticleType, the choice between the 69 and 69B lists.
 */
namespace LORVAVEX.MINETRA.Satelites.ListasNegras.Core.EntityObjects
{
    public class CLS_Enums_Info
    {
        public enum ArticleType { Art69, Art69B }
    }
}
