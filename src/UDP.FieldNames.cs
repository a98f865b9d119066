/*
 * Collects the names of scalar fields from a JSON string, recursing into nested objects and arrays
 * and appending slash-separated paths to the shared ObjNames list. The returned list holds only
 * the leaf names found at this level, and any failure is reported through ErrorString instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using Clouds;
using Newtonsoft.Json;




namespace Clouds
{
    public partial class UDP:ConnectorInterfaces.IConnector
    {
        public  List<string> GetFieldNames(string jsonStr,string strParentField,bool bIfParent)
        {
            List<string> strFieldNames = new List<string>();
            try
            {
                dynamic obj = JsonConvert.DeserializeObject(jsonStr);
                // Root of a parsed token is the top token itself, so this normally leaves the
                // object unchanged.
                obj = obj.Root ?? obj.First ?? obj;

                if (obj != null)
                {
                    while (true)
                    {
                        // Stepping through First descends from an object into its first property,
                        // then into that property's value. For {"data":{"a":1}}, the loop stops at
                        // {"a":1}.
                        obj = obj.First ?? obj;
                        if ((obj.GetType() == typeof(Newtonsoft.Json.Linq.JObject)) || obj.GetType() == typeof(Newtonsoft.Json.Linq.JValue) || obj.GetType() == typeof(Newtonsoft.Json.Linq.JArray) || obj == null)
                            break;
                    }

                    if (obj.GetType() == typeof(Newtonsoft.Json.Linq.JObject))
                    {

                        Newtonsoft.Json.Linq.JObject objTemp = Newtonsoft.Json.Linq.JObject.FromObject(obj);
                        var props = objTemp.Properties();
                        foreach (var item in props)
                        {
                            if (item.Value.GetType() == typeof(Newtonsoft.Json.Linq.JObject) || item.Value.GetType() == typeof(Newtonsoft.Json.Linq.JArray))
                            {
                                // With bIfParent set, the nested call starts with an empty path.
                                // Otherwise the field name is appended to the path, as in
                                // "data/b". Lists returned by nested calls are discarded, so only
                                // ObjNames collects their results.
                                if (bIfParent)
                                    GetFieldNames(item.Value.ToString(),"",false);
                                else if (strParentField == "")
                                    GetFieldNames(item.Value.ToString(),  strParentField + item.Name, false);
                                else
                                    GetFieldNames(item.Value.ToString(), strParentField + "/" + item.Name, false);
                            }
                            else
                            {
                                strFieldNames.Add(item.Name);
                                if (strParentField == "")
                                    ObjNames.Add(strParentField + item.Name);
                                else
                                    ObjNames.Add(strParentField + "/" + item.Name);
                            }
                        }

                    }
                    else if (obj.GetType() == typeof(Newtonsoft.Json.Linq.JValue))
                    {
                        // A bare scalar yields one empty name. An array at this level yields an
                        // empty list.
                        strFieldNames.Add(string.Empty);
                    }
                }
            }
            catch (Exception)
            {
                ErrorString = "Unable to get field name from the Output";
            }
            // On failure, whatever names were gathered before the exception are still returned.
            return strFieldNames;
        }
    }
}
