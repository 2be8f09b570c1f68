// Stand-in for PROCNASA's process catalogue; the product only creates it.
namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public class CLS_LorvavexProcess_BAL
    {
    }
}
