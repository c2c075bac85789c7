using System;
using System.ComponentModel;
using System.Resources;

namespace Helpers.Attributes
{
    /// <summary>
    /// Описание, текст которого берётся из ресурсов по ключу.
    /// </summary>
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string resourceKey;
        private readonly ResourceManager resourceManager;

        public LocalizedDescriptionAttribute(string resourceKey, Type resourceType)
        {
            this.resourceKey = resourceKey;
            // The resource base name and assembly come from resourceType.
            this.resourceManager = new ResourceManager(resourceType);
        }

        public override string Description
        {
            get { return this.resourceManager.GetString(this.resourceKey) ?? this.resourceKey; }
        }
    }
}
