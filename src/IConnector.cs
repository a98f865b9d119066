/*
 * Declares what a connector offers: string settings written before use, a StopNotification event
 * carrying a component name, and the audit, collection, validation, lookup, registry-status and
 * mapping methods. The example host fills the settings from a file, subscribes to the event, calls
 * one method, and then reads ErrorString.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace ConnectorInterfaces
{
    /// <summary>
    /// The plug-in contract: the host agent loads a connector, sets its tag-wrapped string
    /// properties, listens to StopNotification and calls these methods.
    /// </summary>
    public interface IConnector
    {
        string AuthenticationString { get; set; }
        string ComponentName { get; set; }
        /// <summary>
        /// Read by the example host after every call it makes.
        /// </summary>
        string ErrorString { get; set; }
        string RefreshToken { get; set; }
        string EndPointName { get; set; }
        string LogPath { get; set; }
        string RequestType { get; set; }
        string HeaderName { get; set; }
        string HeaderKeyValue { get; set; }
        string ParameterName { get; set; }
        string ParameterKeyValue { get; set; }

        event Action<string> StopNotification;

        /// <summary>
        /// The example host calls StartAudit on a background thread and calls StopAudit from its
        /// main thread while StartAudit may still be running.
        /// </summary>
        bool StartAudit(string outFolderPath);
        bool StopAudit();
        string CollectDelayedEvents(string authenticationString, string outFolderPath, string endPointString, string logPathString, string requestType, string headerKeyName, string headerkeyValue, string parameterKeyName, string parameterkeyValue);
        bool ValidateAuthentication(string endPointString, string authenticationString, string logPathString, string requestType, string headerKeyName,
            string headerkeyValue, string parameterKeyName, string parameterkeyValue, out string UserListjson);
        string GetUsersDetail(string endPointString, string authenticationString);
        IPStatus pingCloud(string strEndPointName);
        bool WriteStatusintoRegistry(string strComponentName, string strComponentType, string strNode, string strKeyName, string strKeyValue);
        /// <summary>
        /// Takes the JSON text itself, not a file path; the example host reads the file first.
        /// </summary>
        List<string> GetNodeInformation(string jsonStr);
        /// <summary>
        /// Not called by the example host.
        /// </summary>
        List<string> GetFieldNames(string jsonStr, string strParentField, bool bIfParent);
        void UpdateMappingXMLFile(string filePath);
    }
}
