/*
 * Pairs a numeric case ID with a free-text case information string.
 */
namespace NordaVo.Model
{
    public class CaseManagerContactInformation
    {
        public int CaseID { get; set; }
        public string CaseInformation { get; set; }
        
    }
}
