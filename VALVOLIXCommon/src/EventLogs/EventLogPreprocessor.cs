/*
 * Turns an event record serialized as XML into a short, localized, multi-line summary, and
 * otherwise hands the input back as it came. Preprocess cuts the namespace declaration out of the
 * root tag and deserializes the text into the Event, System and Data classes. It then picks a
 * heading and a fixed set of labelled lines by the EventID string, filling each value through
 * GetDataByName. GetDataByName looks up an EventData entry by its Name attribute and can swap
 * coded tokens for resource text. Blank input, a message not starting with "<Event", a null
 * deserialization result, an unlisted ID and an exception while formatting all return the original
 * message.
 */
using System;
using System.Linq;
using System.Text;
using Helpers.Utils.Xml;
using VALVOLIX.Common.EventLogs.DataStructure;
using NLog;

namespace VALVOLIX.Common.EventLogs
{
    /// <summary>
    /// Holds no per-message state; its only field is the logger, so one instance can serve any
    /// number of Preprocess calls.
    /// </summary>
    public class EventLogPreprocessor
    {
        /// <summary>
        /// NLog logger named after the class's full type name. It is written only from the catch in
        /// Preprocess, so exceptions raised while building a summary are recorded rather than
        /// thrown to the caller.
        /// </summary>
        private readonly Logger log = LogManager.GetLogger(typeof(EventLogPreprocessor).ToString());

