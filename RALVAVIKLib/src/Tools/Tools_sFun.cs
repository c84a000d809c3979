/*
 * Wraps Newtonsoft.Json serialization and the title-casing of text.
 */
using System.Globalization;

namespace RALVAVIK.Lib.Tools
{

    public class Tools_sFun
    {
        public static string Get_json(object data)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(data);
        }

        public static T From_json<T>(string json)
        {
            try
            {
                // Blank text and any parse failure both give a new T from its parameterless
                // constructor; a failure also prints its message to the console.
                if (string.IsNullOrWhiteSpace(json))
                    return System.Activator.CreateInstance<T>();

                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("{0}:From_json | Exception: {1}", "From_json", ex.Message);
                return System.Activator.CreateInstance<T>(); // basically it is an empty entry
            }
        }

        public static string ToTitleCase(string in_string)
        {
            TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;
            string lowered_string = in_string.ToLower();
            string changed_string = textInfo.ToTitleCase(lowered_string);
            // After en-US title casing, VAC, JC and IP66 are restored, so "230 vac ip66" becomes
            // "230 VAC IP66".
            string result_string = changed_string.Replace("Vac", "VAC").Replace("Jc", "JC").Replace("Ip66", "IP66");
            return result_string;
        }
    }
}
