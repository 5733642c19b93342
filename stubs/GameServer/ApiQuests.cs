// Stand-in for the game server: the quest and story calls (the ADV script files under
// data/adv/, served at text/adv/ADV_<adv_id>.json for the ADVs of the master) and the lesson
// sub-game's calls, each computed from the request, the user's state and the master data.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	partial class Api
	{
		/// <summary>The character or the lesson slot is taken by a running lesson.</summary>
		const int LessonBusy = 1301;

		/// <summary>The lesson is not over yet, or was never started.</summary>
		const int LessonNotOver = 1302;

		void AddQuestRoutes()
		{
			Add("lesson/start", true, LessonStart);
			Add("lesson/reward", true, LessonReward);
		}

		/// <summary>
		/// {lesson_id, user_character_id, lesson_time_id} -> {lesson}: the lesson runs for its time's
		/// lesson_time minutes from now; one lesson per lesson_id, a character in one lesson at a time.
		/// </summary>
		int LessonStart(User user, JsonObject body, JsonObject reply)
		{
			int lessonId = Json.GetInt(body, "lesson_id");
			long characterId = Json.GetLong(body, "user_character_id", -1);
			int timeId = Json.GetInt(body, "lesson_time_id", -1);
			JsonObject time = master.Row("LessonTimes", "lesson_time_id", timeId);
			if (master.Row("Lessons", "lesson_id", lessonId) == null || time == null || Json.GetInt(time, "lesson_id") != lessonId)
			{
				return ResultCodes.UnknownObject;
			}
			if (!Json.ArrayOf(user.State, "character").Any(row => Json.GetLong(row.AsObject(), "id") == characterId))
			{
				return ResultCodes.UnknownObject;
			}
			JsonArray lessons = Json.ArrayOf(user.State, "lesson");
			if (lessons.Any(row => Json.GetInt(row.AsObject(), "lesson_id") == lessonId || Json.GetLong(row.AsObject(), "user_character_id") == characterId))
			{
				return LessonBusy;
			}
			lessons.Add(new JsonObject
			{
				["id"] = lessonId,
				["lesson_id"] = lessonId,
				["user_character_id"] = characterId,
				["lesson_time_id"] = timeId,
				["end_time"] = Json.Now() + Json.GetInt(time, "lesson_time") * 60L
			});
			reply["lesson"] = Json.Clone(lessons);
			return ResultCodes.Success;
		}

		/// <summary>
		/// {lesson_id} -> {lesson, character, exp}: once the lesson is over, its character gains the
		/// time's exp and the slot is free again.
		/// </summary>
		int LessonReward(User user, JsonObject body, JsonObject reply)
		{
			int lessonId = Json.GetInt(body, "lesson_id");
			JsonArray lessons = Json.ArrayOf(user.State, "lesson");
			JsonObject lesson = lessons.Select(row => row.AsObject()).FirstOrDefault(row => Json.GetInt(row, "lesson_id") == lessonId);
			if (lesson == null || Json.GetLong(lesson, "end_time") > Json.Now())
			{
				return LessonNotOver;
			}
			JsonObject time = master.Row("LessonTimes", "lesson_time_id", Json.GetInt(lesson, "lesson_time_id"));
			int exp = time == null ? 0 : Json.GetInt(time, "exp");
			long characterId = Json.GetLong(lesson, "user_character_id");
			JsonObject character = Json.ArrayOf(user.State, "character").Select(row => row.AsObject()).FirstOrDefault(row => Json.GetLong(row, "id") == characterId);
			if (character != null)
			{
				long total = Json.GetLong(character, "exp") + exp;
				character["exp"] = total;
				// The level is the highest of the character level master whose exp the total reaches.
				character["level"] = master.Table("CharacterLevels").Select(row => row.AsObject())
					.Where(row => Json.GetLong(row, "exp") <= total)
					.Select(row => Json.GetInt(row, "level"))
					.DefaultIfEmpty(Json.GetInt(character, "level", 1)).Max();
				reply["character"] = Json.Clone(character);
			}
			lessons.Remove(lesson);
			reply["lesson"] = Json.Clone(lessons);
			reply["exp"] = exp;
			return ResultCodes.Success;
		}

		/// <summary>The script of an ADV of the master (data/adv/ADV_&lt;id&gt;.json), null for another id.</summary>
		public string AdvScript(int advId)
		{
			if (master.Row("Advs", "adv_id", advId) == null)
			{
				return null;
			}
			string path = Path.Combine(Path.GetDirectoryName(typeof(Api).Assembly.Location), "data", "adv", "ADV_" + advId + ".json");
			return File.Exists(path) ? File.ReadAllText(path) : null;
		}
	}
}
