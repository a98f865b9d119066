/*
 * Collects field names from a JSON string by walking its nested objects. Nested objects and arrays
 * are handled by recursive calls, and every leaf field's slash-joined path is appended to the
 * shared ObjNames list. The returned list holds only the unprefixed leaf names found at the
 * current level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chilkat;
using System.Collections;
using ConnectorInterfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace Clouds
{
    public partial class TCP : IConnector
    {

        public List<string> GetFieldNames(string jsonStr, string strParentField, bool bIfParent)
        {
            //get field names from the Json from TCP, nested object field will be contacted with "/"
            List<string> lstResult = new List<string>();
            try
            {
                // Parsing into a dynamic token lets the loop below test the concrete JObject,
                // JValue or JArray type.
                dynamic result = JsonConvert.DeserializeObject(jsonStr);

                //this is to handle the data get from the Audit log: First => Value
                if (result.Root != null) result = result.Root;
                else if (result.First != null) result = result.First;

                if(result!=null)
                {
                    bool bMore = true;
                    // Keeps stepping into the first child until the token is an object, a single
                    // value or an array.
                    while(bMore)
                    {
                        if (result.First != null) result = result.First;

                        if (result.GetType() == typeof(JObject) || result.GetType() == typeof(JValue) || result.GetType() == typeof(JArray) || result == null)
                            bMore = false;
                    }

                    if(result.GetType()== typeof(JObject))
                    {
                        JObject oJO = JObject.FromObject(result);
                        IEnumerable<JProperty> properties = oJO.Properties();
                        foreach (JProperty prop in properties)
                        {
                            // The recursive call's returned list is discarded, so nested names
                            // reach callers only through ObjNames.
                            if (prop.Value.GetType()== typeof(JObject) || prop.Value.GetType()==typeof(JArray))
                            {
                                // When bIfParent is true, children are recursed with an empty
                                // prefix, so their paths omit this property's name.
                                if (bIfParent==true)
                                    GetFieldNames(prop.Value.ToString(), "", false);
                                else
                                    if (strParentField=="")
                                       GetFieldNames(prop.Value.ToString(), strParentField + prop.Name, false);
                                else
                                   GetFieldNames(prop.Value.ToString(), strParentField + "/"+prop.Name, false);
                            }
                            else
                            {
                                lstResult.Add(prop.Name);
                                // The full path is built from the prefix, so parent "a" with leaf
                                // "b" records "a/b", and an empty prefix records just "b".
                                if(strParentField=="")
                                   ObjNames.Add(strParentField + prop.Name);
                                else
                                   ObjNames.Add(strParentField + "/"+prop.Name); 
                            }
                        }
                    }
                    else  if(result.GetType() == typeof(JValue))
                    {
                        // A bare value has no field names, so one empty string is returned.
                        lstResult.Add(string.Empty);
                    }                        
                }
            }
            catch (Exception)
            {
                // On any failure, the names gathered so far are still returned, along with this
                // message.
                ErrorString = "Unable to get field name from the Output";

            }
            return lstResult;
        }


    }
}
