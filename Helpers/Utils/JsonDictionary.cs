using System.Collections.Generic;

namespace Helpers.Utils.Json
{
    /// <summary>
    /// Словарь значений JSON-запроса по именам.
    /// </summary>
    public class JsonDictionary<T> : Dictionary<string, T>
    {
    }
}
