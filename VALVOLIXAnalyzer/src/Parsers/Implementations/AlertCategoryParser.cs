/*
 * Reads and writes alert categories as a UTF-8, semicolon-separated text file whose first line is
 * a column header. LoadCategories skips that header and turns each remaining line into an
 * AlertCategory through ParseLine, dropping lines that do not parse. Save writes the same header
 * and one line per category in the same five-column order that ParseLine reads back.
 */
namespace VALVOLIX.Analyzer.Parsers.Implementations
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;

	using VALVOLIX.Contracts.Agent;

	using NLog;

	public class AlertCategoryParser : IAlertCategoryParser
	{
		private const string ActionColumn = "action";
		
		private const string DescriptionColumn = "category_description";

		private const string NameColumn = "category_name";

		private const char Separator = ';';

		private const string TagColumn = "category_tag";
		
		private const string TypeColumn = "type";

		private readonly Encoding encoding = Encoding.UTF8;

		private readonly Logger log = LogManager.GetLogger(typeof(AlertCategoryParser).ToString());

		public IEnumerable<AlertCategory> LoadCategories(string path)
		{
			var categories = new List<AlertCategory>();

			try
			{
				if (!File.Exists(path))
				{
					log.Info("File with event categories not found.");
					// A missing file is not treated as an error: it yields an empty list and an
					// info log entry.
					return categories;
				}

				// If reading fails, categories keeps its empty list, so callers never receive
				// null.
				categories = File.ReadAllLines(path, encoding).Skip(1)
					.Select(x => ParseLine(x))
					.Where(x => x != null)
					.ToList();
			}
			catch (Exception ex)
			{
				log.Error(ex);
			}

			return categories;
		}

		public void Save(string path, IEnumerable<AlertCategory> categories)
		{
			var sb = new StringBuilder();
			sb.AppendLine(GetLineValue(TypeColumn, TagColumn, NameColumn, DescriptionColumn, ActionColumn));
			foreach (var category in categories)
			{
				sb.AppendLine(GetLineValue(category.Type, category.Tag, category.Name, category.Description, category.Action));
			}

			// Unlike LoadCategories, write errors are not caught here and reach the caller.
			File.WriteAllText(path, sb.ToString(), encoding);
		}

		private string GetLineValue(string typeColumn, string tagColumn, string nameColumn, string descriptionColumn, string actionColumn)
		{
			return String.Join(Separator.ToString(), typeColumn, tagColumn, nameColumn, descriptionColumn, actionColumn);
		}

		private AlertCategory ParseLine(string line)
		{
			try
			{
				if (String.IsNullOrWhiteSpace(line))
				{
					return null;
				}

				// Values are neither quoted nor escaped, so a value containing ';' gives more than
				// five columns and the whole line is dropped.
				var columns = line.Split(Separator);
				if (columns.Length != 5)
				{
					return null;
				}

				return new AlertCategory
				{
					Type = columns[0],
					Tag = columns[1],
					Name = columns[2],
					Description = columns[3],
					Action = columns[4]
				};
			}
			catch (Exception ex)
			{
				log.Error(ex);
				return null;
			}
		}
	}
}
