/*
 * Builds one line of CEF syslog text from a CefMessage and returns it as UTF-8 bytes.
 * ConvertCefMessage formats a header and the base fields first. It appends the organization fields
 * only when they fit the 1200-byte budget. It then asks GetExtension for method-specific fields,
 * sized to the bytes that remain. GetExtension picks a monitoring method from the numeric
 * signature and either fills the fields itself or hands the log text to a converter.
 * GetBytesUtf8WithTrim is the single exit that flattens line breaks and tabs before encoding.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using VALVOLIX.Common.Extensions;
using VALVOLIX.Contracts.DataContracts;
using NLog;

using Helpers.Extensions;

namespace VALVOLIX.Common.Convertors
{
	public class CefConverter
	{
		readonly Logger log = LogManager.GetLogger(typeof(CefConverter).ToString());
		readonly CultureInfo culture = new CultureInfo("en-US");
		/// <summary>
		/// Each of these is replaced by a single space, so the record stays on one syslog line.
		/// </summary>
		readonly string[] unnecessaryStrings = new string[] { "\n", "\r", "\t" };
		const int MaxSize = 1200;
		readonly string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
		readonly Regex regexIpPort = new Regex(@"\d{1,3}(\.\d{1,3}){3}(:\d{1,6}){0,1}", RegexOptions.Compiled);


		/// <summary>
		/// Alert levels 0, 1 and 2 map to severities 0, 6 and 8; every other value, negative ones
		/// included, maps to 10.
		/// </summary>
		public static int ConvertLevelToSeverity(int alertLevel)
		{
			switch (alertLevel)
			{
				case 0: return 0;
				case 1: return 6;
				case 2: return 8;
				default: return 10;
			}
		}

		public static string EscapeSymbols(string log)
		{
			// Escapes each '=' not already preceded by a backslash, including one at the start:
			// "a=b\=c" becomes "a\=b\=c".
			return Regex.Replace(log, @"((?<=[^\\])|(?<=^))=", @"\=");
		}

		public byte[] ConvertCefMessage(CefMessage message, string serverId, Guid organizationId, string organizationName)
		{
			var dateString = message.DateTimeOffset.ToString("MMM dd HH:mm:ss.fff", culture);

			// Epoch milliseconds for the rt field.
			long timestamp = (long)(message.DateTimeOffset.ToUniversalTime().Subtract(new DateTime(1970, 1, 1))).TotalMilliseconds;

			// cnt is the sum of the detail counts when there are any details, otherwise
			// Alert.Total; the anomaly flag is appended only when IsAnomaly is set.
			var output =
				String.Format("{0} HS-Server CEF:1|Lantevan|IDS HS|{1}|{2}|{3}|{4}|LantevanIDSHShost={5} LantevanIDSHShostId={6} ExternalID={7} deviceExternalId={8} cnt={9} dvc={10} dvcmac={11} rt={12}{13} LantevanVALVOLIXThreatcat={14}",
							 dateString,							 
							 version,
							 GetSig(message).ExtSubstring(120),
							 message.Alert.Description.ExtSubstring(250),
							 ConvertLevelToSeverity(message.Alert.Level),
							 message.Name.ExtSubstring(100),
							 message.HostId,
							 message.Id,
							 serverId,
							 message.Alert.Details != null && message.Alert.Details.Count > 0 ?
								message.Alert.Details.Sum(l => l.Count) : message.Alert.Total,
							 message.Ip,
							 message.Mac,
							 timestamp,
							 message.IsAnomaly ? " LantevanVALVOLIXAnomaly=1" : string.Empty,
							 message.Category.ExtSubstring(140)).Trim();

			var outputLength = Encoding.UTF8.GetByteCount(output);
			var deviceInfo = String.Format(" LantevanVALVOLIXOrgID={0} LantevanVALVOLIXOrgName={1} ", organizationId, organizationName.ExtSubstring(100));

			// When the base text alone reaches MaxSize, or the organization fields would push it
			// past MaxSize, both they and the extension are dropped. The base is then sent as it
			// is, even if it exceeds 1200 bytes.
			if (outputLength >= MaxSize || outputLength + Encoding.UTF8.GetByteCount(deviceInfo) > MaxSize)
				return GetBytesUtf8WithTrim(output);

			output += deviceInfo;
			if (message.Log == null) return GetBytesUtf8WithTrim(output);

			// The extension gets the bytes left over: with 900 bytes used, it has 300.
			output = output + GetExtension(message, MaxSize - Encoding.UTF8.GetByteCount(output));
			log.Debug(String.Format("Sending syslog message: {0}.", output));

			return GetBytesUtf8WithTrim(output);
		}

		public string GetIpPortString(string value, string ipName, string portName)
		{
			if (String.IsNullOrEmpty(value))
				return String.Empty;

			var values = value.Split(':');
			var portString = string.Empty;

			if (values.Length > 1)
				portString = String.Format(" {0}={1}", portName, values[1]);

			return String.Format(" {0}={1}{2}", ipName, values[0], portString);
		}

		public string GetSrcDstFromHostLog(string value)
		{
			var matches = regexIpPort.Matches(value);

			if (matches.Count < 2)
				return String.Empty;

			return String.Format("{0}{1}", GetIpPortString(matches[0].Value, "src", "spt"), GetIpPortString(matches[1].Value, "dst", "dpt"));
		}

		byte[] GetBytesUtf8WithTrim(string value)
		{
			// Trimming happens before replacement, so trailing line breaks disappear while an
			// inner "\r\n" becomes two spaces.
			var resultValue = value.Trim();

			foreach (var s in unnecessaryStrings)
			{
				resultValue = resultValue.Replace(s, " ");
			}

			return Encoding.UTF8.GetBytes(resultValue);
		}
		
		/// <summary>
		/// Any exception, such as a non-numeric SigId, is logged and yields an empty extension, so
		/// the message still goes out without it.
		/// </summary>
		string GetExtension(CefMessage message, int lastSize)
		{
			try
			{
				var sig = Int32.Parse(message.Alert.SigId);
				var monitoringMethod = MonitoringMethod.Unknown;

				// The first method whose range contains sig wins. If none matches, the method
				// stays Unknown and the default branch is used.
				foreach (MonitoringMethod tempMethod in Enum.GetValues(typeof(MonitoringMethod)))
				{
					if (tempMethod.GetMinSig() <= sig &&
						sig <= tempMethod.GetMaxSig())
					{
						monitoringMethod = tempMethod;
						break;
					}
				}

				switch (monitoringMethod)
				{
					case MonitoringMethod.ProcessControl:
					case MonitoringMethod.ApplicationControlLibraries:
					case MonitoringMethod.ApplicationControlServices:
					case MonitoringMethod.FileControl:
					case MonitoringMethod.RegeditControl:
					case MonitoringMethod.LocalAgentRules:
					case MonitoringMethod.HardwareConfigurationControl:
						log.Debug(String.Format("parsing-event:{0}-{1}", lastSize, message.Log.Log));
						return EventLogConverter.Create(monitoringMethod, message.Log.Log, "deviceFacility={1} cat={0}", lastSize);

					case MonitoringMethod.InstallAppControl:
						const string installAppFacility = "deviceFacility=newsoft cat=InstallAppControl";
						log.Debug(String.Format("parsing-inst:{0}-{1}", lastSize, message.Log.Log));
						// The facility text's own bytes are subtracted, so the converter only gets
						// what remains after it.
						return installAppFacility + InstallAppConverter.Create(message.Log.Log, lastSize - Encoding.UTF8.GetByteCount(installAppFacility));

					case MonitoringMethod.CommandControl:
						const string commandFacility = "deviceFacility=command_control cat=CommandControl";
						log.Debug(String.Format("parsing-command:{0}-{1}", lastSize, message.Log.Log));
						return commandFacility + GetMsgParameter(message.Log.Log, lastSize - Encoding.UTF8.GetByteCount(commandFacility));

					case MonitoringMethod.AppControl:
						const string appFacility = "deviceFacility=applog cat=AppControl";
						log.Debug(String.Format("parsing-app:{0}-{1}", lastSize, message.Log.Log));
						return appFacility + GetMsgParameter(message.Log.Log, lastSize - Encoding.UTF8.GetByteCount(appFacility));

					case MonitoringMethod.NetAgentRules:
						// Adds src/spt and dst/dpt from the first two address matches in the log,
						// or nothing when fewer than two are found.
						var netFacility = String.Format("deviceFacility=snort cat=NetAgentRules{0}", GetSrcDstFromHostLog(message.Log.Log));
						log.Debug(String.Format("parsing-net:{0}-{1}", lastSize, message.Log.Log));
						return netFacility + NetConverter.Create(message.Log.Log, lastSize - Encoding.UTF8.GetByteCount(netFacility));

					case MonitoringMethod.FileHashControl:
						log.Debug(String.Format("parsing-hash:{0}", message.Log.Log));
						var hashDetails = message.Log.Log
									.Replace("file created: ", "filePath=")
									.Replace("hash: ", "LantevanVALVOLIXFileHash=");
						const string hashFacility = "deviceFacility=integritycontrol cat=SystemActivity";
						// Like the msg of the other methods, the hash details are sent whole or not at all.
						return Encoding.UTF8.GetByteCount(hashFacility + " " + hashDetails) <= lastSize ? hashFacility + " " + hashDetails : hashFacility;
					default:
						return "deviceFacility=none cat=none";
				}

			}
			catch (Exception ex)
			{
				log.Error(ex);
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns the escaped msg whole if it fits lastSize, otherwise nothing; it is never cut.
		/// </summary>
		string GetMsgParameter(string logMessage, int lastSize)
		{
			var messageString = " msg=" + EscapeSymbols(logMessage);

			if (Encoding.UTF8.GetByteCount(messageString) <= lastSize)
				return messageString;

			return string.Empty;
		}

		/// <summary>
		/// Int32.Parse throws here on a non-numeric SigId, and ConvertCefMessage does not catch it.
		/// </summary>
		string GetSig(CefMessage message)
		{
			var sig = Int32.Parse(message.Alert.SigId);

			if (sig < MonitoringMethod.NetAgentRules.GetMinSig() ||
				sig > MonitoringMethod.NetAgentRules.GetMaxSig())
			{
				return message.Alert.SigId;
			}

			// For a net rule, the text inside the first bracket becomes the signature. "[**]
			// [1:2000:3] Name [**]" loses every "[**]" and is split into "1:2000:3" and " Name ",
			// so "1:2000:3" is returned.
			var logMessage = (message.Log?.Log ?? string.Empty).Trim();

			if (logMessage.StartsWith("[**]"))
			{
				logMessage = logMessage.Replace("[**]", "").Trim();
			}

			var parts = logMessage.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
			// Text with no bracketed part yields one piece, and the raw SigId is kept.
			if (parts.Length > 1) return parts[0];

			return message.Alert.SigId;
		}
	}
}
