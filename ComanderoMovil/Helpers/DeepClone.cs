/*
 * Copies any object by serializing it to JSON and deserializing it back, so only what the
 * serializer writes survives; any failure returns default instead of throwing.
 */
using System;
using Newtonsoft.Json;

namespace ComanderoMovil.Helpers
{
    public static class DeepClone
    {
        public static T Clone<T>(this T obj)
        {
            try
            {
                string json = JsonConvert.SerializeObject(obj);

                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception)
            {
                return default;
            }
        }
    }
}
