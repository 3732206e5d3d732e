/*
 * Defines the token request, a base response with links, and a change-password request.
 * JsonProperty names give the token request snake_case keys such as grant_type and client_id when
 * Newtonsoft serializes it. ChangePasswordRequest has no attributes, so it keeps its own property
 * names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NordaVo.Models;

public class AuthenticationRequest
{
	[JsonProperty("username")]
	public string Username
	{
		get;
		set;
	}

	[JsonProperty("password")]
	public string Password
	{
		get;
		set;
	}

	[JsonProperty("refresh_token")]
	public string RefreshToken
	{
		get;
		set;
	}

	[JsonProperty("grant_type")]
	public string GrantType
	{
		get;
		set;
	}

	[JsonProperty("audience")]
	public string Audience
	{
		get;
		set;
	}

	[JsonProperty("scope")]
	public string Scope
	{
		get;
		set;
	}

	[JsonProperty("realm")]
	public string Realm
	{
		get;
		set;
	}

	[JsonProperty("client_id")]
	public string ClientId
	{
		get;
		set;
	}

	[JsonProperty("client_secret")]
	public string ClientSecret
	{
		get;
		set;
	}
}

/// <summary>
/// Internal, so only this assembly can use it. The "links" array deserializes into Link items, each
/// with rel, href and title.
/// </summary>
internal class BaseResponse
{
	[JsonProperty("name")]
	public string Name
	{
		get;
		set;
	}

	[JsonProperty("links")]
	public List<Link> Links
	{
		get;
		set;
	}
}

public class Link
{
	[JsonProperty("rel")]
	public string Rel
	{
		get;
		set;
	}

	[JsonProperty("href")]
	public string Href
	{
		get;
		set;
	}

	[JsonProperty("title")]
	public string Title
	{
		get;
		set;
	}
}

public class ChangePasswordRequest
{
	public string Username
	{
		get;
		set;
	}

	public string EmailId
	{
		get;
		set;
	}

	public string CurrentPassword
	{
		get;
		set;
	}

	public string NewPassword
	{
		get;
		set;
	}

	public string UserType
	{
		get;
		set;
	}
}
