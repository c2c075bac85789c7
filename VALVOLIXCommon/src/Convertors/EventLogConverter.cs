/*
 * Turns event-log records, given as XML text, into CEF extension strings whose UTF-8 byte count
 * stays within a caller's budget. Create removes the first xmlns declaration, deserializes the
 * text into an Event, and picks a category and field list from the event ID and, for some IDs,
 * from the channel. Each field value comes from GetDataByName, which finds a named Data item, can
 * swap %%-codes for localized resource text, and escapes the result with EscapeExtensionValue.
 * Text that is not an event record, or that fails to deserialize, is carried whole as a msg field
 * through GetMsgParameter and EscapeSymbols. All methods are static and no state is kept between
 * calls.
 */
namespace VALVOLIX.Common.Convertors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    using global::Helpers.Extensions;
    using global::Helpers.Utils.Xml;

    using VALVOLIX.Contracts.DataContracts;

    using VALVOLIX.Common.EventLogs.DataStructure;
    using VALVOLIX.Common.Extensions;
    using VALVOLIX.L10n.Properties;

    /// <summary>
    /// Конвертация системных жернальных записей в CEF-формат
    /// </summary>
    public class EventLogConverter
    {
        /// <summary>
        /// Builds CEF extension text for one event record, kept within lastSize UTF-8 bytes. Each
        /// recognised event ID appends its required fields, then an optional group; on overflow the
        /// last prefix that fit is returned. A blank message gives the bare template. Non-XML or
        /// unparsable input gives the template plus the raw text as msg. An unrecognised ID gives
        /// an empty string. defaultExtTemplate is formatted with the category and deviceFacility as
        /// arguments 0 and 1.
        /// </summary>
        public static string Create(MonitoringMethod method, string logMessage, string defaultExtTemplate, int lastSize)
        {
            // The facility is a fixed literal passed as format argument 1 on every path. Only the
            // category in argument 0 changes from case to case.
            string deviceFacility = "eventlog";

            // Blank or whitespace-only text yields the formatted template alone. Like every other
            // return of the bare template, it is not compared with lastSize, so a template longer
            // than the budget still comes back whole.
            if (string.IsNullOrWhiteSpace(logMessage))
                return string.Format(defaultExtTemplate, method.GetCategory(), deviceFacility);

            // Only text that begins with exactly "<Event" is treated as XML. Leading whitespace or
            // an XML declaration sends the record down this raw-text path instead.
            if (logMessage.StartsWith("<Event") == false)
            {
                string ext = string.Format(defaultExtTemplate, method.GetCategory(), deviceFacility);
                // The msg field gets whatever bytes the template leaves. For lastSize 1000 and a
                // 120-byte template the budget is 880; if " msg=" plus the escaped text needs
                // more, GetMsgParameter returns an empty string and only the template is returned.
                // A template larger than lastSize makes this budget negative, which also drops
                // msg.
                return ext + GetMsgParameter(logMessage, lastSize - Encoding.UTF8.GetByteCount(ext));
            }

            // Cuts from the character before the first "xmlns" up to, but not including, the next
            // ">". For <Event xmlns='ns'><System> the result is <Event><System>, so the elements
            // are parsed with no namespace. Any other attributes between xmlns and that ">" are
            // removed along with it. The index is above 0 here because the text starts with
            // "<Event".
            int firstIndex = logMessage.IndexOf("xmlns", StringComparison.Ordinal);
            int lastIndex = firstIndex > 0 ? logMessage.IndexOf(">", firstIndex, StringComparison.Ordinal) : -1;
            // Deserialization runs on the stripped text when an xmlns was found, otherwise on the
            // message as given.
            Event eventLog = XmlTools.SafeDeserialize<Event>(firstIndex > 0
                ? (logMessage.Substring(0, firstIndex - 1) + logMessage.Substring(lastIndex))
                : logMessage);
            // A null from SafeDeserialize is handled like non-XML input. The msg then carries the
            // original logMessage, xmlns included, not the stripped text.
            if (eventLog == null)
            {
                string ext = string.Format(defaultExtTemplate, method.GetCategory(), deviceFacility);
                return ext + GetMsgParameter(logMessage, lastSize - Encoding.UTF8.GetByteCount(ext));
            }

            // sb collects the full output, while result keeps the longest prefix that has passed a
            // size check. Each case first sets result to the bare template, so an early overflow
            // falls back to it.
            var sb = new StringBuilder();
            string result = string.Empty;

            // Group-membership IDs are tested before the switch. They are compared as text against
            // EventId, so only an exact decimal string such as "4728" matches. "04728", or a value
            // with spaces, misses here and finds no case in the switch either, giving an empty
            // string.
            if (new List<int>
                    {
                        4728, // изменение состава группы безопасности
                        4729, // изменение состава группы безопасности (удаление члена из группы)
                        4732, // изменение состава локальной группы безопасности (добавление члена в группу)
                        4733, // изменение состава локальной группы безопасности (удаление члена из группы)
                        4756, // изменение состава универсальной группы безопасности (добавление члена в группу)
                        4757, // изменение состава универсальной группы безопасности (удаление члена из группы)
                    }.Select(x => x.ToString()).Contains(eventLog.System.EventId))
            {
                // The category is fixed to UserChangesControl here. The method argument only affects the
                // fallback outputs above.
                result = string.Format(defaultExtTemplate, MonitoringMethod.UserChangesControl.GetCategory(), deviceFacility);
                sb.Append(result);
                // Required group for membership changes: the member, the acting subject and the
                // group name. These three must fit together or none of them is kept.
                sb.Append(" duser=" + GetDataByName(eventLog, "MemberName").ExtSubstring(50));
                sb.Append(" suser=" + GetDataByName(eventLog, "SubjectUserName").ExtSubstring(50));
                sb.Append(" LantevanIDSHSusergroup=" + GetDataByName(eventLog, "TargetUserName").ExtSubstring(128));
                // Sizes are counted in UTF-8 bytes, not characters, so a Cyrillic user name of 10
                // letters costs 20 bytes. If the required group does not fit, only the template is
                // returned.
                if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                {
                    return result;
                }

                // The required group becomes the fallback before the optional SIDs and domains are
                // added.
                result = sb.ToString();
                
                sb.Append(" duid=" + GetDataByName(eventLog, "MemberSid").ExtSubstring(128));
                sb.Append(" dntdom=" + GetDataByName(eventLog, "TargetDomainName").ExtSubstring(255));
                sb.Append(" LantevanIDSHSsidusergroup=" + GetDataByName(eventLog, "TargetSid").ExtSubstring(128));
                sb.Append(" sntdom=" + GetDataByName(eventLog, "SubjectDomainName").ExtSubstring(255));
                sb.Append(" suid=" + GetDataByName(eventLog, "SubjectUserSid").ExtSubstring(128));
                // The optional group is kept or dropped as a whole. With a 900-byte required part,
                // a 150-byte optional group and lastSize 1000, the 1050-byte total fails and the
                // 900-byte prefix is returned.
                if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                {
                    return result;
                }

                return sb.ToString();
            }

            // Most cases below repeat that pattern: template, required group, check, optional
            // group, check. Cases with a single check (1102, 11, 3010, 4656 and non-Security 4663)
            // return either everything or the bare template. Inside the switch the category comes
            // from the case itself.
            switch (eventLog.System.EventId)
            {
                case "4624":
                    // вход учетной записи в систему
                    result = string.Format(defaultExtTemplate, MonitoringMethod.LoginControl.GetCategory(), deviceFacility);
                    sb.Append(result);
                    // Successful logon: target account, domain, logon type, authentication
                    // package, workstation and address form the required group. The target SID and
                    // port are optional.
                    sb.Append(" duser=" +
                              GetDataByName(eventLog, "TargetUserName").ExtSubstring(50));
                    sb.Append(" dntdom=" + GetDataByName(eventLog, "TargetDomainName").ExtSubstring(255));
                    // LogonType is written as recorded. No code table is applied to it, unlike
                    // FailureReason in the failed-logon case.
                    sb.Append(" LantevanVALVOLIXLogonType=" + GetDataByName(eventLog, "LogonType").ExtSubstring(50));
                    sb.Append(" LantevanVALVOLIXAuthType=" + GetDataByName(eventLog, "AuthenticationPackageName").ExtSubstring(50));
                    sb.Append(" shost=" + GetDataByName(eventLog, "WorkstationName").ExtSubstring(50));
                    sb.Append(" src=" + GetDataByName(eventLog, "IpAddress").ExtSubstring(32));
                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    result = sb.ToString();
                    
                    sb.Append(" duid=" + GetDataByName(eventLog, "TargetUserSid").ExtSubstring(128));
                    sb.Append(" spt=" + GetDataByName(eventLog, "IpPort").ExtSubstring(8));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    return sb.ToString();
                case "4625":
                    // не выполнена попытка входа в систему с использованием учетной записи
                    result = string.Format(defaultExtTemplate, MonitoringMethod.LoginControl.GetCategory(), deviceFacility);
                    sb.Append(result);
                    sb.Append(" duser=" +
                              GetDataByName(eventLog, "TargetUserName").ExtSubstring(50));
                    sb.Append(" dntdom=" + GetDataByName(eventLog, "TargetDomainName").ExtSubstring(255));
                    // FailureReason codes found in the table are replaced by localized resource
                    // text before escaping. A code not listed stays in its raw %% form.
                    sb.Append(
                        " reason= " +
                        GetDataByName(
                            eventLog,
                            "FailureReason",
                            new Tuple<string, string>[]
                                {
                                    new Tuple<string, string>(
                                        "%%2305", Resources.Event_4625_2305),
                                    new Tuple<string, string>(
                                        "%%2309", Resources.Event_4625_2309),
                                    new Tuple<string, string>(
                                        "%%2310", Resources.Event_4625_2310),
                                    new Tuple<string, string>(
                                        "%%2311", Resources.Event_4625_2311),
                                    new Tuple<string, string>(
                                        "%%2312", Resources.Event_4625_2312),
                                    new Tuple<string, string>(
                                        "%%2313", Resources.Event_4625_2313),
                                }).ExtSubstring(128));
                    sb.Append(" LantevanVALVOLIXLogonType=" + GetDataByName(eventLog, "LogonType").ExtSubstring(50));
                    sb.Append(" LantevanVALVOLIXAuthType=" + GetDataByName(eventLog, "AuthenticationPackageName").ExtSubstring(50));
                    sb.Append(" src=" + GetDataByName(eventLog, "IpAddress").ExtSubstring(32));
                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    result = sb.ToString();
                    
                    // For failed logons the source port is the only optional field.
                    sb.Append(" spt=" + GetDataByName(eventLog, "IpPort").ExtSubstring(8));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    return sb.ToString();
                case "1102":
                    // очищен журнал событий безопасности
                    result = string.Format(defaultExtTemplate, MonitoringMethod.SystemActivity.GetCategory(), deviceFacility);
                    sb.Append(result);
                    // The four subject fields are added without ExtSubstring and checked once, so
                    // an overflow leaves only the template.
                    sb.Append(" suser=" +
                              GetDataByName(eventLog, "SubjectUserName"));
                    sb.Append(" sntdom=" + GetDataByName(eventLog, "SubjectDomainName"));
                    sb.Append(" suid=" +
                              GetDataByName(eventLog, "SubjectUserSid"));
                    sb.Append(" spt=" +
                              GetDataByName(eventLog, "IpPort"));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    return sb.ToString();
                case "4672":
                    // выдача специальных привилегий учетной записи
                    result = string.Format(defaultExtTemplate, MonitoringMethod.LoginControl.GetCategory(), deviceFacility);
                    sb.Append(result);
                    // Only the subject user name is required for special-privilege logons. Domain
                    // and SID are optional.
                    sb.Append(" suser=" +
                              GetDataByName(eventLog, "SubjectUserName").ExtSubstring(50));
                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    result = sb.ToString();
                    
                    sb.Append(" sntdom=" + GetDataByName(eventLog, "SubjectDomainName").ExtSubstring(255));
                    sb.Append(" suid=" +
                              GetDataByName(eventLog, "SubjectUserSid").ExtSubstring(128));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    return sb.ToString();
                case "4720":
                    // учетная запись пользователя создана
                case "4726":
                    // учетная запись пользователя удалена
                    result = string.Format(defaultExtTemplate, MonitoringMethod.UserChangesControl.GetCategory(), deviceFacility);
                    // 4720 has no body of its own and runs this one, so created and deleted
                    // accounts produce the same field set under UserChangesControl.
                    sb.Append(result);
                    sb.Append(" duser=" + GetDataByName(eventLog, "TargetUserName").ExtSubstring(50));
                    sb.Append(" suser=" +
                              GetDataByName(eventLog, "SubjectUserName").ExtSubstring(50));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    result = sb.ToString();
                    
                    sb.Append(" dntdom=" + GetDataByName(eventLog, "TargetDomainName").ExtSubstring(255));
                    sb.Append(" duid=" + GetDataByName(eventLog, "TargetSid").ExtSubstring(128));
                    sb.Append(" sntdom=" + GetDataByName(eventLog, "SubjectDomainName").ExtSubstring(255));
                    sb.Append(" suid=" +
                              GetDataByName(eventLog, "SubjectUserSid").ExtSubstring(128));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    return sb.ToString();
                case "4778":
                    // сессия подключена в заново
                case "4779":
                    // сессия отключена
                    result = string.Format(defaultExtTemplate, MonitoringMethod.SystemActivity.GetCategory(), deviceFacility);
                    sb.Append(result);
                    // Session events read AccountName and AccountDomain, not the Subject* items
                    // used by other cases, and pass them without ExtSubstring.
                    sb.Append(" suser=" +
                              GetDataByName(eventLog, "AccountName"));
                    sb.Append(" sntdom=" + GetDataByName(eventLog, "AccountDomain"));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    // Session name, client host and client address form the optional group.
                    result = sb.ToString();
                    
                    sb.Append(" LantevanVALVOLIXSessionName= " + GetDataByName(eventLog, "SessionName"));
                    sb.Append(" shost=" + GetDataByName(eventLog, "ClientName"));
                    sb.Append(" src=" + GetDataByName(eventLog, "ClientAddress"));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }
                    
                    return sb.ToString();

                case "11":
                    // WMI операция
                    result = string.Format(defaultExtTemplate, MonitoringMethod.SystemActivity.GetCategory(), deviceFacility);
                    // User, operation and namespace are checked once together, so an overflow
                    // returns only the template.
                    sb.Append(result);
                    sb.Append(" suser=" + GetDataByName(eventLog, "User"));
                    sb.Append(" LantevanVALVOLIXWmiOperation= " + GetDataByName(eventLog, "Operation"));
                    sb.Append(" LantevanVALVOLIXWmiNamespace= " + GetDataByName(eventLog, "Namespace"));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    return sb.ToString();

                case "4660":
                    // Событие Касперского
                    if (eventLog.System.Channel.Contains("Kaspersky") == false)
                    {
                        // Не добавляем в TOP и в генератор по правилам это событие
                        return string.Empty;
                    }

                    // Only records whose channel contains the literal tested above, as a
                    // case-sensitive substring, reach here. Any other 4660 record has already
                    // returned an empty string, the same result as an unknown ID.
                    result = string.Format(defaultExtTemplate, MonitoringMethod.SystemActivity.GetCategory(), deviceFacility);
                    sb.Append(result);
                    // These Data names are Russian labels matched with ==, so they must agree
                    // exactly. The source literal "Результат\\Описание" stands for a name with a
                    // single backslash.
                    sb.Append(" LantevanVALVOLIXKasperskyEventType= " + GetDataByName(eventLog, "Тип события"));
                    sb.Append(" suser=" + GetDataByName(eventLog, "Пользователь"));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    result = sb.ToString();
                    
                    // The object, result description, type, name and threat level are optional.
                    // They are added together after the event type and user have fit.
                    sb.Append(" LantevanVALVOLIXObjectName= " + GetDataByName(eventLog, "Объект"));
                    sb.Append(" LantevanVALVOLIXKasperskyResult= " + GetDataByName(eventLog, "Результат\\Описание"));
                    sb.Append(" LantevanVALVOLIXKasperskyResultType= " + GetDataByName(eventLog, "Результат\\Тип"));
                    sb.Append(" LantevanVALVOLIXKasperskyResultName= " + GetDataByName(eventLog, "Результат\\Название"));
                    sb.Append(" LantevanVALVOLIXKasperskyThreatSever= " + GetDataByName(eventLog, "Результат\\Степень угрозы"));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    return sb.ToString();
                case "4724":
                    // для учетной записи был произведен сброс пароля
                case "4738":
                    // изменено учетная запись пользователя
                case "4740":
                    // учетная запись заблокирована (в источнике был журнал Security)
                    if (eventLog.System.Channel == "Security")
                    {
                        // 4724 and 4738 fall into this body with 4740. The channel must equal
                        // "Security" exactly and case-sensitively. Those records add subject SID,
                        // name and domain to the required group. Any other channel takes the
                        // shorter form below, which has no subject fields.
                        result = string.Format(defaultExtTemplate, MonitoringMethod.UserChangesControl.GetCategory(), deviceFacility);
                        sb.Append(result);
                        sb.Append(" suid=" + GetDataByName(eventLog, "SubjectUserSid"));
                        sb.Append(" suser=" +
                                  GetDataByName(eventLog, "SubjectUserName"));
                        sb.Append(" sntdom=" + GetDataByName(eventLog, "SubjectDomainName"));
                        sb.Append(" duser=" +
                                  GetDataByName(eventLog, "TargetUserName").ExtSubstring(50));
                        if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                        {
                            return result;
                        }

                        result = sb.ToString();
                        
                        sb.Append(" dntdom=" + GetDataByName(eventLog, "TargetDomainName").ExtSubstring(255));
                        sb.Append(" duid=" + GetDataByName(eventLog, "TargetSid").ExtSubstring(128));

                        if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                        {
                            return result;
                        }

                        return sb.ToString();
                    }

                    // запись из Directory Service
                    result = string.Format(defaultExtTemplate, MonitoringMethod.UserChangesControl.GetCategory(), deviceFacility);
                    sb.Append(result);
                    sb.Append(" duser=" + GetDataByName(eventLog, "TargetUserName").ExtSubstring(50));
                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    result = sb.ToString();
                    
                    sb.Append(" dntdom=" + GetDataByName(eventLog, "TargetDomainName").ExtSubstring(255));
                    sb.Append(" duid=" + GetDataByName(eventLog, "TargetSid").ExtSubstring(128));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    return sb.ToString();
                case "4657":
                    // изменение значения ключа реестра
                    result = string.Format(defaultExtTemplate, MonitoringMethod.RegeditControl.GetCategory(), deviceFacility);
                    sb.Append(result);
                    // Registry change: path, value name, process, operation type, old and new
                    // values and the subject name form the required group. Subject domain and SID
                    // are optional.
                    sb.Append(" LantevanVALVOLIXRegistryPath=" + GetDataByName(eventLog, "ObjectName").ExtSubstring(255));
                    sb.Append(" LantevanVALVOLIXRegistryKey=" + GetDataByName(eventLog, "ObjectValueName").ExtSubstring(128));
                    sb.Append(" sproc=" + GetDataByName(eventLog, "ProcessName").ExtSubstring(128));
                    // OperationType codes %%1904, %%1905 and %%1906 become localized text. Other
                    // codes pass through unchanged.
                    sb.Append(" LantevanVALVOLIXRegistryOperationType=" +
                              GetDataByName(
                                  eventLog,
                                  "OperationType",
                                  new Tuple<string, string>[]
                                      {
                                          new Tuple<string, string>(
                                              "%%1904", Resources.Event_4657_1904),
                                          new Tuple<string, string>(
                                              "%%1905", Resources.Event_4657_1905),
                                          new Tuple<string, string>(
                                              "%%1906", Resources.Event_4657_1906),
                                      }).ExtSubstring(50));
                    sb.Append(" LantevanVALVOLIXRegistryOldValue=" + GetDataByName(eventLog, "OldValue").ExtSubstring(128));
                    sb.Append(" LantevanVALVOLIXRegistryNewValue=" + GetDataByName(eventLog, "NewValue").ExtSubstring(128));
                    sb.Append(" suser=" +
                              GetDataByName(eventLog, "SubjectUserName").ExtSubstring(50));
                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    result = sb.ToString();
                    
                    sb.Append(" sntdom=" + GetDataByName(eventLog, "SubjectDomainName").ExtSubstring(255));
                    sb.Append(" suid=" +
                              GetDataByName(eventLog, "SubjectUserSid").ExtSubstring(128));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    return sb.ToString();

                // Records from the Security channel are reported under SystemActivity. All others fall
                // through to the FileControl form below, which translates operation codes, applies
                // no length caps and has a single size check.
                case "4663":
                    // предпринята попытка доступа к объекту
                    if (eventLog.System.Channel == "Security")
                    {
                        // Security-channel access attempts: object, process and subject name are
                        // required, while domain and SID are optional.
                        result = string.Format(defaultExtTemplate, MonitoringMethod.SystemActivity.GetCategory(), deviceFacility);
                        sb.Append(result);
                        sb.Append(" LantevanVALVOLIXObjectName= " + GetDataByName(eventLog, "ObjectName").ExtSubstring(255));
                        sb.Append(" sproc=" + GetDataByName(eventLog, "ProcessName").ExtSubstring(128));
                        sb.Append(" suser=" +
                                  GetDataByName(eventLog, "SubjectUserName").ExtSubstring(50));
                        if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                        {
                            return result;
                        }

                        result = sb.ToString();
                        
                        sb.Append(" sntdom=" + GetDataByName(eventLog, "SubjectDomainName").ExtSubstring(255));
                        sb.Append(" suid=" +
                                  GetDataByName(eventLog, "SubjectUserSid").ExtSubstring(128));

                        if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                        {
                            return result;
                        }

                        return sb.ToString();
                    }

                    // запись из Microsoft-Windows-Audit-API-Events/Operational
                    result = string.Format(defaultExtTemplate, MonitoringMethod.FileControl.GetCategory(), deviceFacility);
                    // This path is taken for any channel other than "Security". It builds the same
                    // field set as case 4656 and reuses the Event_4656 resources.
                    sb.Append(result);
                    sb.Append(" filePath=" + GetDataByName(eventLog, "ObjectName"));
                    sb.Append(" sproc=" + GetDataByName(eventLog, "ProcessName"));
                    // AccessList can list several codes. Each table entry is replaced wherever it
                    // occurs, so "%%4417 %%4418" becomes two resource texts, and codes not in the
                    // table stay raw.
                    sb.Append(" LantevanVALVOLIXFileOperationType=" +
                               GetDataByName(
                                   eventLog,
                                   "AccessList",
                                   new Tuple<string, string>[]
                                       {
                                           new Tuple<string, string>(
                                               "%%4417", Resources.Event_4656_4417),
                                           new Tuple<string, string>(
                                               "%%4418", Resources.Event_4656_4418),
                                           new Tuple<string, string>(
                                               "%%1537", Resources.Event_4656_1537),
                                           new Tuple<string, string>(
                                               "%%1538", Resources.Event_4656_1538),
                                           new Tuple<string, string>(
                                               "%%4421", Resources.Event_4656_4421),
                                       }));
                    sb.Append(" suser=" +
                              GetDataByName(eventLog, "SubjectUserName"));
                    sb.Append(" sntdom=" + GetDataByName(eventLog, "SubjectDomainName"));
                    sb.Append(" suid=" +
                              GetDataByName(eventLog, "SubjectUserSid"));
                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    return sb.ToString();

                case "4656":
                    // запрошен дескриптор с возможностью доступа к объекту
                    result = string.Format(defaultExtTemplate, MonitoringMethod.FileControl.GetCategory(), deviceFacility);
                    // The handle-request case does not test the channel. It always uses
                    // FileControl with one size check, so an overflow returns only the template.
                    sb.Append(result);
                    sb.Append(" filePath=" + GetDataByName(eventLog, "ObjectName"));
                    sb.Append(" sproc=" + GetDataByName(eventLog, "ProcessName"));
                    sb.Append(" LantevanVALVOLIXFileOperationType=" +
                               GetDataByName(
                                   eventLog,
                                   "AccessList",
                                   new Tuple<string, string>[]
                                       {
                                           new Tuple<string, string>(
                                               "%%4417", Resources.Event_4656_4417),
                                           new Tuple<string, string>(
                                               "%%4418", Resources.Event_4656_4418),
                                           new Tuple<string, string>(
                                               "%%1537", Resources.Event_4656_1537),
                                           new Tuple<string, string>(
                                               "%%1538", Resources.Event_4656_1538),
                                           new Tuple<string, string>(
                                               "%%4421", Resources.Event_4656_4421),
                                       }));
                    sb.Append(" suser=" +
                              GetDataByName(eventLog, "SubjectUserName"));
                    sb.Append(" sntdom=" + GetDataByName(eventLog, "SubjectDomainName"));
                    sb.Append(" suid=" +
                              GetDataByName(eventLog, "SubjectUserSid"));
                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    return sb.ToString();
                case "4697":
                    // установка сервиса
                    result = string.Format(defaultExtTemplate, MonitoringMethod.SystemActivity.GetCategory(), deviceFacility);
                    sb.Append(result);
                    // Service installation: name, file, type, start type, account and subject name
                    // are required. The subject domain and SID are optional.
                    sb.Append(" sourceServiceName=" + GetDataByName(eventLog, "ServiceName").ExtSubstring(50));
                    sb.Append(" LantevanVALVOLIXServiceFileName=" + GetDataByName(eventLog, "ServiceFileName").ExtSubstring(255));
                    sb.Append(" LantevanVALVOLIXServiceType=" + GetDataByName(eventLog, "ServiceType").ExtSubstring(50));
                    sb.Append(" LantevanVALVOLIXServiceStartType=" + GetDataByName(eventLog, "ServiceStartType").ExtSubstring(50));
                    sb.Append(" LantevanVALVOLIXServiceAccount=" + GetDataByName(eventLog, "ServiceAccount").ExtSubstring(50));
                    sb.Append(" suser=" +
                              GetDataByName(eventLog, "SubjectUserName").ExtSubstring(50));
                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    result = sb.ToString();
                    
                    sb.Append(" sntdom=" + GetDataByName(eventLog, "SubjectDomainName").ExtSubstring(255));
                    sb.Append(" suid=" +
                              GetDataByName(eventLog, "SubjectUserSid").ExtSubstring(128));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    return sb.ToString();
                case "4698":
                    // создание задачи планировщика
                    result = string.Format(defaultExtTemplate, MonitoringMethod.SystemActivity.GetCategory(), deviceFacility);
                    sb.Append(result);
                    // The task name comes from Data; the command below does not.
                    sb.Append(" LantevanVALVOLIXTaskName=" + GetDataByName(eventLog, "TaskName").ExtSubstring(128));

                    // The Command is read from the raw message, not from the deserialized Data,
                    // because it sits entity-encoded inside the task content. Only the first
                    // "&lt;Command&gt;" and the first "&lt;/Command&gt;" are used. A match at
                    // index 0 is not accepted, which the "<Event" prefix rules out anyway.
                    var commandBegin = logMessage.IndexOf("&lt;Command&gt;", StringComparison.Ordinal);
                    var commandEnd = logMessage.IndexOf("&lt;/Command&gt;", StringComparison.Ordinal);
                    if (commandBegin > 0 && commandEnd > 0)
                    {
                        // 15 is the length of "&lt;Command&gt;" (4 + 7 + 4), so the start moves
                        // past the opening tag. For "...&lt;Command&gt;cmd.exe&lt;/Command&gt;"
                        // the substring is "cmd.exe". Entities inside the command stay encoded as
                        // they appear in the raw text.
                        commandBegin += 15;
                        // This raw text skips GetDataByName, so escaping is applied here directly:
                        // a backslash or "=" in the command becomes "\\" or "\=". If either marker
                        // is missing, no command field is written and the remaining fields are
                        // still added.
                        sb.Append(" LantevanVALVOLIXTaskCommand=" +
                                  EscapeExtensionValue(logMessage.Substring(commandBegin, (commandEnd - commandBegin))).ExtSubstring(255));
                    }

                    sb.Append(" suser=" + GetDataByName(eventLog, "SubjectUserName").ExtSubstring(50));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    result = sb.ToString();
                    
                    sb.Append(" sntdom=" +
                              GetDataByName(eventLog, "SubjectDomainName").ExtSubstring(50));
                    sb.Append(" suid=" + GetDataByName(eventLog, "SubjectUserSid").ExtSubstring(128));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    return sb.ToString();
                case "7040":
                    // изменен тип запуска службы
                    result = string.Format(defaultExtTemplate, MonitoringMethod.SystemActivity.GetCategory(), deviceFacility);
                    sb.Append(result);
                    // Start-type changes read positional items. param1 to param3 hold the service
                    // name and the old and new start types and are required.
                    sb.Append(" sourceServiceName=" + GetDataByName(eventLog, "param1").ExtSubstring(255));
                    sb.Append(" LantevanVALVOLIXServiceStartTypeOldValue=" + GetDataByName(eventLog, "param2").ExtSubstring(50));
                    sb.Append(" LantevanVALVOLIXServiceStartTypeNewValue=" + GetDataByName(eventLog, "param3").ExtSubstring(50));
                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    result = sb.ToString();

                    // param4 is the only optional field. If it overflows, the three required
                    // fields remain.
                    sb.Append(" LantevanVALVOLIXServiceAlias=" + GetDataByName(eventLog, "param4").ExtSubstring(50));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }
                    
                    return sb.ToString();
                case "3010":
                    // запрос DNS
                    result = string.Format(defaultExtTemplate, MonitoringMethod.SystemActivity.GetCategory(), deviceFacility);
                    sb.Append(result);
                    // The DNS query name, type and server address are checked once together, so an
                    // overflow returns only the template.
                    sb.Append(" LantevanVALVOLIXDomaiQueryName = " + GetDataByName(eventLog, "QueryName"));
                    sb.Append(" LantevanVALVOLIXDomaiQueryType = " + GetDataByName(eventLog, "QueryType"));
                    sb.Append(" LantevanVALVOLIXDnsServerIpAddress = " + GetDataByName(eventLog, "DnsServerIpAddress"));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    return sb.ToString();
                case "7045":
                    // установлена служба
                    if (eventLog.System.Channel == "System")
                    {
                        // In the "System" channel, service name, image path and type are required,
                        // while start type and account are optional.
                        result = string.Format(defaultExtTemplate, MonitoringMethod.SystemActivity.GetCategory(), deviceFacility);
                        sb.Append(result);
                        sb.Append(" sourceServiceName= " + GetDataByName(eventLog, "ServiceName"));
                        sb.Append(" LantevanVALVOLIXServiceFileName = " + GetDataByName(eventLog, "ImagePath"));
                        sb.Append(" LantevanVALVOLIXServiceType = " + GetDataByName(eventLog, "ServiceType"));

                        if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                        {
                            return result;
                        }

                        result = sb.ToString();
                        
                        sb.Append(" LantevanVALVOLIXServicStartType = " + GetDataByName(eventLog, "StartType"));
                        sb.Append(" LantevanVALVOLIXServiceAccount = " + GetDataByName(eventLog, "AccountName"));

                        if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                        {
                            return result;
                        }

                        return sb.ToString();
                    }

                    // запись из Microsoft-Windows-Services/Operational
                    result = string.Format(defaultExtTemplate, MonitoringMethod.SystemActivity.GetCategory(), deviceFacility);
                    // Other channels read the positional param1 to param4 like case 7040, but
                    // without ExtSubstring.
                    sb.Append(result);
                    sb.Append(" sourceServiceName=" + GetDataByName(eventLog, "param1"));
                    sb.Append(" LantevanVALVOLIXServiceStartTypeOldValue=" + GetDataByName(eventLog, "param2"));
                    sb.Append(" LantevanVALVOLIXServiceStartTypeNewValue=" + GetDataByName(eventLog, "param3"));
                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    result = sb.ToString();
                    
                    sb.Append(" LantevanVALVOLIXServiceAlias=" + GetDataByName(eventLog, "param4"));

                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }
                    
                    return sb.ToString();
                case "4688":
                    // запуск процесса
                    result = string.Format(defaultExtTemplate, MonitoringMethod.ProcessControl.GetCategory(), deviceFacility);
                    sb.Append(result);
                    // Process creation, under ProcessControl: new process, command line, parent
                    // process and subject name are required. Domain and SID are optional.
                    sb.Append(" sproc=" + GetDataByName(eventLog, "NewProcessName").ExtSubstring(128));
                    sb.Append(" LantevanVALVOLIXCommandLine=" + GetDataByName(eventLog, "CommandLine").ExtSubstring(255));
                    sb.Append(" LantevanVALVOLIXParentProcessName=" + GetDataByName(eventLog, "ParentProcessName").ExtSubstring(128));
                    sb.Append(" suser=" +
                              GetDataByName(eventLog, "SubjectUserName").ExtSubstring(128));
                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    result = sb.ToString();
                    
                    sb.Append(" sntdom=" +
                              GetDataByName(eventLog, "SubjectDomainName").ExtSubstring(255));
                    sb.Append(" suid=" +
                              GetDataByName(eventLog, "SubjectUserSid").ExtSubstring(128));
                    if (Encoding.UTF8.GetByteCount(sb.ToString()) > lastSize)
                    {
                        return result;
                    }

                    return sb.ToString();
            }

            // IDs with no case, including a null EventId, end here with an empty string. This
            // differs from the template-only result of an overflow.
            return string.Empty;
        }

        /// <summary>
        /// Escapes "=" for the raw msg field. GetMsgParameter is its only caller.
        /// </summary>
        private static string EscapeSymbols(string log)
        {
            // Inserts a backslash before each "=" not already preceded by one, so "a=b\=c" becomes
            // "a\=b\=c". A leading "=" is matched through the ^ alternative. Lookbehinds read the
            // original text, so "a==b" becomes "a\=\=b". Backslashes, carriage returns and line
            // feeds are left as they are, unlike in EscapeExtensionValue.
            log = Regex.Replace(log, @"((?<=[^\\])|(?<=^))=", @"\=");
            
            return log;
        }

        /// <summary>
        /// Escapes a CEF extension value: backslash, "=", CR and LF. Null and empty input are
        /// returned unchanged, so null content concatenates as an empty field.
        /// </summary>
        private static string EscapeExtensionValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Backslashes must be doubled first. Doing that after the "=" step would double the
            // backslashes just inserted. For C:\a=1 the result is C:\\a\=1, and a CR LF inside a
            // value becomes the four visible characters \r\n.
            return value
                .Replace("\\", "\\\\")
                .Replace("=", "\\=")
                .Replace("\r", "\\r")
                .Replace("\n", "\\n");
        }

        /// <summary>
        /// Получение значение данных по имени
        /// </summary>
        /// <param name="eventLog">событие журнала</param>
        /// <param name="name">имя</param>
        /// <param name="subitems">Подзамена</param>
        /// <returns>Данные</returns>
        private static string GetDataByName(Event eventLog, string name, Tuple<string, string>[] subitems = null)
        {
            // The first item whose Name equals name exactly (ordinal, case-sensitive) wins. Later
            // duplicates are ignored, and a missing item gives an empty string.
            Data data = eventLog.Data.FirstOrDefault(x => x.Name == name);
            if (data == null)
            {
                return string.Empty;
            }

            // Without a substitution table, or when the content is null or blank, the trimmed
            // content is escaped directly. Null content stays null through ?., and whitespace-only
            // content trims to an empty string.
            if (subitems == null || string.IsNullOrWhiteSpace(data.Content) == true)
            {
                return EscapeExtensionValue(data.Content?.Trim());
            }

            var result = data.Content;
            // Replacements run in array order over the whole text, so text inserted by an earlier
            // entry is also searched by later entries.
            foreach (var subitem in subitems)
            {
                result = result.Replace(subitem.Item1, subitem.Item2);
            }

            // Trimming and escaping come after substitution, so any "=" or backslash inside
            // resource text is escaped too.
            return EscapeExtensionValue(result.Trim());
        }

        /// <summary>
        /// Here lastSize is the remaining budget computed by Create, not the overall limit.
        /// </summary>
        private static string GetMsgParameter(string logMessage, int lastSize)
        {
            // The leading space separates msg from the template text. EscapeSymbols is used here,
            // not EscapeExtensionValue, so only "=" is escaped.
            var  msgParameter = " msg=" + EscapeSymbols(logMessage);
            // The whole field is dropped rather than shortened: a 500-byte field against a
            // 480-byte budget gives an empty string.
            return Encoding.UTF8.GetByteCount(msgParameter) > lastSize
                ? string.Empty
                : msgParameter;
        }
    }
}
