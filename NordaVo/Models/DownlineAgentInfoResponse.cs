/*
 * Carries only a count of downline agents.
 */
namespace NordaVo.Models;

public class DownlineAgentInfoResponse
{
    public int DownlineAgentsCount { get; set; }
}
