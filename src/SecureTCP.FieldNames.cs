/*
 * Lists the field names in a JSON text and records slash-joined paths to its scalar fields in the
 * shared ObjNames list. It recurses into nested objects and arrays, but its returned list holds
 * only the current level's scalar names. Failures set ErrorString.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
namespace Clouds
{
    public partial class SecureTCP : ConnectorInterfaces.IConnector
    {
        public List<string> GetFieldNames(string jsonStr, string strParentField, bool bIfParent)
        {
            List<string> FieldNames = new List<string>();
            try
            {
                dynamic jsonObj = JsonConvert.DeserializeObject(jsonStr);
                // Steps from the parsed token to a root or first child before searching for a
                // container or value.
                jsonObj = jsonObj.Root ?? jsonObj.First ?? jsonObj;
                if (jsonObj != null)
                {
                    while (jsonObj != null)
                    {
                        // Descends through first children, for example from a property to its
                        // value, until it reaches an object, value or array.
                        jsonObj = jsonObj.First ?? jsonObj;
                        if (jsonObj.GetType() == typeof(Newtonsoft.Json.Linq.JObject) || jsonObj.GetType() == typeof(Newtonsoft.Json.Linq.JValue) || jsonObj.GetType() == typeof(Newtonsoft.Json.Linq.JArray)) { break; }
                    }

                    if (jsonObj.GetType() == typeof(Newtonsoft.Json.Linq.JObject))
                    {
                        var jObject = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.Linq.JObject.FromObject(jsonObj);

                        foreach (var item in jObject.Properties())
                        {
                            // Nested containers are recursed into with a path prefix; the
                            // recursive call's returned list is not kept, so their names reach
                            // only ObjNames.
                            if (item.Value.GetType() == typeof(Newtonsoft.Json.Linq.JObject) || item.Value.GetType() == typeof(Newtonsoft.Json.Linq.JArray))
                            {
                                // With bIfParent true, children are recorded without this
                                // property's name. For {"a":1,"b":{"c":2}} this gives "a" and "c"
                                // rather than "a" and "b/c".
                                if (bIfParent) { GetFieldNames(item.Value.ToString(), "", false); }
                                else
                                {
                                    if (strParentField == "") { GetFieldNames(item.Value.ToString(), strParentField + item.Name, false); }
                                    else { GetFieldNames(item.Value.ToString(), strParentField + "/" + item.Name, false); }
                                }
                            }
                            else
                            {
                                FieldNames.Add(item.Name);
                                if (strParentField == "") { ObjNames.Add(strParentField + item.Name); } else { ObjNames.Add(strParentField + "/" + item.Name); }

                            }
                        }
                    }
                    else if (jsonObj.GetType() == typeof(Newtonsoft.Json.Linq.JValue))
                    {
                        // A bare scalar root yields one empty field name.
                        FieldNames.Add(string.Empty);
                    }
                }
            }
            catch (Exception)
            {
                ErrorString = "Unable to get field name from the Output";
                // Returns the names collected before the exception.
                return FieldNames;
            }
            return FieldNames;
        }
    }
}
