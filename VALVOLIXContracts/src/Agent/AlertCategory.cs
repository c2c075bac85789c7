/*
 * Plain holder of five string properties for an alert category, with no serialization attributes
 * or logic.
 */
using System;

namespace VALVOLIX.Contracts.Agent
{
    public class AlertCategory
    {
        public String Action { get; set; }

        public String Description { get; set; }

        public String Name { get; set; }

        public String Tag { get; set; }

        public String Type { get; set; }
    }
}
