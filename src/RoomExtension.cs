/*
 * Reads and writes three room custom properties: quest UUID, quest ID and matchmaking flag. The
 * setters check the room argument only for null, then update the current PhotonNetwork.room's
 * property table and send the whole table back. The getters read from the given room and return
 * "", 0 or false when the room is null or the key is missing.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public static class RoomExtension
{
    public const string KEY_QUEST_UUID = "quest_uuid";
    public const string KEY_QUEST_ID = "quest_id";
    public const string KEY_IS_IN_MATCHMAKING = "is_matching";

    public static void SetQuestUUID(this Room room, string questUUID)
    {
        if (room != null) {
            // The key is added or overwritten in the current room's own property table, which is
            // then sent as a whole.
            var roomProperty = PhotonNetwork.room.customProperties;
            if (roomProperty.ContainsKey(KEY_QUEST_UUID)) {
                roomProperty[KEY_QUEST_UUID] = questUUID;
            } else {
                roomProperty.Add(KEY_QUEST_UUID, questUUID);
            }

            // Passing null as expected values means the write is not conditional on the
            // properties' current server state.
            PhotonNetwork.room.SetCustomProperties(roomProperty, null, false);
        }
    }

    public static void SetQuestID(this Room room, int questID)
    {
        if (room != null) {
            var roomProperty = PhotonNetwork.room.customProperties;
            if (roomProperty.ContainsKey(KEY_QUEST_ID)) {
                roomProperty[KEY_QUEST_ID] = questID;
            } else {
                roomProperty.Add(KEY_QUEST_ID, questID);
            }

            PhotonNetwork.room.SetCustomProperties(roomProperty, null, false);
        }
    }

    public static void SetIsInMatchmaking(this Room room, bool isInMatchmaking)
    {
        if (room != null) {
            var roomProperty = PhotonNetwork.room.customProperties;
            if (roomProperty.ContainsKey(KEY_IS_IN_MATCHMAKING)) {
                roomProperty[KEY_IS_IN_MATCHMAKING] = isInMatchmaking;
            } else {
                roomProperty.Add(KEY_IS_IN_MATCHMAKING, isInMatchmaking);
            }

            PhotonNetwork.room.SetCustomProperties(roomProperty, null, false);
        }
    }

    public static string GetQuestUUID(this Room room)
    {
        var res = string.Empty;
        if (room != null && room.customProperties.ContainsKey(KEY_QUEST_UUID)) {
            // Direct cast, so a non-string value stored under this key throws
            // InvalidCastException.
            res = (string)room.customProperties[KEY_QUEST_UUID];
        }
        return res;
    }

    public static int GetQuestID(this Room room)
    {
        var res = 0;
        if (room != null && room.customProperties.ContainsKey(KEY_QUEST_ID)) {
            // Unboxing cast: the stored value must be a boxed int, otherwise InvalidCastException
            // is thrown.
            res = (int)room.customProperties[KEY_QUEST_ID];
        }
        return res;
    }

    public static bool GetIsInMatchmaking(this Room room)
    {
        var res = false;
        if (room != null && room.customProperties.ContainsKey(KEY_IS_IN_MATCHMAKING)) {
            // Same unboxing rule as above: the stored value must be a boxed bool.
            res = (bool)room.customProperties[KEY_IS_IN_MATCHMAKING];
        }
        return res;
    }
}
