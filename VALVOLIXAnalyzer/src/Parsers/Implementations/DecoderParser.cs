/*
 * Turns an XML decoder file into a tree of DecoderInfo objects. LoadFromFile wraps the file text
 * in one root element, converts each decoder through ParseDecoderXml, ParseDecoder and
 * ParseDecoderElement, and Arrange then hangs each decoder under its named parent. A bad regex
 * throws out of ParseDecoderElement, marks the decoder invalid in ParseDecoder, and
 * ParseDecoderXml drops it, while the message waits in regexParsingErrors until ShowParseErrors
 * logs it. Unknown type, offset, order and fts values are logged but leave the decoder in place.
 */
namespace VALVOLIX.Analyzer.Parsers.Implementations
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text.RegularExpressions;
	using System.Xml.Linq;

	using VALVOLIX.Analyzer.DataContracts;

	using NLog;

	public class DecoderParser : XmlParserBase, IDecoderParser
	{
		/// <summary>
		/// Collects regex failure messages across every LoadFromFile call on this instance; nothing
		/// here clears it, so ShowParseErrors repeats earlier messages.
		/// </summary>
		private readonly List<string> regexParsingErrors = new List<string>();

		private readonly Logger log = LogManager.GetLogger(typeof(DecoderParser).ToString());

		public IList<DecoderInfo> LoadFromFile(string filepath)
		{
			var decoders = new List<DecoderInfo>();
			try
			{
				var streamReader = new StreamReader(filepath);
				// A decoder file holds many sibling decoder elements and no single root, which
				// XElement.Parse would reject; the added body element supplies one.
				string xmlContent = "<body>" + streamReader.ReadToEnd() + "</body>";
				streamReader.Close();

				decoders = XElement.Parse(xmlContent).Elements("decoder")
					.Select(ParseDecoderXml)
					.Where(x => x != null)
					.ToList();
			}
			catch (Exception ex)
			{
				log.Error(ex, "Error parse file with decoders '{0}'.", filepath);
			}

			// After any load failure decoders is still empty here, so the result is an empty list
			// rather than null.
			return Arrange(decoders);
		}

		public void ShowParseErrors()
		{
			foreach (string parsingError in regexParsingErrors)
			{
				log.Error(parsingError);
			}
		}

		/// <summary>
		/// Builds the hierarchy in file order: each decoder goes under every already placed
		/// decoder, at any depth, whose Name equals its Parent, or becomes a root if none is found.
		/// So a, then b with parent a, then c with parent b gives a, b, c nested; a child listed
		/// before its parent becomes a root, and two decoders sharing a name both get the same
		/// child instance.
		/// </summary>
		private static List<DecoderInfo> Arrange(IEnumerable<DecoderInfo> decoders)
		{
			var result = new List<DecoderInfo>();
			foreach (var decoderInfo in decoders)
			{
				var parents = GetFromHierarchy(result, decoderInfo.Parent);
				if (parents.Count == 0)
				{
					result.Add(decoderInfo);
				}
				else
				{
					foreach (var item in parents)
					{
						if (item.Children == null)
						{
							item.Children = new List<DecoderInfo>();
						}

						item.Children.Add(decoderInfo);
					}
				}
			}

			return result;
		}

		private static bool GetBoolElementValue(XContainer element, string name)
		{
			var value = element.Elements(name).FirstOrDefault();
			if (value == null || String.IsNullOrWhiteSpace(value.Value))
			{
				return false;
			}

			// Only the text true, in any letter case, counts as true; values such as yes or 1 give
			// false.
			return value.Value.ToLowerInvariant() == "true";
		}

		/// <summary>
		/// Depth-first search returning every decoder in the subtree with the given name; a null or
		/// empty child list ends the recursion.
		/// </summary>
		private static List<DecoderInfo> GetFromHierarchy(List<DecoderInfo> decoders, string name)
		{
			var result = new List<DecoderInfo>();
			if (decoders == null || decoders.Count == 0)
			{
				return result;
			}

			foreach (var decoderInfo in decoders)
			{
				if (decoderInfo.Name == name)
				{
					result.Add(decoderInfo);
				}

				result.AddRange(GetFromHierarchy(decoderInfo.Children, name));
			}

			return result;
		}

		/// <summary>
		/// Turns the comma-separated order text into FieldOrdering, a list of setters in the listed
		/// order. Names are trimmed and repeats removed, so ' srcip, dstip,srcip' gives [SetSrcIp,
		/// SetDstIp]; user and dstuser both map to SetDstUser. An unknown name is logged and
		/// skipped, so the setters after it move up one position.
		/// </summary>
		private void ArrangeOrders(DecoderInfo decoder, string order)
		{
			if (String.IsNullOrWhiteSpace(order))
			{
				return;
			}

			var orderList = order.Split(',').Select(x => x.Trim()).Where(x => !String.IsNullOrWhiteSpace(x)).Distinct().ToList();
			if (orderList.Count == 0)
			{
				return;
			}

			decoder.FieldOrdering = new List<Action<EventInfo, string>>();

			foreach (var field in orderList)
			{
				switch (field)
				{
					case "user":
					case "dstuser":
						decoder.FieldOrdering.Add(decoder.SetDstUser);
						break;
					case "srcuser":
						decoder.FieldOrdering.Add(decoder.SetSrcUser);
						break;
					case "srcip":
						decoder.FieldOrdering.Add(decoder.SetSrcIp);
						break;
					case "dstip":
						decoder.FieldOrdering.Add(decoder.SetDstIp);
						break;
					case "srcport":
						decoder.FieldOrdering.Add(decoder.SetSrcPort);
						break;
					case "dstport":
						decoder.FieldOrdering.Add(decoder.SetDstPort);
						break;
					case "protocol":
						decoder.FieldOrdering.Add(decoder.SetProtocol);
						break;
					case "action":
						decoder.FieldOrdering.Add(decoder.SetAction);
						break;
					case "id":
						decoder.FieldOrdering.Add(decoder.SetId);
						break;
					case "url":
						decoder.FieldOrdering.Add(decoder.SetUrl);
						break;
					case "data":
					case "extra_data":
						decoder.FieldOrdering.Add(decoder.SetData);
						break;
					case "status":
						decoder.FieldOrdering.Add(decoder.SetStatus);
						break;
					case "system_name":
						decoder.FieldOrdering.Add(decoder.SetSystemName);
						break;
					default:
						log.Error("Wrong field '{0}' in the order.", field);
						break;
				}
			}
		}

		private List<DecoderElement> GetDecoderElement(XContainer element, string name)
		{
			return element.Elements(name).ToList().Select(ParseDecoderElement).Where(x => x != null).ToList();
		}

		/// <summary>
		/// A missing or blank type means Syslog; matching is case-sensitive, and an unknown value
		/// gives UnKnown without invalidating the decoder.
		/// </summary>
		private DecoderTypes GetDecoderType(XElement element)
		{
			var typeElement = element.Elements("type").FirstOrDefault();
			if (typeElement == null || String.IsNullOrWhiteSpace(typeElement.Value))
			{
				return DecoderTypes.Syslog;
			}

			switch (typeElement.Value)
			{
				case "firewall":
					return DecoderTypes.Firewall;
				case "ids":
					return DecoderTypes.Ids;
				case "syslog":
					return DecoderTypes.Syslog;
				case "web-log":
					return DecoderTypes.WebLog;
				case "squid":
					return DecoderTypes.Squid;
				case "windows":
					return DecoderTypes.Windows;
				case "host-information":
					return DecoderTypes.HostInfo;
				case "ossec":
					return DecoderTypes.Ossec;
				default:
					log.Error("Invalid decoder type '{0}' in {1}.", typeElement.Value, element);
					return DecoderTypes.UnKnown;
			}
		}

		/// <summary>
		/// A missing or blank offset gives NotDefined; an unrecognised value is logged and gives
		/// AfterError without invalidating the decoder.
		/// </summary>
		private DecoderOffsets GetOffset(XElement element)
		{
			var offsetValue = GetAttributeValue(element, "offset");
			if (String.IsNullOrWhiteSpace(offsetValue))
			{
				return DecoderOffsets.NotDefined;
			}

			switch (offsetValue)
			{
				case "after_parent":
					return DecoderOffsets.AfterParent;
				case "after_prematch":
					return DecoderOffsets.AfterPrematch;
				case "after_regex":
					return DecoderOffsets.AfterRegex;
				default:
					log.Error("Invalid offset '{0}' in {1}.", offsetValue, element);
					return DecoderOffsets.AfterError;
			}
		}

		private DecoderInfo ParseDecoder(XElement element)
		{
			// Anything read below should also appear in these lists; both go to StoreUnknowns
			// together with the element.
			var supportedAttributes = new List<string> { "name" };
			var supportedElements = new List<string> { "parent", "regex", "prematch", "program_name", "ftscomment", "use_own_name", "plugin_decoder", "type", "order", "fts" };
			StoreUnknowns(element, supportedAttributes, supportedElements);

			var decoderInfo = new DecoderInfo
			{
				Name = GetAttributeValue(element, "name"),
				Parent = GetSingleElementValue(element, "parent"),
				IsValid = true
			};

			try
			{
				// Regex and prematch are parsed before the plugin check, so a bad regex in a
				// plugin decoder is still recorded in regexParsingErrors.
				decoderInfo.Regex = GetDecoderElement(element, "regex");
				decoderInfo.PreMatch = GetDecoderElement(element, "prematch");
				decoderInfo.Program = ParseRegexIfExists(element, "program_name");
				decoderInfo.FtsComment = GetSingleElementValue(element, "ftscomment");
				decoderInfo.UseOwnName = GetBoolElementValue(element, "use_own_name");
				decoderInfo.Plugin = GetSingleElementValue(element, "plugin_decoder");
				// A non-blank plugin_decoder returns null, which ParseDecoderXml removes from the
				// result.
				if (!String.IsNullOrWhiteSpace(decoderInfo.Plugin))
				{
					return null;
				}

				decoderInfo.Type = GetDecoderType(element);
				string order = GetSingleElementValue(element, "order");
				ArrangeOrders(decoderInfo, order);
				string fts = GetSingleElementValue(element, "fts");
				decoderInfo.Fts = ParseFts(fts);
			}
			catch (Exception ex)
			{
				// Any exception from the steps above, including InvalidDataException from a bad
				// regex, keeps the object but marks it invalid; ParseDecoderXml then discards it.
				decoderInfo.IsValid = false;
				decoderInfo.ValidationError = ex.Message;
			}

			return decoderInfo;
		}

		/// <summary>
		/// The raw element text stays in Data, while a cleaned copy is compiled into a RegexEx
		/// carrying the element's case, multiline and dot flags.
		/// </summary>
		private DecoderElement ParseDecoderElement(XElement element)
		{
			var result = new DecoderElement
			{
				Offset = GetOffset(element),
				Data = element.Value
			};

			try
			{
				bool ignoreCase = XmlParserBase.GetIgnoreCase(element);
				bool multiline = XmlParserBase.GetMultiline(element);
				bool dotIncludeNewLines = XmlParserBase.GetDotIncludeNewLines(element);
				bool ignoreWhitespaces = XmlParserBase.GetIgnoreWhitespaces(element);
				// Swaps one exact header pattern for a form that uses the .+ wildcard and accepts
				// an optional 0 and x before the number in parentheses.
				string regexData = element.Value.Replace(@"^\.+: (\w+)\((\d+)\): (\.+): ", @"^.+: (\w+)\((0?x?\d+)\): (.+): ");

				// A trailing | would add an empty alternative, which in .NET matches at every
				// position, so trailing bars are removed.
				regexData = regexData.TrimEnd('|');
				// Brackets around \w+, (\w+) and \d+ are escaped so they match literal brackets
				// rather than form a character class, and \.+ before a colon becomes the .+
				// wildcard.
				regexData = regexData.Replace(@"[\w+] ", @"\[\w+\] ").Replace(@"[(\w+)] ", @"\[(\w+)\] ").Replace(@"[\d+]", @"\[\d+\]").Replace(@"\.+:", ".+:").Replace(@"(\.+):", "(.+):");
				RegexOptions options = RegexOptions.Compiled;
				if (ignoreCase)
				{
					options |= RegexOptions.IgnoreCase;
				}

				if (ignoreWhitespaces)
				{
					// Only Environment.NewLine sequences are removed; spaces, tabs and other
					// line-break forms stay in the pattern.
					regexData = regexData.Replace(Environment.NewLine, string.Empty);
				}

				result.Regex = new RegexEx(new Regex(regexData, options))
				{
					Multiline = multiline,
					DotIncludeNewLines = dotIncludeNewLines
				};
			}
			catch (Exception ex)
			{
				// The message is both stored for ShowParseErrors and rethrown, so ParseDecoder can
				// mark the decoder invalid.
				string parsingError = string.Format("Invalid regex {0}", ex.Message);
				regexParsingErrors.Add(parsingError);
				throw new InvalidDataException(parsingError);
			}

			return result;
		}

		private DecoderInfo ParseDecoderXml(XElement decoderElement)
		{
			try
			{
				var decoderInfo = ParseDecoder(decoderElement);
				// Only decoders that parsed fully and are not plugins pass; the null returned
				// otherwise is filtered out by LoadFromFile.
				return decoderInfo != null && decoderInfo.IsValid ? decoderInfo : null;
			}
			catch (Exception ex)
			{
				log.Error(ex);
				return null;
			}
		}

		/// <summary>
		/// ORs the comma-separated fts names into one FtsValues flag set starting from FTS_NO, so
		/// 'srcip, user' gives FTS_SRCIP | FTS_DSTUSER. Blank entries are not filtered, so
		/// 'srcip,,id' logs an invalid fts for the blank one and still sets the other two flags.
		/// </summary>
		private FtsValues ParseFts(string fts)
		{
			var result = FtsValues.FTS_NO;
			if (String.IsNullOrWhiteSpace(fts))
			{
				return result;
			}

			foreach (var value in fts.Split(',').Select(x => x.Trim()).Distinct().ToList())
			{
				switch (value)
				{
					case "user":
					case "dstuser":
						result |= FtsValues.FTS_DSTUSER;
						break;
					case "srcuser":
						result |= FtsValues.FTS_SRCUSER;
						break;
					case "srcip":
						result |= FtsValues.FTS_SRCIP;
						break;
					case "dstip":
						result |= FtsValues.FTS_DSTIP;
						break;
					case "id":
						result |= FtsValues.FTS_ID;
						break;
					case "location":
						result |= FtsValues.FTS_LOCATION;
						break;
					case "data":
					case "extra_data":
						result |= FtsValues.FTS_DATA;
						break;
					case "system_name":
						result |= FtsValues.FTS_SYSTEMNAME;
						break;
					case "name":
						result |= FtsValues.FTS_NAME;
						break;
					default:
						log.Error("Invalid fts '{0}'.", value);
						break;
				}
			}

			return result;
		}
	}
}
