/*
 * Reads string custom properties from a Photon player under three keys and falls back to a default
 * when a key is absent. The player info value is JSON that is decoded into a Hashtable and loaded
 * into a new PlayerInfoModel.
 */
using UnityEngine;
using System.Collections;
using Models;
using ExitGames.Client.Photon;
using HTTP;


public static class PhotonPlayerExtension
{
    public const string KEY_NickName = "KEY_NICKNAME";
    public const string KEY_API_ViewID = "KEY_VIEW_ID";
    public const string KEY_PlayerInfo = "KEY_PLAYERINFO";

    static string GetProperty(this PhotonPlayer player, string key, string defaultValue)
    {
        string propValue = string.Empty;
        if (player.customProperties.ContainsKey(key)) {
            // Direct cast, so a non-string value stored under the key throws InvalidCastException.
            propValue = (string)player.customProperties[key];
        } else {
            propValue = defaultValue;
        }

        return propValue;
    }

    public static string GetNickName(this PhotonPlayer player)
    {
        // When the key is absent, the result is a localized placeholder text.
        string nick = GetProperty(player, KEY_NickName, Localization.Get("PHOTON_NICKNAME_UNDEFINED"));
        return nick;
    }

    public static string GetAPIViewID(this PhotonPlayer player)
    {
        // Returned as the raw string, with "0" when the key is absent. It is not parsed.
        var apiViewIDString = GetProperty(player, KEY_API_ViewID, "0");
        return apiViewIDString;
    }

    public static PlayerInfoModel GetPlayerInfoModel(this PhotonPlayer player)
    {
        PlayerInfoModel model = null;
        var playerInfoJson = GetProperty(player, KEY_PlayerInfo, string.Empty);
        // Returns null when the key is absent or empty, so callers must handle a null model.
        if (!string.IsNullOrEmpty(playerInfoJson)) {
            model = new PlayerInfoModel();
            System.Collections.Hashtable hash = JsonSerializer.Decode<System.Collections.Hashtable>(playerInfoJson);
            model.LoadData(hash);
        }
        return model;
    }
}
