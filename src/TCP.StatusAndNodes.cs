/*
 * Records component status as registry string values under a fixed HKLM hierarchy, and returns the
 * current syslog message as node information. The registry method walks its key path one level at
 * a time, creating each key if it is missing and then reopening it writable before descending to
 * the next level.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace Clouds
{
    public partial class TCP : ConnectorInterfaces.IConnector
    {

        /// <summary>
        /// Returns true whenever it finishes, and exceptions from the registry calls, such as
        /// lacking write access to HKLM, reach the caller. The value is stored under ActLogs, then
        /// component name, component type and node, with strKeyName as its name.
        /// </summary>
        public bool WriteStatusintoRegistry(string strComponentName, string strComponentType, string strNode, string strKeyName, string strKeyValue)
        {
            // On a 64-bit OS the tree goes under SOFTWARE\Wow6432Node; otherwise it goes directly
            // under Software.
            if (Environment.Is64BitOperatingSystem)
            {
                RegistryKey rkAuditComponent = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node", true);

                // CreateSubKey opens the key if it already exists, so repeated calls reuse the
                // same path, and the writable OpenSubKey supplies the handle for the next level.
                rkAuditComponent.CreateSubKey("SysazoAuditor Suite");
                rkAuditComponent = rkAuditComponent.OpenSubKey("SysazoAuditor Suite", true);
                // The suite name is nested twice on purpose, so the value ends up under
                // "SysazoAuditor Suite\SysazoAuditor Suite\ActLogs".
                rkAuditComponent.CreateSubKey("SysazoAuditor Suite");
                rkAuditComponent = rkAuditComponent.OpenSubKey("SysazoAuditor Suite", true);
                rkAuditComponent.CreateSubKey("ActLogs");
                rkAuditComponent = rkAuditComponent.OpenSubKey("ActLogs", true);
                rkAuditComponent.CreateSubKey(strComponentName);
                rkAuditComponent = rkAuditComponent.OpenSubKey(strComponentName, true);
                rkAuditComponent.CreateSubKey(strComponentType);
                rkAuditComponent = rkAuditComponent.OpenSubKey(strComponentType, true);
                rkAuditComponent.CreateSubKey(strNode);
                rkAuditComponent = rkAuditComponent.OpenSubKey(strNode, true);
                // Passing a string stores a string value and overwrites any earlier value with the
                // same name.
                rkAuditComponent.SetValue(strKeyName, strKeyValue);
            }
            else
            {

                RegistryKey rkAuditComponent = Registry.LocalMachine.OpenSubKey("Software", true);
                rkAuditComponent.CreateSubKey("SysazoAuditor Suite");
                rkAuditComponent = rkAuditComponent.OpenSubKey("SysazoAuditor Suite", true);
                rkAuditComponent.CreateSubKey("SysazoAuditor Suite");
                rkAuditComponent = rkAuditComponent.OpenSubKey("SysazoAuditor Suite", true);
                rkAuditComponent.CreateSubKey("ActLogs");
                rkAuditComponent = rkAuditComponent.OpenSubKey("ActLogs", true);
                rkAuditComponent.CreateSubKey(strComponentName);
                rkAuditComponent = rkAuditComponent.OpenSubKey(strComponentName, true);
                rkAuditComponent.CreateSubKey(strComponentType);
                rkAuditComponent = rkAuditComponent.OpenSubKey(strComponentType, true);
                rkAuditComponent.CreateSubKey(strNode);
                rkAuditComponent = rkAuditComponent.OpenSubKey(strNode, true);
                rkAuditComponent.SetValue(strKeyName, strKeyValue);
            }
            return true;
        }

        /// <summary>
        /// jsonStr is not read, and the result holds strSysLogMessage as its only item or is empty.
        /// </summary>
        public List<string> GetNodeInformation(string jsonStr)
        {

            List<string> strInformation = new List<string>();

            // A null message is not equal to "" and would still be added.
            if(strSysLogMessage != "")
            { 
                strInformation.Add(strSysLogMessage);
            
            }
        
            return strInformation;
        }
    }
}
