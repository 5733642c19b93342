using System.Collections.Generic;

/// <summary>
/// Codes and kinds shared by the server calls and their replies.
/// </summary>
public static class ApiConstants
{
	/// <summary>
	/// Result of a request: the server's "res" code, or a check of the client's that failed.
	/// Success is read under several names; all of them are 0.
	/// </summary>
	public enum RequestErrors
	{
		NO_ERROR = 0,
		OK = 0,
		None = 0,
		NONE = 0,
		Success = 0,
		RecvMsg = 0,

		NO_RESULT_DATA = -1,
		NO_JSON_DATA = -2,
		NO_TIME_DATA = -3,
		MASTER_DATA_VERSION = -4,

		NO_SESSION = 1001,
		INVALID_UUID = 1002,
		LOGIN_FAILED = 1003,
	}

	public enum ObjectTypes
	{
		Card = 1,
		Gadget = 2,
		Item = 3,
		Stone = 4,
		Ticket = 5,
	}

	/// <summary>
	/// None is index 0 of the element colour and sprite tables; the elements follow from 1.
	/// </summary>
	public enum CardElements
	{
		None = 0,
		Fire,
		Water,
		Wind,
		Light,
		Dark,
	}

	public enum CardTypes
	{
		None = 0,
		Attack,
		Defense,
		Speed,
		Technique,
	}

	/// <summary>
	/// Server result codes that are written to the error log when they come back.
	/// </summary>
	public static readonly List<RequestErrors> ErrorToLogs = new List<RequestErrors>()
	{
		RequestErrors.NO_SESSION,
		RequestErrors.INVALID_UUID,
		RequestErrors.LOGIN_FAILED,
	};

	/// <summary>
	/// Requests whose reply is not checked against the loaded master data version.
	/// </summary>
	public static readonly List<string> IgnoreMasterDataUpdateURLs = new List<string>()
	{
		"user/create",
	};

	/// <summary>
	/// Request and reply bodies are MessagePack when true, JSON otherwise.
	/// </summary>
	public static bool UseMsgPack = false;
}
