using System;
using System.Collections;

/// <summary>
/// The player's account: the credentials that user/create gives, kept in an encrypted file, and
/// the session that user/login opens.
/// </summary>
public class UserAccount
{
	const string AccountFile = "account.dat";

	[Serializable]
	class Credentials
	{
		public string auth_id;
		public string password;
	}

	bool credentialsRead;
	string authID;
	string pass;

	public string auth_id
	{
		get { ReadCredentials(); return authID; }
	}

	public string password
	{
		get { ReadCredentials(); return pass; }
	}

	public string session { get; private set; }

	public bool IsLoggedIn { get; private set; }

	/// <summary>
	/// Whether credentials are stored, so the player can log in.
	/// </summary>
	public bool IsCreated
	{
		get { return !string.IsNullOrEmpty(auth_id) && !string.IsNullOrEmpty(password); }
	}

	/// <summary>
	/// Keeps the credentials of the user/create reply ("id", "pass").
	/// </summary>
	public void SetNewUserInfo(Hashtable data)
	{
		authID = data["id"] as string;
		pass = data["pass"] as string;
		credentialsRead = true;
		Serializer.SaveEncrypted(AccountFile, new Credentials { auth_id = authID, password = pass });
	}

	/// <summary>
	/// Opens the session of the user/login reply.
	/// </summary>
	public void SetLoginInfo(Hashtable data)
	{
		session = data["session"] as string;
		IsLoggedIn = !string.IsNullOrEmpty(session);
	}

	void ReadCredentials()
	{
		if (credentialsRead)
			return;

		credentialsRead = true;
		Credentials stored = Serializer.LoadEncrypted<Credentials>(AccountFile);
		if (stored != null)
		{
			authID = stored.auth_id;
			pass = stored.password;
		}
	}
}
