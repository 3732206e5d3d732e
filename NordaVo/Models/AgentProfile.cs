/*
 * Describes an agent's profile: lists of agent, agency and global IDs, affiliation and role
 * strings, feature switches as bools, and nested personal details, addresses, contacts and
 * recognition-program entries. Every member is a plain auto-property with no logic, so any list or
 * nested object stays null unless the deserializer or caller sets it.
 */
using System.Collections.Generic;

namespace NordaVo.Models;

public class AgentProfileResponse
{
	public List<string> ActiveAgentNumbers
	{
		get;
		set;
	}

	public List<string> TerminatedAgentNumbers
	{
		get;
		set;
	}

	public List<string> PrincipalAgentNumbers
	{
		get;
		set;
	}

	public List<string> EsiRepAgentNumbers
	{
		get;
		set;
	}

	public List<string> ElevatedAgentNumbers
	{
		get;
		set;
	}

	public List<string> AgencyNumbers
	{
		get;
		set;
	}

	public List<string> ActiveGlobalAgentId
	{
		get;
		set;
	}

	public List<string> PayrollGlobalAgentId
	{
		get;
		set;
	}

	public string ElevatedGlobalAgentId
	{
		get;
		set;
	}

	/// <summary>
	/// Unlike the list-typed number sets above, BaseShopNumbers is a single string, and so is
	/// DownlineAgentNumbers. Splitting either one into separate numbers is left to the consumer.
	/// </summary>
	public string BaseShopNumbers
	{
		get;
		set;
	}

	public List<string> CorpFedId
	{
		get;
		set;
	}

	/// <summary>
	/// MenuRuleIds is the only integer list in this class.
	/// </summary>
	public List<int> MenuRuleIds
	{
		get;
		set;
	}

	public string DownlineAgentNumbers
	{
		get;
		set;
	}

	public string Contract
	{
		get;
		set;
	}

	public string PrimaryAffiliation
	{
		get;
		set;
	}

	public string SecondaryAffiliation
	{
		get;
		set;
	}

	public string DistributionChannel
	{
		get;
		set;
	}

	public bool IsDiamondClubUser
	{
		get;
		set;
	}

	public bool AccessToOnBase
	{
		get;
		set;
	}

	public bool IsCiEnabled
	{
		get;
		set;
	}

	public bool IncentiveFlag
	{
		get;
		set;
	}

	public bool HasCommissions
	{
		get;
		set;
	}

	public bool HideCashBonus
	{
		get;
		set;
	}

	public bool IsCelltrustEnabled
	{
		get;
		set;
	}

	public string ElevatedAgentRole
	{
		get;
		set;
	}

	public string WebRole
	{
		get;
		set;
	}

	public string UserName
	{
		get;
		set;
	}

	/// <summary>
	/// Dates in these models are strings: ContactReviewDate, DateOfBirth, RecCreatedDate, StartDate
	/// and EndDate. No parsing or validation happens on binding, and each keeps whatever format the
	/// source sends.
	/// </summary>
	public string ContactReviewDate
	{
		get;
		set;
	}

	public PersonalDetails ProfileInfo
	{
		get;
		set;
	}

	public List<Address> Addresses
	{
		get;
		set;
	}

	public List<Contact> Contacts
	{
		get;
		set;
	}

	public List<RecognitionProgram> RecognitionUsers
	{
		get;
		set;
	}
}

public class PersonalDetails
{
	public string AgentProfileId
	{
		get;
		set;
	}

	public string FirstName
	{
		get;
		set;
	}

	public string LastName
	{
		get;
		set;
	}

	public string NamePrfx
	{
		get;
		set;
	}

	public string NameSuffix
	{
		get;
		set;
	}

	public string FullName
	{
		get;
		set;
	}

	public string MiddleInitial
	{
		get;
		set;
	}

	public string MiddleName
	{
		get;
		set;
	}

	public string PreferredName
	{
		get;
		set;
	}

	public string Ssn
	{
		get;
		set;
	}

	public string DateOfBirth
	{
		get;
		set;
	}

	public string RecCreatedDate
	{
		get;
		set;
	}
}

/// <summary>
/// One recognition-program entry for a user: the program's ID and name plus a start and end date,
/// both held as strings.
/// </summary>
public class RecognitionProgram
{
	public string UserId
	{
		get;
		set;
	}

	public int RecogProgramId
	{
		get;
		set;
	}

	public string RecogProgram
	{
		get;
		set;
	}

	public string StartDate
	{
		get;
		set;
	}

	public string EndDate
	{
		get;
		set;
	}
}
