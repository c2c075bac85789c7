/*
 * Declares loading alert categories from a path and saving them to one.
 */
using System.Collections.Generic;
using VALVOLIX.Contracts.Agent;

namespace VALVOLIX.Analyzer.Parsers
{
    public interface IAlertCategoryParser
    {
        IEnumerable<AlertCategory> LoadCategories(string path);
        void Save(string path, IEnumerable<AlertCategory> categories);
    }
}
