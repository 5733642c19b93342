/*
 * Parses a JSON string into Adid, Message, Timestamp, EventToken and a JsonResponse dictionary.
 * Text that does not parse leaves every property null, and JsonResponse is built only when the
 * response key holds a JSON object; BuildJsonResponseFromString can replace it later and
 * GetJsonResponse turns it back into compact JSON through AdjustUtils.
 */
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public class AdjustEventSuccess
    {
        public AdjustEventSuccess() {}

        public AdjustEventSuccess(string jsonString) 
        {
            var jsonObject = JSON.Parse(jsonString);
            if (jsonObject == null) {
                return;
            }
            Adid = AdjustUtils.GetJsonString(jsonObject, AdjustUtils.KeyAdid);
            Message = AdjustUtils.GetJsonString(jsonObject, AdjustUtils.KeyMessage);
            Timestamp = AdjustUtils.GetJsonString(jsonObject, AdjustUtils.KeyTimestamp);
            EventToken = AdjustUtils.GetJsonString(jsonObject, AdjustUtils.KeyEventToken);
            // The nested response is copied into a new dictionary only if its key is present and
            // holds an object; otherwise JsonResponse stays null while the string fields are kept.
            var jsonResponse = jsonObject[AdjustUtils.KeyJsonResponse];
            if (jsonResponse == null) {
                return;
            }
            if (jsonResponse.AsObject == null) {
                return;
            }
            JsonResponse = new Dictionary<string, object>();
            AdjustUtils.WriteJsonResponseDictionary(jsonResponse.AsObject, JsonResponse);
        }

        public string Adid { get; set; }
        public string Message { get; set; }
        public string Timestamp { get; set; }
        public string EventToken { get; set; }
        public Dictionary<string, object> JsonResponse { get; set; }

        /// <summary>
        /// Replaces any existing JsonResponse with the parsed text; text that does not parse leaves
        /// the current dictionary untouched.
        /// </summary>
        public void BuildJsonResponseFromString(string jsonResponseString) 
        {
            var jsonObject = JSON.Parse(jsonResponseString);
            if (jsonObject == null) {
                return;
            }
            JsonResponse = new Dictionary<string, object>();
            AdjustUtils.WriteJsonResponseDictionary(jsonObject.AsObject, JsonResponse);
        }

        public string GetJsonResponse() 
        {
            return AdjustUtils.GetJsonResponseCompact(JsonResponse);
        }
    } 
}
