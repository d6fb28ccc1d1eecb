using System;
using System.Collections.Generic;
using System.Configuration;

namespace Seltenix.StarGate.StarGatePrivate
{
    /// <summary>
    /// Debug information set passed to the server with every call.
    /// </summary>
    public enum DebugInfos
    {
        /// <summary>
        /// The name, not the number, is sent: Invoke.Call appends it to the query string as
        /// debugInfo=ALL.
        /// </summary>
        ALL
    }

    /// <summary>
    /// Outcome of a web service call.
    /// </summary>
    public enum WebServiceErrorLevel
    {
        /// <summary>
        /// The names must match the server's errorLevel attribute exactly. Invoke.Call parses it
        /// with case-sensitive Enum.Parse, so a rename breaks parsing.
        /// </summary>
        Success,
        ServiceException,
        ClientException,
        VersionConflict
    }

    /// <summary>
    /// Names of the xml packets, each with its own schema.
    /// </summary>
    public enum StarGateXmlSchema
    {
        Outbox,
        registerUser,
        patch
    }

    /// <summary>
    /// How a payload is written to a buffer.
    /// </summary>
    public enum WriteAction
    {
        None,
        Overwrite,
        Append,
        Enqueue,
        EnqueueDropLast
    }

    /// <summary>
    /// Status and data returned by a web service call.
    /// </summary>
    public class WebServiceReturnValue
    {
        private WebServiceErrorLevel errorLevel;
        private string outputXml;
        /// <summary>
        /// Created with the object and has no setter. Invoke.Call fills the keys HasOutput, name
        /// and CDATA.
        /// </summary>
        private Dictionary<string, string> parsedData = new Dictionary<string, string>();

        public Exception thrownException;

        public WebServiceErrorLevel ErrorLevel
        {
            get { return errorLevel; }
            set { errorLevel = value; }
        }

        public string OutputXml
        {
            get { return outputXml; }
            set { outputXml = value; }
        }

        public Dictionary<string, string> ParsedData
        {
            get { return parsedData; }
        }
    }

    /// <summary>
    /// The stored StarGate settings: the registered user.
    /// </summary>
    public sealed class StarGateConfig : ApplicationSettingsBase
    {
        /// <summary>
        /// The empty default makes an unset value read as an empty string rather than null. The
        /// indexer key must equal the property name.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string userName
        {
            get { return (string)this["userName"]; }
            set { this["userName"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string password
        {
            get { return (string)this["password"]; }
            set { this["password"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string communityName
        {
            get { return (string)this["communityName"]; }
            set { this["communityName"] = value; }
        }
    }
}
