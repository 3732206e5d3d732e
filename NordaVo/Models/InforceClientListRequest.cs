/*
 * A client search carrying a query string and a client-name search flag.
 */
namespace NordaVo.Models;

public class InforceClientListRequest
{
    public string QueryParam { get; set; }

    public bool IsClientnameSearch { get; set; }
}