        /// <summary>
        /// A summary is a heading resource on its first line, then lines of the form "label value".
        /// Each line ends with the newline AppendLine adds, so the result also ends with one.
        /// </summary>
        public string Preprocess(string logMessage)
        {
            // Null, empty or whitespace-only input is returned as given, so a null stays null.
            if (string.IsNullOrWhiteSpace(logMessage)) return logMessage;

            // Only text beginning exactly with "<Event" is parsed. Leading whitespace or an XML
            // declaration before the root makes the message pass through unchanged.
            if (!logMessage.StartsWith("<Event")) return logMessage;

            // Event and its parts map element names with no namespace, so a default namespace
            // declared on the root would stop XmlSerializer from matching them. The declaration is
            // located here so it can be cut out. Because the text starts with "<Event", any
            // occurrence lies past index 0.
            var xmlnsStartIndex = logMessage.IndexOf("xmlns", StringComparison.Ordinal);
            // The cut ends just before the first '>' after "xmlns". Any other attributes written
            // after the declaration on that tag are removed too. A value of -1 means there is
            // nothing to cut.
            var xmlnsEndIndex = xmlnsStartIndex > 0 ? logMessage.IndexOf(">", xmlnsStartIndex, StringComparison.Ordinal) : -1;

            // Example: in "<Event xmlns='u'><System>", "xmlns" starts at 7. Substring(0, 6) keeps
            // "<Event" and drops the space at 6. The tail from the '>' at 16 is then appended,
            // giving "<Event><System>". Without a declaration the message is deserialized as is.
            var eventLog =
                XmlTools.SafeDeserialize<Event>(xmlnsStartIndex > 0
                    ? logMessage.Substring(0, xmlnsStartIndex - 1) + logMessage.Substring(xmlnsEndIndex)
                    : logMessage);

            // A null result from SafeDeserialize sends the raw message back unchanged.
            if (eventLog == null) return logMessage;

            var result = new StringBuilder();

            // Everything that reads the deserialized object sits inside the try. If the System or
            // EventData element was absent, that property stays null and the
            // NullReferenceException it causes is logged below, with the raw message returned.
            try
            {
                // These six IDs share one layout, so they are tested before the switch. The ints
                // become strings because EventId holds the raw element text, and the match is
                // exact: "4732" qualifies, but " 4732" or "04732" does not.
                if (new[] {4728, 4729, 4732, 4733, 4756, 4757}.Select(x => x.ToString()).Contains(eventLog.System.EventId))
                {
                    // Exactly one of these six comparisons holds for a matching ID, so exactly one
                    // heading is appended; for example, "4756" adds Event_4756.
                    if (eventLog.System.EventId == "4728") result.AppendLine(L10n.Properties.Resources.Event_4728);
                    if (eventLog.System.EventId == "4729") result.AppendLine(L10n.Properties.Resources.Event_4729);
                    if (eventLog.System.EventId == "4732") result.AppendLine(L10n.Properties.Resources.Event_4732);
                    if (eventLog.System.EventId == "4733") result.AppendLine(L10n.Properties.Resources.Event_4733);
                    if (eventLog.System.EventId == "4756") result.AppendLine(L10n.Properties.Resources.Event_4756);
                    if (eventLog.System.EventId == "4757") result.AppendLine(L10n.Properties.Resources.Event_4757);

                    // The same nine lines follow for all six IDs: member name and SID, target
                    // name, domain and SID, then the subject's name, domain and SID. A field
                    // missing from EventData yields an empty string, leaving just the label and a
                    // trailing space on that line.
                    result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_TargetUserAccount_Label, GetDataByName(eventLog, "MemberName")));
                    result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_TargetUserAccountSid_Label, GetDataByName(eventLog, "MemberSid")));
                    result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_TargetUserName_Label, GetDataByName(eventLog, "TargetUserName")));
                    result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_TargetDomainName_Label, GetDataByName(eventLog, "TargetDomainName")));
                    result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_TargetSid_Label, GetDataByName(eventLog, "TargetSid")));
                    result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ActiveUserAccount_Label, GetDataByName(eventLog, "SubjectUserName")));
                    result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ActiveDomainUserAccount_Label, GetDataByName(eventLog, "SubjectDomainName")));
                    result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ActiveUserAccountSid_Label, GetDataByName(eventLog, "SubjectUserSid")));
                    // Computer comes from the System section rather than EventData, so it is read
                    // directly instead of through GetDataByName.
                    result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Computer_Label, eventLog.System.Computer));

                    // Returning here keeps these IDs from also reaching the switch below.
                    return result.ToString();
                }

                // Every other ID is dispatched on the exact EventId string. A null EventId matches
                // no case and falls to default. Each case appends its own heading and fields and
                // returns, so no case runs into another.
                switch (eventLog.System.EventId)
                {
                    case "4624":
                        result.AppendLine(L10n.Properties.Resources.Event_SuccessfulLogon);
                        // Logon cases read the Target* entries, and the user SID comes from
                        // "TargetUserSid".
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_UserAccount_Label, GetDataByName(eventLog, "TargetUserName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Domain_Label, GetDataByName(eventLog, "TargetDomainName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_UserSid_Label, GetDataByName(eventLog, "TargetUserSid")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_LogonType_Label, GetDataByName(eventLog, "LogonType")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_AuthenticationPackageName_Label, GetDataByName(eventLog, "AuthenticationPackageName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_WorkstationName_Label, GetDataByName(eventLog, "WorkstationName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_SourceIpAddress_Label, GetDataByName(eventLog, "IpAddress")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_SourceIpPort_Label, GetDataByName(eventLog, "IpPort")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Computer_Label, eventLog.System.Computer));
                        return result.ToString();
                    // Laid out like 4624, except that the user SID line is replaced by a failure
                    // reason whose coded tokens are translated.
                    case "4625":
                        result.AppendLine(L10n.Properties.Resources.Event_FailedLogon);
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_UserAccount_Label, GetDataByName(eventLog, "TargetUserName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Domain_Label, GetDataByName(eventLog, "TargetDomainName")));
                        // Each token in this table is replaced wherever it occurs in
                        // FailureReason. A token not listed stays in the output as written.
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_FailureReason_Label, GetDataByName(eventLog, "FailureReason", new Tuple<string, string>[]
                                                                                                                                                                                {
                                                                                                                                                                                    new Tuple<string, string>("%%2305", L10n.Properties.Resources.Event_4625_2305 ),
                                                                                                                                                                                    new Tuple<string, string>("%%2309", L10n.Properties.Resources.Event_4625_2309 ),
                                                                                                                                                                                    new Tuple<string, string>("%%2310", L10n.Properties.Resources.Event_4625_2310 ),
                                                                                                                                                                                    new Tuple<string, string>("%%2311", L10n.Properties.Resources.Event_4625_2311 ),
                                                                                                                                                                                    new Tuple<string, string>("%%2312", L10n.Properties.Resources.Event_4625_2312 ),
                                                                                                                                                                                    new Tuple<string, string>("%%2313", L10n.Properties.Resources.Event_4625_2313)
                                                                                                                                                                                })));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_LogonType_Label, GetDataByName(eventLog, "LogonType")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_AuthenticationPackageName_Label, GetDataByName(eventLog, "AuthenticationPackageName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_WorkstationName_Label, GetDataByName(eventLog, "WorkstationName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_SourceIpAddress_Label, GetDataByName(eventLog, "IpAddress")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_SourceIpPort_Label, GetDataByName(eventLog, "IpPort")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Computer_Label, eventLog.System.Computer));
                        return result.ToString();
                    // Reads the Subject* entries rather than Target*, and prints only the account,
                    // domain, SID and computer.
                    case "4672":
                        result.AppendLine(L10n.Properties.Resources.Event_SuccessfulPrivilegedAccountLogin);
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_UserAccount_Label, GetDataByName(eventLog, "SubjectUserName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Domain_Label, GetDataByName(eventLog, "SubjectDomainName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_UserSid_Label, GetDataByName(eventLog, "SubjectUserSid")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Computer_Label, eventLog.System.Computer));
                        return result.ToString();
                    // Both IDs share one layout; the ternary on the next line is the only place
                    // they differ.
                    case "4720":
                    case "4726":
                        result.AppendLine(eventLog.System.EventId == "4720" ? L10n.Properties.Resources.Event_UserAccountCreation : L10n.Properties.Resources.Event_UserAccountRemoving);
                        // Here the account SID comes from "TargetSid", whereas the logon cases
                        // read "TargetUserSid".
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_TargetUserAccount_Label, GetDataByName(eventLog, "TargetUserName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_TargetDomainUserAccount_Label, GetDataByName(eventLog, "TargetDomainName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_TargetUserAccountSid_Label, GetDataByName(eventLog, "TargetSid")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ActiveUserAccount_Label, GetDataByName(eventLog, "SubjectUserName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ActiveDomainUserAccount_Label, GetDataByName(eventLog, "SubjectDomainName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ActiveUserAccountSid_Label, GetDataByName(eventLog, "SubjectUserSid")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Computer_Label, eventLog.System.Computer));
                        return result.ToString();
                    // Uses the same labels as the logon cases but only four lines, with no logon,
                    // workstation or address details.
                    case "4740":
                        result.AppendLine(L10n.Properties.Resources.Event_AccountLock);
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_UserAccount_Label, GetDataByName(eventLog, "TargetUserName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Domain_Label, GetDataByName(eventLog, "TargetDomainName")));
                        // Unlike 4624, the SID entry read here is named "TargetSid".
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_UserSid_Label, GetDataByName(eventLog, "TargetSid")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Computer_Label, eventLog.System.Computer));
                        return result.ToString();
                    // Process fields come from NewProcessName, CommandLine and ParentProcessName,
                    // followed by the subject who started it. A command line absent from EventData
                    // prints as an empty value.
                    case "4688":
                        result.AppendLine(L10n.Properties.Resources.Event_StartProcess);
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ProcessName_Label, GetDataByName(eventLog, "NewProcessName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_CommandLineParameters_Label, GetDataByName(eventLog, "CommandLine")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ParentProcessName_Label, GetDataByName(eventLog, "ParentProcessName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_UserAccount_Label, GetDataByName(eventLog, "SubjectUserName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Domain_Label, GetDataByName(eventLog, "SubjectDomainName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_UserSid_Label, GetDataByName(eventLog, "SubjectUserSid")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Computer_Label, eventLog.System.Computer));
                        return result.ToString();
                    case "4657":
                        result.AppendLine(L10n.Properties.Resources.Event_RegistryChange);
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_RegistryKey_Label, GetDataByName(eventLog, "ObjectName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_KeyName_Label, GetDataByName(eventLog, "ObjectValueName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ProcessName_Label, GetDataByName(eventLog, "ProcessName")));
                        // Only OperationType is translated; OldValue and NewValue are printed as
                        // stored, just trimmed.
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_OperationType_Label, GetDataByName(eventLog, "OperationType", new Tuple<string, string>[]
                                                                                                                                                                                {
                                                                                                                                                                                    new Tuple<string, string>("%%1904", L10n.Properties.Resources.Event_4657_1904),
                                                                                                                                                                                    new Tuple<string, string>("%%1905", L10n.Properties.Resources.Event_4657_1905),
                                                                                                                                                                                    new Tuple<string, string>("%%1906", L10n.Properties.Resources.Event_4657_1906)
                                                                                                                                                                                })));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_OldKeyValue_Label, GetDataByName(eventLog, "OldValue")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_NewKeyValue_Label, GetDataByName(eventLog, "NewValue")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Account_Label, GetDataByName(eventLog, "SubjectUserName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Domain_Label, GetDataByName(eventLog, "SubjectDomainName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_UserSid_Label, GetDataByName(eventLog, "SubjectUserSid")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Computer_Label, eventLog.System.Computer));
                        return result.ToString();
                    // Both IDs print the same heading and fields. Note that the operation-type
                    // line is built from the "AccessList" entry.
                    case "4663":
                    case "4656":
                        result.AppendLine(L10n.Properties.Resources.Event_FileSystemChanging_Label);
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_FullFilePath_Label, GetDataByName(eventLog, "ObjectName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ProcessName_Label, GetDataByName(eventLog, "ProcessName")));
                        // AccessList may hold several tokens. Every pair in the table is applied
                        // over the whole string, so each listed code is translated and the
                        // whitespace between codes is kept.
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_OperationType_Label, GetDataByName(eventLog, "AccessList", new Tuple<string, string>[]
                                                                                                                                                                                {
                                                                                                                                                                                    new Tuple<string, string>("%%4417", L10n.Properties.Resources.Event_4656_4417),
                                                                                                                                                                                    new Tuple<string, string>("%%4418", L10n.Properties.Resources.Event_4656_4418),
                                                                                                                                                                                    new Tuple<string, string>("%%1537", L10n.Properties.Resources.Event_4656_1537),
                                                                                                                                                                                    new Tuple<string, string>("%%1538", L10n.Properties.Resources.Event_4656_1538),
                                                                                                                                                                                    new Tuple<string, string>("%%4421", L10n.Properties.Resources.Event_4656_4421)
                                                                                                                                                                                })));
                        // The subject lines here use the Account label, as in the 4657 case,
                        // rather than the UserAccount label.
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Account_Label, GetDataByName(eventLog, "SubjectUserName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Domain_Label, GetDataByName(eventLog, "SubjectDomainName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_UserSid_Label, GetDataByName(eventLog, "SubjectUserSid")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Computer_Label, eventLog.System.Computer));
                        return result.ToString();
                    // Reads ServiceFileName, ServiceStartType and ServiceAccount. Case 7045 prints
                    // the same labels from differently named entries, so a label change belongs in
                    // both.
                    case "4697":
                        result.AppendLine(L10n.Properties.Resources.Event_ServiceCreation);
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ServiceName_Label, GetDataByName(eventLog, "ServiceName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ServiceImageFullPath_Label, GetDataByName(eventLog, "ServiceFileName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ServiceType_Label, GetDataByName(eventLog, "ServiceType")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ServiceStartType_Label, GetDataByName(eventLog, "ServiceStartType")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ServiceAccount_Label, GetDataByName(eventLog, "ServiceAccount")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_UserAccount_Label, GetDataByName(eventLog, "SubjectUserName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Domain_Label, GetDataByName(eventLog, "SubjectDomainName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_UserSid_Label, GetDataByName(eventLog, "SubjectUserSid")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Computer_Label, eventLog.System.Computer));
                        return result.ToString();
                    case "4698":
                        result.AppendLine(L10n.Properties.Resources.Event_TaskSchedulerCreation);
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_TaskName_Label, GetDataByName(eventLog, "TaskName")));
                        // The command is not an EventData entry of its own. It sits inside escaped
                        // XML text in the raw message, so it is found by searching the original
                        // logMessage for the entity-encoded tags rather than through
                        // GetDataByName. Only the first opening tag and the first closing tag are
                        // used.
                        var xmlColumnStartIndex = logMessage.IndexOf("&lt;Command&gt;", StringComparison.Ordinal);
                        var xmlColumnEndIndex = logMessage.IndexOf("&lt;/Command&gt;", StringComparison.Ordinal);
                        // Both tags must be found. If either is missing, the image-path line is
                        // left out entirely, unlike other fields, which print an empty value.
                        if (xmlColumnStartIndex > 0 && xmlColumnEndIndex > 0)
                        {
                            xmlColumnStartIndex += 15; //length of "&lt;Command&gt;"
                            // Example: the opening tag at 100 and the closing tag at 130 give
                            // start 115 and 15 characters. Entities inside the command, such as
                            // "&amp;", stay escaped.
                            result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ImageTaskFullPath_Label, logMessage.Substring(xmlColumnStartIndex, xmlColumnEndIndex - xmlColumnStartIndex)));
                        }
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_UserAccount_Label, GetDataByName(eventLog, "SubjectUserName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Domain_Label, GetDataByName(eventLog, "SubjectDomainName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_UserSid_Label, GetDataByName(eventLog, "SubjectUserSid")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Computer_Label, eventLog.System.Computer));
                        return result.ToString();
                    // The service values here are positional entries, param1 to param4, and this
                    // case adds no subject or Computer line.
                    case "7040":
                        result.AppendLine(L10n.Properties.Resources.Event_ServiceStartTypeChange);
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ServiceName_Label, GetDataByName(eventLog, "param1")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_StartTypeOldValue_Label, GetDataByName(eventLog, "param2")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_StartTypeNewValue_Label, GetDataByName(eventLog, "param3")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_AliasService_Label, GetDataByName(eventLog, "param4")));
                        return result.ToString();
                    case "7045":
                        // Same heading and labels as 4697, but the image path, start type and account
                        // are read from "ImagePath", "StartType" and "AccountName".
                        result.AppendLine(L10n.Properties.Resources.Event_ServiceCreation);
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ServiceName_Label, GetDataByName(eventLog, "ServiceName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ServiceImageFullPath_Label, GetDataByName(eventLog, "ImagePath")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ServiceType_Label, GetDataByName(eventLog, "ServiceType")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ServiceStartType_Label, GetDataByName(eventLog, "StartType")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_ServiceAccount_Label, GetDataByName(eventLog, "AccountName")));
                        // The subject lines are read by the same names as in 4697 and print an
                        // empty value where EventData lacks them.
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_UserAccount_Label, GetDataByName(eventLog, "SubjectUserName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Domain_Label, GetDataByName(eventLog, "SubjectDomainName")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_UserSid_Label, GetDataByName(eventLog, "SubjectUserSid")));
                        result.AppendLine(string.Format("{0} {1}", L10n.Properties.Resources.Event_Computer_Label, eventLog.System.Computer));
                        return result.ToString();
                    // An unlisted ID returns the original message, not a partial summary.
                    default:
                        return logMessage;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. Whatever was already appended to result
                // is discarded, and the caller gets the raw message.
                log.Error(ex);
                return logMessage;
            }
        }

        #region Private

        /// <summary>
        /// Returns the trimmed Content of the EventData entry named name, optionally after
        /// replacing each Item1 token in subitems with its Item2 text. A missing entry gives an
        /// empty string, null Content gives null, and whitespace-only content gives an empty
        /// string.
        /// </summary>
        private static string GetDataByName(Event eventLog, string name, Tuple<string, string>[] subitems = null)
        {
            // Names are compared with ordinal, case-sensitive equality, and with duplicates only
            // the first entry counts. A null Data array throws here, which the catch in Preprocess
            // handles.
            var item = eventLog.Data.FirstOrDefault(x => x.Name == name);

            // An absent field becomes an empty string, so the caller's format still prints its
            // label.
            if (item == null) return string.Empty;

            // Without a table, or with nothing to translate, the content is only trimmed. The
            // null-conditional keeps a null Content as null, which string.Format prints as empty.
            if (subitems == null || string.IsNullOrWhiteSpace(item.Content)) return item.Content?.Trim();

            var content = item.Content;
            // Replacements run in array order, each over the result of the one before, with
            // ordinal matching. Example: "  %%1537 %%1538  " with the 4656 table becomes the
            // Event_4656_1537 text, a space, then the Event_4656_1538 text.
            foreach (var subitem in subitems)
                content = content.Replace(subitem.Item1, subitem.Item2);

            // Trimming after all replacements removes only the surrounding whitespace and keeps
            // the spaces between translated tokens.
            return content.Trim();
        }

        #endregion
    }
}
