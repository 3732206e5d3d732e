/*
 * Pairs an agent name with a share, with Percentage kept as text.
 */
namespace NordaVo.Models;

public class ParticipatingAgent
{
	public string AgentName { get; set; }

	public string Percentage { get; set; }
}
